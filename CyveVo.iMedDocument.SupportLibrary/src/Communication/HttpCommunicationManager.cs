using System;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;

using log4net;
using static CyveVo.iMedDocument.SupportLibrary.Communication.Enums;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// 
    /// </summary>
    public class HttpCommunicationManager : BaseWebCommunicationManager
    {
        #region private constants
        private const string PROXY_SETTINGS_KEY_PATH = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\";
        private const string PROXY_SERVER_KEY_NAME = "ProxyServer";
        private const string PROXY_ENABLED_KEY_NAME = "ProxyEnable";
        private const int DEFAULT_HTTP_PROXY_PORT = 80;
        private const int DEFAULT_HTTPS_PROXY_PORT = 443;
        private const int HTTP_CONTENT_ENCODING_NONE = 0;
        private const int HTTP_CONTENT_ENCODING_URL = 1;
        private const int HTTP_CONTENT_ENCODING_XML = 2;
        private const string TOOLKIT_REQUEST_PARAMETER_NAME = "toolkitRequest=";
        private const string MESSAGE_XML_TOKEN = "|#:docXml";
        #endregion // private constants

        private static readonly ILog _Log = LogManager.GetLogger(typeof(HttpCommunicationManager));

        // Period specifying how long we'll wait on a Fire&Forget operation before assuming the toolkit server has failed.
        private const int ASYNC_CALL_TIMEOUT = 30000;

        #region public functions
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override Stream GetStreamResponse()
        {
            WebRequest request = null;
            WebResponse response = null;
            Stream responseStream = null;

            try
            {
                // The request is built from the builder's current action, so SetCurrentAction or
                // RequestType must be set before calling; otherwise CurrentAction is null.
                HttpParamsContainer httpParams = _requestBuilder.CurrentAction.HttpParameters;
                string toolkitRequest = _requestBuilder.GetToolkitRequest();
                string resourcePath = httpParams.ResourcePath;

                // A missing leading slash is added, so "srv" + "docs" and "srv" + "/docs" both
                // give "srv/docs"; a trailing slash on ServerName is not removed and would give a
                // double slash.
                string fullResourcePath = httpParams.ServerName + (resourcePath.StartsWith("/") ? resourcePath : ("/" + resourcePath));

                if (httpParams.HttpMethod == HttpMethod.Get)
                {
                    // For GET the whole request goes in the query string, so the builder output is
                    // expected to already be URL-encoded and to carry its own "toolkitRequest="
                    // name.
                    Uri requestUri = new Uri(fullResourcePath + "?" + toolkitRequest);
                    request = WebRequest.Create(requestUri);

                    request.Method = "GET";
                    // With no ContentType set on the parameters, form encoding is assumed for both
                    // GET and POST.
                    request.ContentType = httpParams.ContentType ?? "application/x-www-form-urlencoded";
                }
                else
                {
                    Uri requestUri = new Uri(fullResourcePath);
                    request = WebRequest.Create(requestUri);

                    request.Method = "POST";
                    request.ContentType = httpParams.ContentType ?? "application/x-www-form-urlencoded";

                    // ContentLength must be the byte count, not the character count; a non-ASCII
                    // character takes more than one UTF-8 byte.
                    byte[] bytePayload = Encoding.UTF8.GetBytes(toolkitRequest);
                    request.ContentLength = bytePayload.Length;
                    // The request stream has to be written and closed before GetResponse is
                    // called, or the request is never completed.
                    Stream sendStream = request.GetRequestStream();
                    sendStream.Write(bytePayload, 0, bytePayload.Length);
                    sendStream.Close();
                }

                // Get the response, return the body if 200, otherwise throw
                // a WebException with a localization neutral reason.
                response = request.GetResponse();
                // The caller owns the returned stream and the response behind it, and must close
                // it to release the connection.
                responseStream = response.GetResponseStream();
                return responseStream;
            }
            catch (WebException wex)
            {
                // Only WebException is logged here; other exceptions, such as a malformed Uri,
                // pass up without a log entry.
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
            string documentXml = string.Empty;
            Stream requestResponseStream = GetStreamResponse();

            // StreamReader picks the encoding from a byte-order mark and otherwise reads as UTF-8.
            StreamReader reader = new StreamReader(requestResponseStream);
            documentXml = reader.ReadToEnd();
            // Closing the reader closes the response stream and releases the connection.
            reader.Close();

            return documentXml;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override XmlDocument GetXmlResponse()
        {
            string content = GetStringResponse();

            XmlDocument xdoc = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities named in
            // the reply.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(content);

            return xdoc;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override JavaScriptObject GetJsonResponse()
        {
            string content = GetStringResponse();
            // The cast throws InvalidCastException if the reply's top level is not a JSON object,
            // for example an array.
            return (JavaScriptObject)JavaScriptConvert.DeserializeObject(content);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="state"></param>
        public override void FireAndForget(AsyncRequestState state)
        {
            WebRequest request = null;
            try
            {
                // This repeats the request setup of GetStreamResponse; a change to one should be
                // made to the other.
                HttpParamsContainer httpParams = _requestBuilder.CurrentAction.HttpParameters;
                String toolkitRequest = _requestBuilder.GetToolkitRequest();
                String resourcePath = httpParams.ResourcePath;

                String fullResourcePath = httpParams.ServerName + (resourcePath.StartsWith("/") ? resourcePath : ("/" + resourcePath));

                if (httpParams.HttpMethod == HttpMethod.Get)
                {
                    Uri requestUri = new Uri(fullResourcePath + "?" + toolkitRequest);
                    request = WebRequest.Create(requestUri);

                    request.Method = "GET";
                    request.ContentType = httpParams.ContentType ?? "application/x-www-form-urlencoded";
                }
                else
                {
                    Uri requestUri = new Uri(fullResourcePath);
                    request = WebRequest.Create(requestUri);

                    request.Method = "POST";
                    request.ContentType = httpParams.ContentType ?? "application/x-www-form-urlencoded";

                    byte[] bytePayload = Encoding.UTF8.GetBytes(toolkitRequest);
                    request.ContentLength = bytePayload.Length;
                    Stream sendStream = request.GetRequestStream();
                    sendStream.Write(bytePayload, 0, bytePayload.Length);
                    sendStream.Close();
                }

                // Tell the state object about our web request so it can Abort it if necessary.
                state.Request = request;

                // The request is the state object, so the callback can end it and release its
                // connection.
                IAsyncResult responseAsync = request.BeginGetResponse(new AsyncCallback(LogFireAndForgetRequestSuccess), request);
                // The wait is registered once; if the handle is not signalled within
                // ASYNC_CALL_TIMEOUT (30000 ms) the callback runs with timedOut true.
                ThreadPool.RegisterWaitForSingleObject(responseAsync.AsyncWaitHandle, new WaitOrTimerCallback(AsyncTimeoutCallback), state, ASYNC_CALL_TIMEOUT, true);
            }
            catch (WebException wex)
            {
                _Log.Error(wex);
                throw;
            }
        }

        /// <summary>
        /// Purpose:    This method will be called in the case when an HttpCommunicationManager server does not respond to a Fire&Forget request.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="timedOut"></param>
        private static void AsyncTimeoutCallback(Object state, bool timedOut)
        {
            // When the response arrives in time this callback runs with timedOut false and does
            // nothing.
            if (timedOut)
            {
                AsyncRequestState reqState = (AsyncRequestState)state;
                if (reqState != null)
                {
                    reqState.Request.Abort();
                }

                // ASYNC_CALL_TIMEOUT / 1000 gives the limit in whole seconds, 30 for 30000 ms.
                string message = string.Format("Request for server with message: {0} failed - server failed to respond within the {1} second limit.", reqState.RequestMessage, ASYNC_CALL_TIMEOUT / 1000);
                // This runs on a thread-pool thread, where a thrown exception would end the process,
                // so the failure is only logged.
                _Log.Warn(message);
            }
        }

        /// <summary>
        /// Ends a Fire&Forget request, closes its response and logs whether it succeeded.
        /// </summary>
        private void LogFireAndForgetRequestSuccess(IAsyncResult result)
        {
            try
            {
                // Closing the response releases the connection for later requests.
                ((WebRequest)result.AsyncState).EndGetResponse(result).Close();
                _Log.Info("Request succeeded.");
            }
            catch (WebException wex)
            {
                _Log.Warn("Request failed.", wex);
            }
        }

        #endregion
    }
}
