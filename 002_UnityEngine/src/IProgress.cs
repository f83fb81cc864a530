/// <summary>
/// Something that loads and can tell how much of its total size has arrived.
/// </summary>
public interface IProgress
{
}
