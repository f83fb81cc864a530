/*
 * A recursive-descent JSON reader. JsonDecode starts one index at 0, and every helper advances
 * that same position by ref. ParseValue picks the kind of value from the first non-space character
 * and calls itself for object members and array items. Peek throws FormatException at the end of
 * the text, and ParseValue throws it for anything malformed. JsonDecode turns each of these into a
 * null result.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// JSON reader: arrays become ArrayList, objects Hashtable, numbers double, plus string, bool and
/// null. Text that is not one whole JSON value gives null.
/// </summary>
public static class MiniJSON
{
	#region functions

	public static object JsonDecode(string json)
	{
		if (json == null) {
			return null;
		}
		try {
			int i = 0;
			object value = ParseValue(json, ref i);
			SkipSpace(json, ref i);
			// Only whitespace may follow the value: for "1 x", i stops at 2 of 3, so the result is
			// null.
			return i == json.Length ? value : null;
		} catch (FormatException) {
			return null;
		}
	}

	private static object ParseValue(string s, ref int i)
	{
		SkipSpace(s, ref i);
		char c = Peek(s, i);
		if (c == '{') {
			Hashtable obj = new Hashtable();
			i++;
			// Next skips whitespace first, so "{ }" is an empty object; otherwise a quoted key
			// must follow.
			if (Next(s, ref i) == '}') {
				i++;
				return obj;
			}
			while (true) {
				SkipSpace(s, ref i);
				if (Peek(s, i) != '"') {
					throw new FormatException();
				}
				string key = ParseString(s, ref i);
				Expect(s, ref i, ':');
				// A repeated key keeps its last value.
				obj[key] = ParseValue(s, ref i);
				if (Next(s, ref i) == ',') {
					i++;
					continue;
				}
				Expect(s, ref i, '}');
				return obj;
			}
		}
		if (c == '[') {
			ArrayList arr = new ArrayList();
			i++;
			if (Next(s, ref i) == ']') {
				i++;
				return arr;
			}
			while (true) {
				arr.Add(ParseValue(s, ref i));
				if (Next(s, ref i) == ',') {
					i++;
					continue;
				}
				Expect(s, ref i, ']');
				return arr;
			}
		}
		if (c == '"') {
			return ParseString(s, ref i);
		}
		if (c == '-' || (c >= '0' && c <= '9')) {
			int start = i;
			// Any run of these characters is taken, and TryParse decides whether it is valid:
			// "1-2" is consumed whole, then rejected.
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) {
				i++;
			}
			double d;
			if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
				throw new FormatException();
			}
			return d;
		}
		if (Word(s, ref i, "true")) {
			return true;
		}
		if (Word(s, ref i, "false")) {
			return false;
		}
		if (Word(s, ref i, "null")) {
			return null;
		}
		throw new FormatException();
	}

	// s[i] is the opening quote; i ends after the closing one.
	private static string ParseString(string s, ref int i)
	{
		StringBuilder sb = new StringBuilder();
		i++;
		while (true) {
			// The post-increment leaves i just past the closing quote.
			char c = Peek(s, i++);
			if (c == '"') {
				return sb.ToString();
			}
			if (c != '\\') {
				sb.Append(c);
				continue;
			}
			c = Peek(s, i++);
			switch (c) {
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'u':
				int code;
				// Exactly four hex digits are read, each giving one UTF-16 unit, so a surrogate
				// pair arrives as two escapes.
				if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
					throw new FormatException();
				}
				sb.Append((char)code);
				i += 4;
				break;
			default: sb.Append(c); break;		// \" \\ \/
			}
		}
	}

	// The character at i; the end of the text is an error.
	private static char Peek(string s, int i)
	{
		if (i >= s.Length) {
			throw new FormatException();
		}
		return s[i];
	}

	private static char Next(string s, ref int i)
	{
		SkipSpace(s, ref i);
		return Peek(s, i);
	}

	private static void Expect(string s, ref int i, char c)
	{
		if (Next(s, ref i) != c) {
			throw new FormatException();
		}
		i++;
	}

	private static bool Word(string s, ref int i, string word)
	{
		// On a mismatch, or text too short to hold the word, i is unchanged, so the next literal
		// can be tried.
		if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) {
			return false;
		}
		i += word.Length;
		return true;
	}

	private static void SkipSpace(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i])) {
			i++;
		}
	}

	#endregion
}
