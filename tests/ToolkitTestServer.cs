/*
 * Starts the toolkit server in this process on a loopback port, loading its data from
 * ToolkitData.xml beside the server's assembly. HttpManager and WebServiceManager each aim a new
 * communication manager at that server's URL and pass it through SignIn, which fills in a fixed
 * user, patient and locale. Static helpers build document request arguments and read the stored id
 * from a reply, and Dispose disposes the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using ToolkitServer;

namespace CyveVo.Tests
{
    /// <summary>
    /// The toolkit server stand-in, started in this process on a free loopback port, and managers
    /// pointed at it as a caller sets them up.
    /// </summary>
    public sealed class ToolkitTestServer : IDisposable
    {
        public readonly Server Server;
        public readonly string Url;

        public ToolkitTestServer()
        {
            // Binding port 0 lets the OS choose a free port, which is read back from
            // LocalEndpoint; the probe is stopped so the server can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // CodeBase is a URI, so LocalPath turns it into a file path before its directory is
            // taken.
            Server = new Server(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Server).Assembly.CodeBase).LocalPath), "ToolkitData.xml"));
            Server.Start(port);
            Url = "http://127.0.0.1:" + port;
        }

        public HttpCommunicationManager HttpManager()
        {
            HttpCommunicationManager manager = new HttpCommunicationManager();
            manager.DefaultHttpParameters.ServerName = Url;
            manager.DefaultHttpParameters.ResourcePath = "/iMed4Web/Toolkit";
            return SignIn(manager);
        }

        public WebServiceCommunicationManager WebServiceManager()
        {
            return SignIn(new WebServiceCommunicationManager { WebResourceURI = Url + "/iMed4Web/ToolkitCommander.asmx" });
        }

        /// <summary>
        /// Both manager types receive the same user, patient and locale id 1, and the manager is
        /// returned so callers can use the result directly.
        /// </summary>
        private static T SignIn<T>(T pManager) where T : ICommunicationManager
        {
            pManager.Context.UserName = "jdoe";
            pManager.Context.PatientId = "1001";
            pManager.Context.PatientName = "Doe, John";
            pManager.RequestBuilder.AddLocaleIdToRequest(1);
            return pManager;
        }

        /// <summary>
        /// A request for one document of specialty 3.
        /// </summary>
        public static DocumentRequestEventArgs DocumentArgs(int pDocumentId, string pName, int pCategoryId, int pDapId)
        {
            // The category id goes both into the single document and into the request arguments.
            List<ToolkitRequest.IDocumentInfo> documents = new List<ToolkitRequest.IDocumentInfo> { new ToolkitRequest.DocumentInfo(pDocumentId, false, 1, "", pName, pCategoryId) };
            return new DocumentRequestEventArgs(documents, pCategoryId, -1, false, pDapId, 3, false);
        }

        public static DocumentRequestEventArgs ConsentArgs()
        {
            return DocumentArgs(12, "General Consent", 5, -1);
        }

        public static int StoredId(XmlDocument pReply)
        {
            // GetAttribute gives an empty string when the attribute is absent, which makes
            // Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(pReply.DocumentElement.GetAttribute("storedXmlDocumentId"));
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
