using System;
using System.Collections.Generic;
using System.Globalization;

public static class IniDictUtils
{
	/// <summary>
	/// The key's value as count comma-separated values of T; null when the key is missing, the count
	/// differs or a value won't parse.
	/// </summary>
	public static T[] GetValues<T>(Dictionary<string, string> dict, string key, int count)
	{
		string text;
		if (!dict.TryGetValue(key, out text)) {
			return null;
		}
		string[] parts = text.Split(',');
		if (parts.Length != count) {
			return null;
		}
		T[] values = new T[count];
		try {
			for (int i = 0; i < count; i++) {
				values[i] = (T)Convert.ChangeType(parts[i].Trim(), typeof(T), CultureInfo.InvariantCulture);
			}
		}
		catch (FormatException) {
			return null;
		}
		return values;
	}
}
