using System.Text;

/// <summary>
/// A small debug log that collects lines and writes them out together; RT_Builder only carries the one
/// it is given. Log(enable, ...) and Flush(enable) do nothing while enable is false; Flush empties the
/// buffer either way.
/// </summary>
public class EditorLogMini
{
	private readonly string _title;
	private readonly StringBuilder _sb = new StringBuilder();

	public EditorLogMini(string title)
	{
		_title = title;
	}

	public void Log(string fmt, params object[] args)
	{
		_sb.AppendLine(args.Length > 0 ? string.Format(fmt, args) : fmt);
	}

	public void Log(bool enable, string fmt, params object[] args)
	{
		if (enable) {
			Log(fmt, args);
		}
	}

	public void Flush(bool enable)
	{
		if (enable && _sb.Length > 0) {
			global::Log.LogInfo(_title != null ? _title + "\n" + _sb : _sb.ToString());
		}
		_sb.Length = 0;
	}
}
