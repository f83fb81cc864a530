using System.Collections.Generic;

/// <summary>
/// Typed reads from a string dictionary; a missing key or a value that won't parse gives def.
/// Numbers parse with the current culture, as MyPlayerPrefs writes them with ToString().
/// </summary>
public static class StringDictUtils
{
	public static string GetString(Dictionary<string, string> dict, string key, string def = null)
	{
		string v;
		return dict.TryGetValue(key, out v) ? v : def;
	}

	public static int GetInt(Dictionary<string, string> dict, string key, int def)
	{
		int n;
		return int.TryParse(GetString(dict, key), out n) ? n : def;
	}

	public static long GetLong(Dictionary<string, string> dict, string key, long def)
	{
		long n;
		return long.TryParse(GetString(dict, key), out n) ? n : def;
	}

	public static float GetFloat(Dictionary<string, string> dict, string key, float def)
	{
		float n;
		return float.TryParse(GetString(dict, key), out n) ? n : def;
	}
}
