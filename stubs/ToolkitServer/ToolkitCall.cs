// Part of the toolkit server stand-in (see Server.cs): one toolkit request as the server reads it,
// from the iMedToolkitRequest XML or from the name=value form.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace ToolkitServer
{
    public class DocumentReference
    {
        public int Id;
        public bool Possible;
        public int CategoryId = -1;
        public string Name = string.Empty;
    }

    public class ToolkitCall
    {
        private const string TOOLKIT_REQUEST_PARAMETER = "toolkitRequest=";

        /// <summary>
        /// The request's attributes and content elements, the environment, the context and external
        /// parameters, all by name regardless of case.
        /// </summary>
        public readonly Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<int> Locales = new List<int>();
        public readonly List<DocumentReference> Documents = new List<DocumentReference>();

        public int Type
        {
            get { return GetInt("type", -1); }
        }

        /// <summary>
        /// XML, JSON or PDF.
        /// </summary>
        public string OutputFormat
        {
            get { return Get("outputFormat").ToUpperInvariant(); }
        }

        public string UserName
        {
            get { return Get("UserName"); }
        }

        public string Get(string pName)
        {
            string value;
            return Parameters.TryGetValue(pName, out value) && value != null ? value : string.Empty;
        }

        public int GetInt(string pName, int pDefault)
        {
            int value;
            return int.TryParse(Get(pName), out value) ? value : pDefault;
        }

        public bool GetBool(string pName)
        {
            return FieldJson.IsTrue(Get(pName));
        }

        /// <summary>
        /// A form body or query: "toolkitRequest=" and the URL-encoded XML, or the name=value
        /// pairs of the JSON form, whose values are URL-encoded.
        /// </summary>
        public static ToolkitCall FromForm(string pForm)
        {
            if (pForm.StartsWith(TOOLKIT_REQUEST_PARAMETER, StringComparison.Ordinal))
            {
                XmlDocument request = new XmlDocument();
                request.LoadXml(HttpUtility.UrlDecode(pForm.Substring(TOOLKIT_REQUEST_PARAMETER.Length)));
                return FromXml(request.DocumentElement);
            }

            ToolkitCall call = new ToolkitCall();
            foreach (string pair in pForm.Split('&'))
            {
                int separator = pair.IndexOf('=');
                if (separator > 0)
                {
                    call.Parameters[pair.Substring(0, separator)] = HttpUtility.UrlDecode(pair.Substring(separator + 1));
                }
            }
            int locale;
            if (int.TryParse(call.Get("locale"), out locale))
            {
                call.Locales.Add(locale);
            }
            // Each reference is its id and P (possible) or D (definite), as in "12P7D".
            foreach (Match reference in Regex.Matches(call.Get("documentKey"), @"(\d+)([PD])"))
            {
                call.Documents.Add(new DocumentReference { Id = int.Parse(reference.Groups[1].Value), Possible = reference.Groups[2].Value == "P" });
            }
            return call;
        }

        /// <summary>
        /// The iMedToolkitRequest element, or an element that holds its children.
        /// </summary>
        public static ToolkitCall FromXml(XmlElement pRoot)
        {
            XmlElement inner = Child(pRoot, "iMedToolkitRequest");
            if (inner != null)
            {
                pRoot = inner;
            }

            ToolkitCall call = new ToolkitCall();
            XmlElement environment = Child(pRoot, "environment");
            if (environment != null)
            {
                call.AddAttributes(environment);
            }
            XmlElement request = Child(pRoot, "request");
            if (request != null)
            {
                call.AddAttributes(request);
                foreach (XmlElement content in Children(request, null))
                {
                    call.Parameters[content.LocalName] = content.InnerText;
                }
            }

            XmlElement locales = Child(pRoot, "locales");
            foreach (XmlElement locale in Children(locales, "locale"))
            {
                int id;
                if (int.TryParse(locale.GetAttribute("id"), out id))
                {
                    call.Locales.Add(id);
                }
            }

            XmlElement references = Child(pRoot, "references");
            foreach (XmlElement document in Children(references, "document"))
            {
                XmlElement name = Child(document, "name");
                int id, categoryId;
                int.TryParse(document.GetAttribute("id"), out id);
                call.Documents.Add(new DocumentReference
                {
                    Id = id,
                    Possible = document.GetAttribute("possible").Equals("true", StringComparison.OrdinalIgnoreCase),
                    CategoryId = int.TryParse(document.GetAttribute("categoryId"), out categoryId) ? categoryId : -1,
                    Name = name == null ? string.Empty : name.InnerText
                });
            }

            XmlElement externalParameters = Child(pRoot, "externalParameters");
            foreach (XmlElement parameter in Children(externalParameters, "parameter"))
            {
                XmlElement name = Child(parameter, "name");
                XmlElement value = Child(parameter, "value");
                if (name != null && value != null)
                {
                    call.Parameters[name.InnerText] = value.InnerText;
                }
            }
            return call;
        }

        private void AddAttributes(XmlElement pElement)
        {
            foreach (XmlAttribute attribute in pElement.Attributes)
            {
                Parameters[attribute.LocalName] = attribute.Value;
            }
        }

        /// <summary>
        /// The first child element of that local name, whatever its namespace.
        /// </summary>
        public static XmlElement Child(XmlElement pParent, string pLocalName)
        {
            foreach (XmlElement child in Children(pParent, pLocalName))
            {
                return child;
            }
            return null;
        }

        /// <summary>
        /// The child elements of that local name, or all of them for null.
        /// </summary>
        public static IEnumerable<XmlElement> Children(XmlElement pParent, string pLocalName)
        {
            if (pParent == null)
            {
                yield break;
            }
            foreach (XmlNode node in pParent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && (pLocalName == null || element.LocalName == pLocalName))
                {
                    yield return element;
                }
            }
        }
    }
}
