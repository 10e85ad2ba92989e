using System.Net;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Carries a request and its reply across a fire-and-forget call, together with the type codes
  /// the caller set.
  /// </summary>
  public class AsyncRequestState
  {
    public WebRequest Request;
    public string ResponseMessage;

    public int RequestType;
    public int RequestSubType;
    public string RequestMessage;
  }
}
