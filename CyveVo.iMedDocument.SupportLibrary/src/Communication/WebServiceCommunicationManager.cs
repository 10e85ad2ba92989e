/*
 * Sends the builder's current request to a web service through the ToolkitCommander proxy instead
 * of over raw HTTP. Each call rebuilds the request with GetToolkitRequest(false), parses it into
 * an XmlDocument and passes its root element to the proxy, so whatever the builder holds at call
 * time is what gets sent. GetJsonResponse goes through GetStringResponse, while FireAndForget
 * starts the proxy's asynchronous byte-array call and logs the outcome in AsyncRequestComplete.
 * The endpoint is the proxy's Url, set through WebResourceURI.
 */
using System.IO;
using System.Net;
using System.Xml;
using System.Web;

using log4net;
using static CyveVo.iMedDocument.SupportLibrary.Communication.Enums;
using CyveVo.iMedDocument.SupportLibrary.ToolkitWSProxy;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// 
    /// </summary>
    public class WebServiceCommunicationManager : BaseWebCommunicationManager
    {
        private static readonly ILog _Log = LogManager.GetLogger(typeof(WebServiceCommunicationManager));
        
        /// <summary>
        /// One proxy per manager, shared by the synchronous calls and the asynchronous
        /// subscription.
        /// </summary>
        private ToolkitCommander _proxy = new ToolkitCommander();

        #region Public functions
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override Stream GetStreamResponse()
        {
            try
            {
                // Passing false skips the toolkitRequest= form prefix, which would not parse as
                // XML; the builder's OutputFormat must also not be exactly "json", or LoadXml
                // throws XmlException.
                string requestXml = _requestBuilder.GetToolkitRequest(false);
                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(requestXml);

                // The returned bytes are wrapped in memory, so the caller's stream holds no
                // connection.
                return new MemoryStream(_proxy.GetByteArrayResponseForRequest(doc.DocumentElement));
            }
            catch (WebException wex)
            {
                // Only WebException is logged here; an XmlException from LoadXml passes up
                // unlogged.
                _Log.Error(wex);
                throw;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetStringResponse()
        {
            string requestXml = _requestBuilder.GetToolkitRequest(false);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(requestXml);

            return _proxy.GetStringResponseForRequest(doc.DocumentElement);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override XmlDocument GetXmlResponse()
        {
            string requestXml = _requestBuilder.GetToolkitRequest(false);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(requestXml);

            string convertedToString = _proxy.GetStringResponseForRequest(doc.DocumentElement);
            XmlDocument dataConvertedToXML = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // response.
            dataConvertedToXML.XmlResolver = null;
            dataConvertedToXML.LoadXml(convertedToString);

            return dataConvertedToXML;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override JavaScriptObject GetJsonResponse()
        {
            string content = GetStringResponse();

            // The cast expects the content to parse to a JSON object at the top level.
            return (JavaScriptObject) JavaScriptConvert.DeserializeObject(content);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="state"></param>
        public override void FireAndForget(AsyncRequestState state)
        {
            try
            {
                string requestXml = _requestBuilder.GetToolkitRequest(false);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(requestXml);

                // Removed before it is added, so one copy stays subscribed and each completion
                // logs once, however many calls overlap. Removing with a new delegate works
                // because delegates with the same target and method are equal.
                _proxy.GetByteArrayResponseForRequestCompleted -= new GetByteArrayResponseForRequestCompletedEventHandler(AsyncRequestComplete);
                _proxy.GetByteArrayResponseForRequestCompleted += new GetByteArrayResponseForRequestCompletedEventHandler(AsyncRequestComplete);
                // state is passed as the user token; AsyncRequestComplete does not read it.
                _proxy.GetByteArrayResponseForRequestAsync(doc.DocumentElement, state);
            }
            catch (WebException wex)
            {
                _Log.Error(wex);
                throw;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AsyncRequestComplete(object sender, GetByteArrayResponseForRequestCompletedEventArgs e)
        {
            // Errors from the asynchronous call arrive here rather than at the catch in
            // FireAndForget, so they are logged and never rethrown.
            if (e.Error != null)
            {
                _Log.Warn("Asynchronous request failed.", e.Error);
            }
            else
            {
                _Log.Info("Asynchronous request complete.");
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// 
        /// </summary>
        public string WebResourceURI
        {
            get { return _proxy.Url; }
            // Sets the endpoint used by every later call from this manager.
            set { _proxy.Url = value; }
        }
        #endregion
    }
}
