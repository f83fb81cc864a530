/*
 * Parses a dotted version string into integer parts and compares two versions by their first two
 * parts only; any later parts show up only in ToString.
 */
using System.Collections.Generic;

/// <summary>
/// A version "major.minor[.patch…]". Null, "" and missing or non-numeric parts read as 0.
/// </summary>
public class VersionNum
{
	private int[] _parts;

	public VersionNum(string text)
	{
		List<int> parts = new List<int>();
		foreach (string s in (text ?? string.Empty).Split('.')) {
			int n;
			// An unparsable part reads as 0, so "1.x.3" gives 1,0,3.
			parts.Add(int.TryParse(s.Trim(), out n) ? n : 0);
		}
		// Padding to two parts lets Major and Minor always index safely: "" splits to one empty
		// part, giving [0], then [0,0].
		while (parts.Count < 2) {
			parts.Add(0);
		}
		_parts = parts.ToArray();
	}

	private int Major { get { return _parts[0]; } }
	private int Minor { get { return _parts[1]; } }

	public bool IsMajorMinorEqual(VersionNum o)
	{
		return Major == o.Major && Minor == o.Minor;
	}

	public bool IsMajorMinorLess(VersionNum o)
	{
		return Major < o.Major || (Major == o.Major && Minor < o.Minor);
	}

	public override string ToString()
	{
		return string.Join(".", _parts);
	}
}
