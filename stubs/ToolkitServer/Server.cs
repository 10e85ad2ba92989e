// Stand-in for the toolkit document server and its iMed4Web patient search service, which can't be
// had here. It listens on a loopback port, keeps its state in memory, seeds it from
// ToolkitData.xml and answers from what each request carries:
// - toolkit requests over HTTP at any path, as "toolkitRequest=<URL-encoded XML>" in a POST body
//   or GET query, or as the name=value form;
// - the ToolkitCommander web service (SOAP 1.1): GetStringResponseForRequest and
//   GetByteArrayResponseForRequest;
// - iMed4Web/PatientSearchWS.asmx LookupPatients (SOAP), for a forms sign-in cookie or Basic
//   credentials of a known user, else 401;
// - iMed4Web/Authentication_JSON_AppService.axd/Login, the forms sign-in, a plain stand-in whose
//   users and passwords come from the data file.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace ToolkitServer
{
    public class Server : IDisposable
    {
        private const string SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string SERVICE_NAMESPACE = "http://tempuri.org/";
        private const string FORMS_COOKIE = ".ASPXFORMSAUTH";

        private readonly ToolkitState _state;
        private HttpListener _listener;

        public Server(string pDataFile)
        {
            _state = new ToolkitState(pDataFile);
        }

        public ToolkitState State
        {
            get { return _state; }
        }

        public void Start(int pPort)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + pPort + "/");
            _listener.Start();
            Thread listen = new Thread(Listen);
            listen.IsBackground = true;
            listen.Start();
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
            }
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
            }
        }

        private void Serve(HttpListenerContext pContext)
        {
            HttpListenerRequest request = pContext.Request;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string path = request.Url.AbsolutePath;

                if (path.EndsWith("/Authentication_JSON_AppService.axd/Login", StringComparison.OrdinalIgnoreCase))
                {
                    Login(pContext, body);
                }
                else if (path.EndsWith("/PatientSearchWS.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    PatientSearch(pContext, body);
                }
                else if (request.Headers["SOAPAction"] != null)
                {
                    ToolkitCommander(pContext, body);
                }
                else
                {
                    string query = request.RawUrl.Contains("?") ? request.RawUrl.Substring(request.RawUrl.IndexOf('?') + 1) : string.Empty;
                    Write(pContext, 200, _state.Handle(ToolkitCall.FromForm(request.HttpMethod == "GET" ? query : body)));
                }
            }
            catch (Exception ex)
            {
                Write(pContext, 500, ToolkitState.Error("Server", ex.GetType().Name, ex.Message));
            }
        }

        /// <summary>
        /// JSON {userName, password, createPersistentCookie}: true and a forms cookie for a known
        /// user, false otherwise.
        /// </summary>
        private void Login(HttpListenerContext pContext, string pBody)
        {
            JObject login = JObject.Parse(pBody);
            bool known = _state.CheckPassword((string)login["userName"], (string)login["password"]);
            if (known)
            {
                pContext.Response.Headers.Add("Set-Cookie", FORMS_COOKIE + "=" + _state.StartSession() + "; path=/");
            }
            Write(pContext, 200, Reply.Text(known ? "true" : "false", "application/json"));
        }

        private void PatientSearch(HttpListenerContext pContext, string pBody)
        {
            if (!IsSignedIn(pContext.Request))
            {
                pContext.Response.AddHeader("WWW-Authenticate", "Basic realm=\"iMed4Web\"");
                Write(pContext, 401, Reply.Text("Unauthorized", "text/plain"));
                return;
            }
            XmlElement operation = SoapOperation(pBody);
            string result = _state.LookupPatients(Argument(operation, "patientNameOrNumber"), Argument(operation, "providerName"),
                Argument(operation, "ageOrDOB"), Argument(operation, "gender"), Argument(operation, "facility"), Argument(operation, "practitioner"));
            Write(pContext, 200, SoapReply("LookupPatients", result));
        }

        private bool IsSignedIn(HttpListenerRequest pRequest)
        {
            Cookie cookie = pRequest.Cookies[FORMS_COOKIE];
            if (cookie != null && _state.IsSession(cookie.Value))
            {
                return true;
            }
            string authorization = pRequest.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
            // A domain given with the user name comes before a backslash.
            string user = credentials[0].Substring(credentials[0].LastIndexOf('\\') + 1);
            return credentials.Length == 2 && _state.CheckPassword(user, credentials[1]);
        }

        /// <summary>
        /// The request parameter holds the iMedToolkitRequest; the string operation answers the
        /// reply's text, the byte array operation its bytes.
        /// </summary>
        private void ToolkitCommander(HttpListenerContext pContext, string pBody)
        {
            XmlElement operation = SoapOperation(pBody);
            Reply reply = _state.Handle(ToolkitCall.FromXml(ToolkitCall.Child(operation, "request")));
            string result = operation.LocalName == "GetByteArrayResponseForRequest" ? Convert.ToBase64String(reply.Body) : reply.BodyText;
            Write(pContext, 200, SoapReply(operation.LocalName, result));
        }

        private static XmlElement SoapOperation(string pBody)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(pBody);
            XmlNamespaceManager namespaces = new XmlNamespaceManager(envelope.NameTable);
            namespaces.AddNamespace("soap", SOAP_NAMESPACE);
            return (XmlElement)envelope.SelectSingleNode("/soap:Envelope/soap:Body/*", namespaces);
        }

        private static string Argument(XmlElement pOperation, string pName)
        {
            XmlElement argument = ToolkitCall.Child(pOperation, pName);
            return argument == null ? string.Empty : argument.InnerText;
        }

        private static Reply SoapReply(string pOperation, string pResult)
        {
            return Reply.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP_NAMESPACE + "\"><soap:Body>" +
                "<" + pOperation + "Response xmlns=\"" + SERVICE_NAMESPACE + "\"><" + pOperation + "Result>" + SecurityElement.Escape(pResult) +
                "</" + pOperation + "Result></" + pOperation + "Response></soap:Body></soap:Envelope>", "text/xml; charset=utf-8");
        }

        private static void Write(HttpListenerContext pContext, int pStatus, Reply pReply)
        {
            HttpListenerResponse response = pContext.Response;
            response.StatusCode = pStatus;
            response.ContentType = pReply.ContentType;
            response.ContentLength64 = pReply.Body.Length;
            response.OutputStream.Write(pReply.Body, 0, pReply.Body.Length);
            response.Close();
        }
    }
}
