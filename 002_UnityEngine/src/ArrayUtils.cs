public static class ArrayUtils
{
    /// <summary>
    /// arr[index], or the default value when arr is null or index is outside it.
    /// </summary>
    public static T SafeGet<T>(T[] arr, int index)
    {
        if (arr == null || index < 0 || index >= arr.Length)
            return default(T);
        return arr[index];
    }
}
