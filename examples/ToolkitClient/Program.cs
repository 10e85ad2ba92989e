// Example: the support library talking to a toolkit server over HTTP.
// Usage: ToolkitClient <server URL> <provider search term>
using System;
using System.Collections.Generic;
using System.Xml;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using CyveVo.iMedDocument.SupportLibrary.UI;

namespace ToolkitClient
{
    /// <summary>
    /// Example client that sets the server address, resource path, user and patient context and
    /// locale on an HttpCommunicationManager, then uses its toolkit helper in turn. It prints the
    /// specialty list tree and the providers matching the search term, then requests one document,
    /// stores it, and reads the stored copy back by the id the store reply returns. Exit code 0
    /// means all steps ran; 2 means too few arguments.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            // Both the server URL and the search term are required; with fewer arguments nothing
            // is sent.
            if (pArgs.Length < 2)
            {
                Console.Error.WriteLine("usage: ToolkitClient <server URL> <provider search term>");
                return 2;
            }

            HttpCommunicationManager manager = new HttpCommunicationManager();
            manager.DefaultHttpParameters.ServerName = pArgs[0];
            manager.DefaultHttpParameters.ResourcePath = "/iMed4Web/Toolkit";
            manager.Context.UserName = "jdoe";
            manager.Context.PatientId = "1001";
            manager.Context.PatientName = "Doe, John";
            // Set on the builder before any toolkit call is made.
            manager.RequestBuilder.AddLocaleIdToRequest(1);
            IToolkitHelper toolkit = manager.ToolkitHelper;

            Console.WriteLine("Specialty list:");
            foreach (XmlElement node in toolkit.GetSpecialtyListDOM(1).SelectNodes("//node"))
            {
                SpecialtyListItemMetadata item = new SpecialtyListItemMetadata(node.GetAttribute("key"));
                // Root items get no indent, specialties two spaces, other items four; only items
                // that affect the document list show a count, e.g. "    Cardiology (4 documents)".
                Console.WriteLine("  {0}{1}{2}", item.IsRootElement ? "" : item.IsSpecialty ? "  " : "    ", item.Name,
                    item.AffectsDocumentList ? " (" + item.DocumentCount + " documents)" : "");
            }

            Console.WriteLine("Providers found for '{0}':", pArgs[1]);
            foreach (IProviderItem provider in toolkit.GetMatchingProviders(pArgs[1]))
            {
                Console.WriteLine("  {0} ({1})", provider.DisplayName, provider.Id);
            }

            ToolkitRequest.IDocumentInfo consent = new ToolkitRequest.DocumentInfo(12, false, 1, "", "General Consent", 5);
            XmlDocument document = toolkit.GetDocumentDOM(new DocumentRequestEventArgs(
                new List<ToolkitRequest.IDocumentInfo> { consent }, 5, -1, false, -1, 3, false));
            XmlDocument stored = toolkit.StoreDocument(document, -1, false);
            // GetAttribute gives the empty string for a missing attribute, and Convert.ToInt32
            // throws a FormatException on that.
            int storedId = Convert.ToInt32(stored.DocumentElement.GetAttribute("storedXmlDocumentId"));
            XmlDocument back = toolkit.GetStoredDocumentDOM(new DocumentRequestEventArgs(5, storedId, 3, false, true));
            Console.WriteLine("Stored document id: {0}, got back {1} with {2} fields", storedId,
                back.DocumentElement.Name, back.SelectNodes("//fields/field").Count);
            return 0;
        }
    }
}
