using System.IO;
using System.Xml;
using Newtonsoft.Json;
using CyveVo.iMedDocument.SupportLibrary.UI;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Shared base for communication managers; subclasses must set _requestBuilder before Context is
  /// used, or it throws a null reference.
  /// </summary>
  public abstract class BaseCommunicationManager : ICommunicationManager
  {
    protected ToolkitRequestBuilder _requestBuilder;
    protected IToolkitHelper _toolkitHelper;

    public abstract string GetStringResponse();
    public abstract XmlDocument GetXmlResponse();
    public abstract JavaScriptObject GetJsonResponse();
    public abstract Stream GetStreamResponse();
    public abstract void FireAndForget(AsyncRequestState state);

    public BaseCommunicationManager()
    {
      // The helper gets this manager, so it exists before any derived constructor body runs.
      _toolkitHelper = new ToolkitHelper(this);
    }

    public ToolkitRequestBuilder RequestBuilder
    {
      get { return _requestBuilder; }
    }

    public Context Context
    {
      get
      {
        return _requestBuilder.Context;
      }
      set
      {
        _requestBuilder.Context = value;
      }
    }

    public IToolkitHelper ToolkitHelper
    {
      get { return _toolkitHelper; }
      set { _toolkitHelper = value; }
    }
  }
}
