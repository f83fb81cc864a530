/// <summary>
/// A small debug log that collects lines and writes them out together; RT_Builder only carries the one
/// it is given.
/// </summary>
public class EditorLogMini
{
}
