using System.Collections.Generic;

/// <summary>
/// First and last element of a list; default (null) when it is empty.
/// </summary>
public static class ListExt
{
	public static T GetFirst<T>(this List<T> list)
	{
		return list.Count > 0 ? list[0] : default(T);
	}

	public static T GetLast<T>(this List<T> list)
	{
		return list.Count > 0 ? list[list.Count - 1] : default(T);
	}
}
