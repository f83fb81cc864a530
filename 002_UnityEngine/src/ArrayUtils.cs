public static class ArrayUtils
{
	// default(T) when arr is null or index is out of its range.
	public static T SafeGet<T>(T[] arr, int index)
	{
		return arr != null && index >= 0 && index < arr.Length ? arr[index] : default(T);
	}
}
