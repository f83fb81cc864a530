namespace ICSharpCode.SharpZipLib.Zip.Compression
{
    /// <summary>
    /// Values match the zlib strategy numbers (Z_DEFAULT_STRATEGY, Z_FILTERED, Z_HUFFMAN_ONLY).
    /// </summary>
    public enum DeflateStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2,
    }
}
