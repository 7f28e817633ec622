/*
 * Compresses a byte array to a new GZip byte array and restores it; the recorder test depends on
 * Unzip giving back exactly what Zip took in.
 */
using System.IO;
using System.IO.Compression;

namespace eConnect
{
    /// <summary>
    /// GZip compression of the microphone chunks sent to the network.
    /// </summary>
    public static class Tools
    {
        public static byte[] Zip(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                // ToArray is read only after the GZipStream is disposed, since disposing flushes
                // the last compressed block and footer; a MemoryStream still allows ToArray once
                // it is closed.
                return output.ToArray();
            }
        }

        public static byte[] Unzip(byte[] data)
        {
            using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
