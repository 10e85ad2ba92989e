using System.IO;
using System.Xml;
using Newtonsoft.Json;
using CyveVo.iMedDocument.SupportLibrary.UI;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Null-object manager: every request returns null or does nothing, and only Context and
  /// ToolkitHelper keep their values.
  /// </summary>
  public class EmptyCommunicationManager : ICommunicationManager
  {
    private IToolkitHelper _toolkitHelper;
    private Context _context;

    public string GetStringResponse()
    {
      return null;
    }

    public XmlDocument GetXmlResponse()
    {
      return null;
    }

    public JavaScriptObject GetJsonResponse()
    {
      return null;
    }

    public Stream GetStreamResponse()
    {
      return null;
    }

    public void FireAndForget(AsyncRequestState state)
    {
    }

    public ToolkitRequestBuilder RequestBuilder
    {
      // Callers must handle a null builder here.
      get { return null; }
    }

    public Context Context
    {
      get
      {
        return _context;
      }
      set
      {
        _context = value;
      }
    }

    public IToolkitHelper ToolkitHelper
    {
      get { return _toolkitHelper; }
      set { _toolkitHelper = value; }
    }
  }
}
