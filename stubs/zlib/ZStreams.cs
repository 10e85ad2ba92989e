// Stand-in for the zlib stream library's ZInputStream, ZOutputStream and zlibConst. The data is
// real zlib format (RFC 1950), made and read by SharpZipLib's inflater and deflater streams.
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace zlib
{
    public static class zlibConst
    {
        public const int Z_DEFAULT_COMPRESSION = Deflater.DEFAULT_COMPRESSION;
    }

    /// <summary>
    /// Reads the inflated bytes of the zlib data in the given stream.
    /// </summary>
    public class ZInputStream
    {
        private readonly InflaterInputStream _inflater;

        public ZInputStream(Stream pInput)
        {
            _inflater = new InflaterInputStream(pInput);
        }

        /// <summary>
        /// Returns the number of bytes read, 0 at the end of the data.
        /// </summary>
        public int read(byte[] pBuffer, int pOffset, int pCount)
        {
            return _inflater.Read(pBuffer, pOffset, pCount);
        }

        public void Close()
        {
            _inflater.Close();
        }
    }

    /// <summary>
    /// Writes the bytes given to it as zlib data into the given stream; finish writes the end of
    /// the data, and Close closes the given stream too.
    /// </summary>
    public class ZOutputStream
    {
        private readonly DeflaterOutputStream _deflater;

        public ZOutputStream(Stream pOutput, int pLevel)
        {
            _deflater = new DeflaterOutputStream(pOutput, new Deflater(pLevel));
        }

        public void Write(byte[] pBuffer, int pOffset, int pCount)
        {
            _deflater.Write(pBuffer, pOffset, pCount);
        }

        public void finish()
        {
            _deflater.Finish();
        }

        public void Close()
        {
            _deflater.Close();
        }
    }
}
