using System.IO;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Static helpers for reading response streams and wrapping reply XML.
  /// </summary>
  public class CommunicationUtilities
  {
    public static MemoryStream GetResponseMemoryStream(Stream pResponseStream)
    {
      byte[] buffer = new byte[2048];
      MemoryStream responseToMemory = new MemoryStream();

      // Reads in 2048-byte blocks until Read returns 0, which marks the end of the stream.
      int i = 0;
      do
      {
        i = pResponseStream.Read(buffer, 0, buffer.Length);
        responseToMemory.Write(buffer, 0, i);
      } while (i != 0);

      // The source stream is closed here; the returned memory stream is left positioned at its
      // end, so reset it before reading.
      pResponseStream.Close();

      return responseToMemory;
    }

    public static ToolkitGenericResponse GetGenericResponse(XmlDocument pResponseDOM)
    {
      if (pResponseDOM == null)
      {
        // A null document still yields a response object rather than null.
        return new ToolkitGenericResponse();
      }
      return new ToolkitGenericResponse(pResponseDOM);
    }
  }
}
