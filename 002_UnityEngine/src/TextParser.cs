using System.Collections.Generic;
using System.Text;

/// <summary>
/// Parses the project's text formats: ini lines "key=value" and url queries "a=1&amp;b=2".
/// </summary>
public static class TextParser
{
	/// <summary>
	/// One pair per line, split at the first '=' only (values may hold '=' and '&amp;'), both sides
	/// trimmed. Empty lines and comment lines ('#', ';', '//') are skipped; a later key wins.
	/// "\n" in values becomes a line break.
	/// </summary>
	public static Dictionary<string, string> ParseIni(string text)
	{
		return ParseIni(text, null, '=', true);
	}

	/// <summary>
	/// Fills dict (a new one when null) and returns it. unescape turns "\n" into a line break;
	/// prefs and version files pass false, as SaveIni writes values as they are.
	/// </summary>
	public static Dictionary<string, string> ParseIni(string text, Dictionary<string, string> dict, char sep, bool unescape)
	{
		if (dict == null) {
			dict = new Dictionary<string, string>();
		}
		foreach (string raw in text.Split('\n')) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";") || line.StartsWith("//")) {
				continue;
			}
			int pos = line.IndexOf(sep);
			if (pos <= 0) {
				continue;
			}
			string value = line.Substring(pos + 1).Trim();
			dict[line.Substring(0, pos).Trim()] = unescape ? value.Replace("\\n", "\n") : value;
		}
		return dict;
	}

	// The inverse of ParseIni(text, null, '=', false).
	public static string SaveIni(Dictionary<string, string> dict)
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> kv in dict) {
			sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
		}
		return sb.ToString();
	}

	/// <summary>
	/// Splits on '&amp;', then at the first '='; parts without '=' are skipped. Never null.
	/// </summary>
	public static Dictionary<string, string> ParseUrl(string text)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string part in text.Split('&')) {
			int pos = part.IndexOf('=');
			if (pos > 0) {
				dict[part.Substring(0, pos)] = part.Substring(pos + 1);
			}
		}
		return dict;
	}
}
