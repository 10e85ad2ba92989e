/*
 * Turns a ToolkitRequest into an XML string for the toolkit server by building an XmlDocument and
 * returning its OuterXml. Serialize creates the iMedToolkitRequest root, then calls one helper per
 * section, so the root's children appear in call order: environment, request, locales, references,
 * contextParameters and externalParameters. Each helper gets the same XmlDocument and root and
 * creates its nodes from that document, because an XmlDocument only accepts nodes it created. Each
 * call builds a new document, so the helpers keep nothing between calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using log4net;


namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
	/// <summary>
	/// Stateless apart from its static fields, so callers use the static Serialize method rather
	/// than an instance.
	/// </summary>
	public class XmlToolkitRequestSerializer
	{

		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Name of the single document element that all sections are appended under.
        /// </summary>
        private static String REQUEST_ROOT_NODE_NAME = "iMedToolkitRequest";

		public XmlToolkitRequestSerializer()
		{
		}

        /// <summary>
        /// This function serializes the toolkit request to XML so that it can be processed
        /// by the toolkit server side, it uses DOM-based XML serialization.
        /// </summary>
        /// <param name="pToolkitRequest">The toolkit request to serialize.</param>
        /// <returns>The Serialised toolkit request. </returns>
		public static string Serialize(ToolkitRequest pToolkitRequest)
		{
			_log.Debug("Starting Serialize on ToolkitRequest.");

			XmlDocument toolkitRequestDOM = new XmlDocument();

			// Create the root node
			var rootElement = toolkitRequestDOM.CreateElement(REQUEST_ROOT_NODE_NAME);
			// The XmlDocument is given exactly one document element, and every section helper
			// below hangs its nodes from it.
			toolkitRequestDOM.AppendChild(rootElement);

			// Create the environment node and its attributes
			AddEnvironmentNode(toolkitRequestDOM, rootElement, pToolkitRequest);

			//Create the request node and all its attributes
			AddRequestNode(toolkitRequestDOM, rootElement, pToolkitRequest);

			// Create the locales node and all its children
			AddLocalesNode(toolkitRequestDOM, rootElement, pToolkitRequest);

			//Create the document references node and all its children
			AddDocumentReferencesNode(toolkitRequestDOM, rootElement, pToolkitRequest);

            // Unlike its neighbours this helper takes no request, so contextParameters is written
            // as an empty element.
            AddContextParameterNode(toolkitRequestDOM, rootElement);

            AddExternalParameterNode(toolkitRequestDOM, rootElement, pToolkitRequest);

            _log.Debug("ToolkitRequest serialization complete.");

			// No XML declaration node is created, so the returned string starts directly with the
			// root element.
			return toolkitRequestDOM.OuterXml;
		}

		private static void AddEnvironmentNode(XmlDocument pToolkitRequestDOM, XmlNode pRootElement, ToolkitRequest pToolkitRequest)
		{
            _log.Debug("About to add Environment node.");

			// Create the environment node and its attributes
			var environmentNode = pToolkitRequestDOM.CreateElement("environment");
			pRootElement.AppendChild(environmentNode);
			var activeXVersionAttribute = pToolkitRequestDOM.CreateAttribute("activeXVersion");
			// The four environment values are copied as attribute text exactly as they are, with
			// no conversion.
			activeXVersionAttribute.Value = pToolkitRequest.Environment.ActiveXVersion;
			var computerNameAttribute = pToolkitRequestDOM.CreateAttribute("computerName");
			computerNameAttribute.Value = pToolkitRequest.Environment.ComputerName;
			var domainAttribute = pToolkitRequestDOM.CreateAttribute("domain");
			domainAttribute.Value = pToolkitRequest.Environment.Domain;
			var loggedInUserAttribute = pToolkitRequestDOM.CreateAttribute("loggedInUser");
			loggedInUserAttribute.Value = pToolkitRequest.Environment.LoggedInUser;
			environmentNode.Attributes.Append(activeXVersionAttribute);
			environmentNode.Attributes.Append(computerNameAttribute);
			environmentNode.Attributes.Append(domainAttribute);
			environmentNode.Attributes.Append(loggedInUserAttribute);

			_log.Debug("Environment node added successfully.");
		}

		private static void AddRequestNode(XmlDocument pToolkitRequestDOM, XmlNode pRootElement, ToolkitRequest pToolkitRequest)
		{
			_log.Debug("About to add request node.");

			//Create the request node and all its attributes
			var requestNode = pToolkitRequestDOM.CreateElement("request");
			// The request element is attached before its attributes are filled; the DOM allows
			// this because the node is already in the tree.
			pRootElement.AppendChild(requestNode);
            //The type attribute
            XmlAttribute typeAttribute = pToolkitRequestDOM.CreateAttribute("type");
			typeAttribute.Value = pToolkitRequest.Detail.RequestTypeString;

            XmlAttribute outputFormat = pToolkitRequestDOM.CreateAttribute("outputFormat");
            // The output format is fixed to xml and is not taken from the request.
            outputFormat.Value = "xml";

			XmlAttribute isActiveXRequest = pToolkitRequestDOM.CreateAttribute("isActiveXRequest");
			// Convert.ToString on a bool gives "True" or "False", so that is the form the server
			// receives.
			isActiveXRequest.Value = Convert.ToString(pToolkitRequest.Detail.IsActiveXRequest);

			requestNode.Attributes.Append(typeAttribute);
			requestNode.Attributes.Append(outputFormat);
            requestNode.Attributes.Append(isActiveXRequest);

			// The Custom Parameters
			foreach (String key in pToolkitRequest.Detail.Parameters.Keys)
			{
				// Each custom parameter key becomes an attribute name, so keys must be valid XML
				// names; appending an attribute whose name is already present replaces it, so a
				// key such as "type" overrides the type attribute set above.
				var parameterAttribute = pToolkitRequestDOM.CreateAttribute(key);
				parameterAttribute.Value = pToolkitRequest.Detail.Parameters[key];
				requestNode.Attributes.Append(parameterAttribute);
			}

			//Add the content params to the request node.
			AddContentParameters(requestNode, pToolkitRequestDOM, pToolkitRequest.Detail.ContentParameters, false);
			// Plain-text parameters are appended before the CDATA ones, so in the output all
			// escaped children come first.
			AddContentParameters(requestNode, pToolkitRequestDOM, pToolkitRequest.Detail.ContentParametersCData, true);
		}

        /// <summary>
        /// This adds the requests content parameters to the request node.
        /// </summary>
        /// <param name="pRequestNode">The request node to add the custom parameters to.</param>
        /// <param name="pToolkitRequestDOM">The request object represented as a DOM.</param>
        /// <param name="pParamDict">The parameter Dictionary to iterate through.</param>
        private static void AddContentParameters(XmlNode pRequestNode, XmlDocument pToolkitRequestDOM, Dictionary<string,string> pParamDict, bool pUseCData)
        {
            // Each dictionary key becomes the name of a child element of the request node, so keys
            // must be valid XML names; an empty dictionary adds nothing.
            foreach (String key in pParamDict.Keys)
            {
                string value = pParamDict[key];
                XmlElement childNode = pToolkitRequestDOM.CreateElement(key);

                if (pUseCData)
                {
                    // With pUseCData the value is wrapped in a CDATA section and keeps characters
                    // such as < and & literally instead of escaping them.
                    XmlCDataSection cdata = pToolkitRequestDOM.CreateCDataSection(value);
                    childNode.AppendChild(cdata);
                }
                else
                {
                    // InnerText escapes markup, so a value of "a<b" is written as "a&lt;b".
                    childNode.InnerText = value;
                }

                pRequestNode.AppendChild(childNode);
            }
        }

        private static void AddContextParameterNode(XmlDocument pToolkitRequestDOM, XmlNode pRootElement)
        {
            _log.Debug("About to add ContextParameter node.");


            // The element is appended even though nothing is ever added to it, so the server
            // always finds a contextParameters node.
            var contextParameterNode = pToolkitRequestDOM.CreateElement("contextParameters");
            pRootElement.AppendChild(contextParameterNode);
        }

        private static void AddExternalParameterNode(XmlDocument pToolkitRequestDOM, XmlNode pRootElement, ToolkitRequest pToolkitRequest)
        {
            _log.Debug("About to add ExternalParameter node.");
             

            var externalParameterParentNode = pToolkitRequestDOM.CreateElement("externalParameters");
            pRootElement.AppendChild(externalParameterParentNode);

            // Unlike the request attributes, keys and values here go into CDATA inside fixed
            // <name> and <value> elements, so a key does not need to be a valid XML name.
            foreach(string key in pToolkitRequest.AdditionalParameters.Keys){

                // Entries with a null or empty key are skipped, so they produce no parameter
                // element at all.
                if (!string.IsNullOrEmpty(key))
                {
                    XmlElement parameterNode = pToolkitRequestDOM.CreateElement("parameter");
                    XmlElement parameterKey = pToolkitRequestDOM.CreateElement("name");
                    XmlElement parameterValue = pToolkitRequestDOM.CreateElement("value");

                    parameterNode.AppendChild(parameterKey);
                    parameterNode.AppendChild(parameterValue);

                    parameterKey.AppendChild(pToolkitRequestDOM.CreateCDataSection(key));
                    parameterValue.AppendChild(pToolkitRequestDOM.CreateCDataSection(pToolkitRequest.AdditionalParameters[key]));

                    externalParameterParentNode.AppendChild(parameterNode);
                }
            }
        }

        /// <summary>
		/// This will add the document references to the tool kit request xml document.
		/// </summary>
		/// <param name="pToolkitRequestDOM">The toolkit request xml DOM</param>
		/// <param name="pRootElement">The root element document node</param>
		/// <param name="pToolkitRequest">The Toolkit Request</param>
		private static void AddDocumentReferencesNode(XmlDocument pToolkitRequestDOM, XmlNode pRootElement, ToolkitRequest pToolkitRequest)
		{
			_log.Debug("About to add document references node.");

			// When there are no document references the whole references element is left out
			// rather than written empty.
			if (pToolkitRequest.DocumentReferences != null)
			{
                //Create the document references node and all its children
                var documentReferencesNode = pToolkitRequestDOM.CreateElement("references");
                pRootElement.AppendChild(documentReferencesNode);
                XmlAttribute categoryIdAttribute = pToolkitRequestDOM.CreateAttribute("categoryId");
                // The request-level CategoryId goes on the container; each document below also
                // gets its own categoryId.
                categoryIdAttribute.Value = Convert.ToString(pToolkitRequest.CategoryId);
                documentReferencesNode.Attributes.Append(categoryIdAttribute);

	            foreach (ToolkitRequest.IDocumentInfo docInfo in pToolkitRequest.DocumentReferences)
	            {
	                var documentNode = pToolkitRequestDOM.CreateElement("document");
	                var idAttribute = pToolkitRequestDOM.CreateAttribute("id");
	                // Every document value goes through Convert.ToString, so numbers, the type and
	                // the Guid end up in their default string forms.
	                idAttribute.Value = Convert.ToString(docInfo.DocumentId);
	                var docTypeAttribute = pToolkitRequestDOM.CreateAttribute("type");
	                docTypeAttribute.Value = Convert.ToString(docInfo.Type);
	                var docGuidAttribute = pToolkitRequestDOM.CreateAttribute("guid");
	                docGuidAttribute.Value = Convert.ToString(docInfo.Guid);
	                var possibleAttribute = pToolkitRequestDOM.CreateAttribute("possible");
	                possibleAttribute.Value = Convert.ToString(docInfo.PossibleStatus);

	                var nameNode = pToolkitRequestDOM.CreateElement("name");
	                // The document name goes into a CDATA child element instead of an attribute,
	                // so markup characters in it are kept as written.
	                nameNode.AppendChild(pToolkitRequestDOM.CreateCDataSection(docInfo.Name));
	                var categoryId = pToolkitRequestDOM.CreateAttribute("categoryId");
	                categoryId.Value = Convert.ToString(docInfo.CategoryId);
	                var specialtyIdAttribute = pToolkitRequestDOM.CreateAttribute("specialtyId");
	                specialtyIdAttribute.Value = Convert.ToString(docInfo.SpecialtyId);

	                documentNode.Attributes.Append(idAttribute);
	                documentNode.Attributes.Append(docTypeAttribute);
	                documentNode.Attributes.Append(docGuidAttribute);
	                documentNode.Attributes.Append(possibleAttribute);
	                documentNode.Attributes.Append(categoryId);
	                documentNode.Attributes.Append(specialtyIdAttribute);

	                documentNode.AppendChild(nameNode);
	                documentReferencesNode.AppendChild(documentNode);
	            }

	            // Appending a node that is already a child moves it to the end; nothing was added
	            // to the root since the first append, so its position does not change.
	            pRootElement.AppendChild(documentReferencesNode);
			}
		}

		private static void AddLocalesNode(XmlDocument pToolkitRequestDOM, XmlNode pRootElement, ToolkitRequest pToolkitRequest)
		{
			_log.Debug("Adding locales node to request.");

			// Create the locales node and all its children
			var localeHeaderNode = pToolkitRequestDOM.CreateElement("locales");
			// Exactly one locale element is written, taken from RequestLocale, even though the
			// container is named locales.
			var localeNode = pToolkitRequestDOM.CreateElement("locale");
			localeHeaderNode.AppendChild(localeNode);
			var localeIdAttribute = pToolkitRequestDOM.CreateAttribute("id");
			localeIdAttribute.Value = pToolkitRequest.RequestLocale;
			localeNode.Attributes.Append(localeIdAttribute);

			// The locales container is filled before it is attached to the root, so it is complete
			// when it goes into the tree.
			pRootElement.AppendChild(localeHeaderNode);
		}

	}
}
