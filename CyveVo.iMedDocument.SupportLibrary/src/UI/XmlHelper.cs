using System;
using System.IO;
using System.Text;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// Reads typed attribute values off XML nodes and moves documents in and out of the Base64
    /// form that the toolkit server stores them in.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Returns the empty string, never null, when the attribute is missing.
        /// </summary>
        public static string GetAttributeValue(XmlNode pNode, string pAttributeName)
        {
            XmlAttribute attribute = pNode.Attributes == null ? null : pNode.Attributes[pAttributeName];
            return attribute == null ? string.Empty : attribute.Value;
        }

        /// <summary>
        /// Returns the default when the attribute is missing or not a number.
        /// </summary>
        public static int GetAttributeIntValue(XmlNode pNode, string pAttributeName, int pDefaultValue)
        {
            int value;
            return int.TryParse(GetAttributeValue(pNode, pAttributeName), out value) ? value : pDefaultValue;
        }

        /// <summary>
        /// Accepts "1" and "0" as well as "true" and "false" in any case; anything else gives the
        /// default.
        /// </summary>
        public static bool GetAttributeBoolValue(XmlNode pNode, string pAttributeName, bool pDefaultValue)
        {
            string text = GetAttributeValue(pNode, pAttributeName);
            if (text.Equals("1"))
            {
                return true;
            }
            if (text.Equals("0"))
            {
                return false;
            }
            bool value;
            return bool.TryParse(text, out value) ? value : pDefaultValue;
        }

        /// <summary>
        /// The document's XML text in the given encoding, as Base64.
        /// </summary>
        public static string Base64EncodeDocumentXml(XmlDocument pDocument, Encoding pEncoding)
        {
            return Convert.ToBase64String(pEncoding.GetBytes(pDocument.OuterXml));
        }

        /// <summary>
        /// Turns a reply whose root iMedStoredDocument element holds a Base64 encoded document into
        /// that document.
        /// </summary>
        public static XmlDocument Base64DecodeiMedStoredDocumentNode(XmlDocument pStoredDocument)
        {
            XmlNode storedNode = pStoredDocument.SelectSingleNode("/iMedStoredDocument");
            byte[] documentBytes = Convert.FromBase64String(storedNode.InnerText.Trim());

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(new MemoryStream(documentBytes));
            return document;
        }
    }
}
