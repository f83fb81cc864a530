using System.Collections.Generic;
using System.IO;

/// <summary>
/// The local version file (key=value lines, like VersionSync's local table). dll_ver is the
/// version of the cached GameBase; SetDllVer writes the file at once and may throw.
/// </summary>
public class LocalIniFile
{
	private Dictionary<string, string> _dict = new Dictionary<string, string>();

	public string Pathname { get; private set; }

	// A missing file reads as empty.
	public void Load(string pathname)
	{
		Pathname = pathname;
		_dict = File.Exists(pathname) ? TextParser.ParseIni(File.ReadAllText(pathname), null, '=', false) : new Dictionary<string, string>();
	}

	// Null when the file holds no dll_ver.
	public string GetDllVer()
	{
		return StringDictUtils.GetString(_dict, "dll_ver");
	}

	public void SetDllVer(string ver)
	{
		_dict["dll_ver"] = ver;
		File.WriteAllText(Pathname, TextParser.SaveIni(_dict));
	}
}
