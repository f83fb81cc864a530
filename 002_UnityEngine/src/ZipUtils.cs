/*
 * Gzip-decompresses byte ranges into memory streams, either at once or as a coroutine that yields
 * after each 4 KB chunk. Wrappers return the result as a byte array or as a string in a given
 * encoding. The Decompress2 variants first reverse a byte-wise XOR transform in place through
 * DecompressFast, then decompress.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.GZip;

public static class ZipUtils
{
    public static MemoryStream Decompress(byte[] data, int offset, int count)
    {
        // The stream wraps the caller's array over the given range as read-only, without a copy.
        MemoryStream ms0 = new MemoryStream(data, offset, count, false);
        GZipInputStream src = new GZipInputStream(ms0);

        MemoryStream ms1 = new MemoryStream();
        byte[] buff = new byte[1024 * 4];

        while (true) {
            int num_read = src.Read(buff, 0, buff.Length);
            if (num_read == 0) {
                break;
            }

            ms1.Write(buff, 0, num_read);
        }

        // The returned stream is left positioned at its end; the wrappers here read it through
        // GetBuffer and Length.
        return ms1;
    }
    
    public static IEnumerator DecompressAsync(byte[] data, int offset, int count, Action<MemoryStream> ret)
    {
        MemoryStream ms0 = new MemoryStream(data, offset, count, false);
        GZipInputStream src = new GZipInputStream(ms0);

        MemoryStream ms1 = new MemoryStream();
        byte[] buff = new byte[1024 * 4];

        while (true) {
            int num_read = src.Read(buff, 0, buff.Length);
            if (num_read == 0) {
                break;
            }

            ms1.Write(buff, 0, num_read);
            // Yields once per chunk, so a large input is spread over many frames, and the result
            // arrives only through the ret callback.
            yield return null;
        }
        
        ret(ms1);
    }

    public static byte[] Decompress(byte[] data)
    {
        MemoryStream ms = Decompress(data, 0, data.Length);
        byte[] ret_data = new byte[ms.Length];
        // GetBuffer can be longer than the data written, so only Length bytes are copied.
        Array.Copy(ms.GetBuffer(), ret_data, ms.Length);

        return ret_data;
    }

    public static string Decompress(byte[] data, Encoding enc)
    {
        MemoryStream ms = Decompress(data, 0, data.Length);
        return enc.GetString(ms.GetBuffer(), 0, (Int32)ms.Length);
    }

    public static byte[] Decompress2(byte[] data)
    {
        return Decompress(ZipUtils.DecompressFast(data));
    }

    public static string Decompress2(byte[] data, Encoding enc)
    {
        return Decompress(ZipUtils.DecompressFast(data), enc);
    }

    public static byte[] DecompressFast(byte[] data)
    {
        // Changes the passed array in place and returns that same array. The mask starts at the
        // length plus 123 and rises by one per byte, and only its low 8 bits apply, so a 5-byte
        // array uses masks 128 to 132.
        int key = data.Length;
        int mask = key + 123;

        for (int i = 0; i < key; i++) {
            data[i] = (byte)(data[i] ^ mask);
            mask++;
        }

        return data;
    }
}
