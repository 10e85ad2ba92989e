using System.IO;
using System.Xml;
using Newtonsoft.Json;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// Transport to the toolkit server: each call sends the builder's current action and returns
    /// the reply in the form asked for.
    /// </summary>
    public interface ICommunicationManager
    {
        string GetStringResponse();
        XmlDocument GetXmlResponse();
        JavaScriptObject GetJsonResponse();
        Stream GetStreamResponse();
        void FireAndForget(AsyncRequestState state);

        ToolkitRequestBuilder RequestBuilder { get; }
        Context Context { get; }
    }
}
