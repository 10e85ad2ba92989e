using System;
using System.Collections.Generic;
using System.Web;
using System.Reflection;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// Provides helper methods for serializing and deserializing from XML and
    /// JSON files to toolkit fields.
    /// 
    /// 05/10/2011 - DR 23464 - Work related to list item delimiter
    ///              changes.
    /// </summary>
    public class ToolkitFieldHelper
    {
        /// <summary>
        /// Constructs multi select items string with proper delimiter.
        /// </summary>
        /// <param name="localeId"></param>
        /// <param name="pListItems"></param>
        /// <param name="pDelimiterProps"></param>
        /// <returns></returns>
        public static string ConstructMultiSelectValue(int localeId, List<ToolkitFieldListItem> pListItems, ListItemDelimiterProperties pDelimiterProps)
        {
            //if empty delimiter is specified in the XML file, output a list of the selected items, with 
            //no delimiter attached (i.e. "Bark Woof Yelp")
            string strMultiItems = string.Empty;

            //construct the multiselect items in selection order, appending the necessary delimiter after each value item
            foreach (ToolkitFieldListItem listItem in pListItems)
            {
                // Only selected items are joined; the result follows list order, not the order in
                // which items were clicked.
                if (listItem.Selected)
                {
                    //it has a delimiter defined, append the item to the multi items string
                    if (pDelimiterProps.DelimiterBeforeValue)
                    {
                        // Delimiter-before mode writes one item per line, e.g. "- Bark\r\n-
                        // Woof\r\n".
                        strMultiItems = strMultiItems + pDelimiterProps.MultiSelectDelimiter + " " + listItem.GetValue(localeId).TrimStart() + "\r\n";
                    }
                    else
                    {
                        // Delimiter-after mode gives "Bark, Woof, " when the delimiter is ", ".
                        strMultiItems = strMultiItems + listItem.GetValue(localeId).TrimStart() + pDelimiterProps.MultiSelectDelimiter;
                    }
                }
            }

            //no matter what, we know that we have an extra delimiter hanging around at the end of multiItems (or no multiselect items at all)
            //so we remove it before completing
            if (!(strMultiItems.Equals(string.Empty)))
            {
                // The trailing "\r\n" in delimiter-before mode, else the trailing delimiter.
                int trailingLength = pDelimiterProps.DelimiterBeforeValue ? 2 : pDelimiterProps.MultiSelectDelimiter.Length;
                strMultiItems = strMultiItems.Remove(strMultiItems.Length - trailingLength, trailingLength);
            }

            return strMultiItems;
        }

        public static List<ToolkitField> GetToolkitFieldList(XmlNodeList pFieldNodeList, DocumentSchemaXPathManager pSchemaMgr, bool pIsPrintOnly, object pAdditionalProperties)
        {
            List<ToolkitField> toolkitFields = new List<ToolkitField>();
            ToolkitField toolkitField;

            //iterate through the nodes, calling serialization helper methods
            foreach (XmlNode fieldNode in pFieldNodeList)
            {
                //call factory method to get new instance of appropriate toolkit field, based on field type
                toolkitField = GetToolkitField(fieldNode, pSchemaMgr, pIsPrintOnly);

                //sets any val from the aditional property, if any
                SetFieldValueFromAdditionalProperties(toolkitField, pAdditionalProperties);

                //add new toolkitfield to the result list
                toolkitFields.Add(toolkitField);
            }

            return toolkitFields;
        }

        /// <summary>
        /// Constructs the correct instance of a ToolkitField (base class or
        /// a subclass) based on the XmlNode's field type.  Nodes with signature
        /// types are ignored by the system if the pIsPrintOnly is true.
        /// </summary>
        /// <param name="pFieldNode"></param>
        /// <param name="pSchemaManager"></param>
        /// <param name="pIsPrintOnly"></param>
        /// <returns></returns>
        private static ToolkitField GetToolkitField(XmlNode pFieldNode, DocumentSchemaXPathManager pSchemaManager, bool pIsPrintOnly)
        {
            ToolkitField toolkitField = null;

            XmlFieldSerialization serializationHelper = new XmlFieldSerialization();
            // Throws if the node has no "type" attribute or its value is not an integer.
            int iFieldType = Convert.ToInt32(pFieldNode.Attributes["type"].Value);

            //check to see if this is a signature related item and we don't need them for printing
            if (IsSignatureField(iFieldType))
            {
                // In print-only mode signature nodes give null, and GetToolkitFieldList adds that
                // null to its result list without setting a value on it.
                if (!(pIsPrintOnly))
                {
                    //deserialize to a toolkit field
                    toolkitField = serializationHelper.DeserializeXmlSignatureField(pFieldNode, pSchemaManager);
                }
            }
            else
            {
                // instance a normal toolkit field
                toolkitField = serializationHelper.DeserializeXmlField(pFieldNode, pSchemaManager);
            }

            return toolkitField;
        }

        /// <summary>
        /// Goes through the properties of the passed additional properties object
        /// and sets the value for the toolkit field of matching name, after format.
        /// </summary>
        /// <param name="pToolkitField"></param>
        /// <param name="pAdditionalProperties"></param>
        private static void SetFieldValueFromAdditionalProperties(ToolkitField pToolkitField, object pAdditionalProperties)
        {
            if (pAdditionalProperties != null && pToolkitField != null)
            {
                PropertyInfo[] objProperties = pAdditionalProperties.GetType().GetProperties();

                foreach (PropertyInfo property in objProperties)
                {
                    // Names are compared after GetHashValue, so "First Name|x" matches a property
                    // called FirstName.
                    string strPropName = GetHashValue(property.Name);
                    string strToolkitName = GetHashValue(pToolkitField.Name);

                    // Every matching property is applied in turn, so the last match wins.
                    if (strPropName.Equals(strToolkitName))
                    {
                        // Convert.ToString turns a null property value into an empty string.
                        string strPropValue = Convert.ToString(property.GetValue(pAdditionalProperties, null));
                        pToolkitField.SetValue(strPropValue);
                    }
                }
            }
        }

        /// <summary>
        /// Used to format a name, removing spaces, pipes and uppercasing it to a
        /// canonical string for compairison of fields to passed addition properties
        /// by name.
        /// </summary>
        /// <param name="pName"></param>
        /// <returns></returns>
        private static string GetHashValue(string pName)
        {
            //Remove everything after pipe first
            if (pName.Contains("|"))
            {
                int iPosition = pName.IndexOf('|');
                pName = pName.Substring(0, iPosition);
            }
            //Remove whitespaces and all non alphanumeric chars.

            //create the StringBuilder outside the for loop so we aren't creating lots
            //of instances.
            StringBuilder strBuild = new StringBuilder();

            foreach (char c in pName.ToCharArray())
            {
                // Only letters and digits are kept, so underscores and punctuation are dropped as
                // well; IsLetterOrDigit already excludes whitespace.
                if ((!Char.IsWhiteSpace(c)) && (Char.IsLetterOrDigit(c)))
                {
                    //formats a whitespace-free string with chars only
                    strBuild.Append(c);
                }
            }

            // ToUpper uses the current culture, which can change how some letters map.
            return strBuild.ToString().ToUpper();
        }

        /// <summary>
        /// Receives a ToolkitField object in Newtonsoft.Json format.  The method
        /// determines the field type passed and calls the appropriate helper method to
        /// deserialize it.
        /// </summary>
        public static ToolkitField GetToolkitField(JavaScriptObject pField)
        {
            ToolkitField toolkitField = null;
            JsonFieldSerialization jsonFieldSerializationHelper = new JsonFieldSerialization();

            // The "type" entry must be present and convertible to an integer.
            int fieldType = Convert.ToInt32(pField["type"]);


            //test if this is a signature type field
            if (IsSignatureField(fieldType))
            {
                //call the factory method
                toolkitField = jsonFieldSerializationHelper.DeserializeJsonSignatureField(pField);
            }
            else
            {
                //call the factory method
                toolkitField = jsonFieldSerializationHelper.DeserializeJsonField(pField);
            }

            return toolkitField;
        }

        /// <summary>
        /// Helper method used for checks for signature fields.
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static bool IsSignatureField(int fieldType)
        {
            // The field type is signature-related only when it equals one of these four enum
            // values.
            if (fieldType == Convert.ToInt32(ToolkitField.FieldTypes.SIGNATURE) ||
                fieldType == Convert.ToInt32(ToolkitField.FieldTypes.SIGNATUREPATIENT) ||
                fieldType == Convert.ToInt32(ToolkitField.FieldTypes.SIGNATUREWITNESS) ||
                fieldType == Convert.ToInt32(ToolkitField.FieldTypes.SIGNATUREWITNESS_ADDRESS))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by the calling code to deserialize an xml document to a List of ToolkitFields.
        /// </summary>
        /// <param name="pDocument"></param>
        /// <param name="pIsPrintOnly"></param>
        /// <returns></returns>
        public static List<ToolkitField> GetToolkitFieldsFromDocument(XmlDocument pDocument, bool pIsPrintOnly)
        {
            //create instance of the schema xpath manager
            DocumentSchemaXPathManager schemaManager = new DocumentSchemaXPathManager(pDocument);

            //Query the incoming document and place the nodes into a list
            XmlNodeList fieldNodes = pDocument.SelectNodes(schemaManager.FieldNodeXPath);

            // No additional properties are passed, so field values come only from the document.
            return GetToolkitFieldList(fieldNodes, schemaManager, pIsPrintOnly, null);
        }
    }
}
