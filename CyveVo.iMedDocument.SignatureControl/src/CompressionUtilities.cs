/*
 * Compresses and inflates signature image bytes with the zlib stream classes.
 * CompressSignatureBytes passes a MemoryStream's written bytes through a ZOutputStream into a new
 * MemoryStream and returns that stream's contents. UncompressSignatureBytes reads through a
 * ZInputStream over the compressed bytes in 2000-byte chunks. Both methods log any failure and
 * rethrow it.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using zlib;

namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
    public class CompressionUtilities
    {
        //create a logger for this class
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Inflates a compressed byte array into
        /// its inflated form.
        /// </summary>
        /// <param name="pCompressedBytes"></param>
        /// <param name="pUncompressedSize"></param>
        /// <returns></returns>
        public static byte[] UncompressSignatureBytes(byte[] pCompressedBytes, long pUncompressedSize)
        {
            // The returned array is the inflated stream's contents, so pUncompressedSize only
            // sizes this first array and does not bound the result. A negative size throws here,
            // before the try.
            var output = new byte[pUncompressedSize];
            MemoryStream tCompressedStream = null;
            ZInputStream zInStream = null;
            MemoryStream tUncompressedStream = null;

            try
            {
                tCompressedStream = new MemoryStream(pCompressedBytes);
                // ZInputStream inflates while it is read, taking its input from tCompressedStream.
                zInStream = new ZInputStream(tCompressedStream);

                tUncompressedStream = new MemoryStream();
                var buffer = new byte[2000];
                int len;

                // Each read returns the number of inflated bytes placed in buffer, and the loop
                // stops at zero or less. For example, 4500 bytes arrive as 2000, 2000 and 500.
                while ((len = zInStream.read(buffer, 0, buffer.Length)) > 0)
                {
                    tUncompressedStream.Write(buffer, 0, len);
                }

                tUncompressedStream.Flush();
                output = tUncompressedStream.ToArray();
            }
            catch (Exception e)
            {

                _log.Error("Error decompressing signature data.", e);
                throw;
            }
            finally
            {
                tCompressedStream.Close();
                zInStream.Close();
                tUncompressedStream.Close();
            }

            return output;
        }

        private static void CopyStream(System.IO.MemoryStream pInput, ZOutputStream pOutput)
        {
            try
            {
                // GetBuffer returns the whole internal array, which may be longer than the data
                // written, so only the stream's length is written.
                var tByteBuffer = pInput.GetBuffer();

                pOutput.Write(tByteBuffer, 0, Convert.ToInt32(pInput.Length));
                // finish ends the deflate stream and writes what it still holds to the target
                // stream, so the target is complete when CopyStream returns.
                pOutput.finish();
            }
            catch (Exception ex)
            {
                _log.Error("Unable to copy the stream.", ex);
                throw;
            }
        }

        /// <summary>
        /// pSignatureStream must let GetBuffer expose its array, as a MemoryStream made with the
        /// parameterless constructor does. Its first Length bytes are compressed whatever its
        /// Position.
        /// </summary>
        public static byte[] CompressSignatureBytes(MemoryStream pSignatureStream)
        {
            byte[] tCompressedByteArray;
            ZOutputStream tCompressionStream = null;
            MemoryStream tUncompressedByteStream = null;

            try
            {
                tUncompressedByteStream = new MemoryStream();

                // Open the compression stream object
                tCompressionStream = new ZOutputStream(tUncompressedByteStream, zlibConst.Z_DEFAULT_COMPRESSION);

                // tUncompressedByteStream holds the full compressed result only after this call
                // has finished the deflate stream.
                CopyStream(pSignatureStream, tCompressionStream);
                tCompressedByteArray = new byte[tUncompressedByteStream.Length];
                tUncompressedByteStream.Read(tCompressedByteArray, 0, Convert.ToInt32(tUncompressedByteStream.Length));

                // ToArray copies only the written bytes, without GetBuffer's spare capacity.
                tCompressedByteArray = tUncompressedByteStream.ToArray();
            }
            catch (Exception e)
            {
                _log.Error("Error compressing signature data.", e);
                throw;
            }
            finally
            {
                tCompressionStream.Close();
                tUncompressedByteStream.Close();
            }

            return tCompressedByteArray;
        }
    }
}
