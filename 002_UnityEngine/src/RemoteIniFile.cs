using System.Collections.Generic;

/// <summary>
/// The server's version of a resource tree, read from the parsed platform config: config[path] is
/// a plain version or "android=7&amp;windows=7" (VersionConfigUtils.ConvertVersion picks this
/// client's entry). GetDllVer is null when the config has no entry.
/// </summary>
public class RemoteIniFile
{
	private string _dll_ver;

	public void Load(string path, Dictionary<string, string> config)
	{
		string text;
		_dll_ver = config.TryGetValue(path, out text) ? VersionConfigUtils.ConvertVersion(text) : null;
	}

	public string GetDllVer()
	{
		return _dll_ver;
	}
}
