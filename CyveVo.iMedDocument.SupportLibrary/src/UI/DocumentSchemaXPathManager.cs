/*
 * Picks XPath strings to match the schema version of a compiled document XML. Some paths are
 * constants shared by every version. Others are set by SetDocumentXPathValues from the version
 * attribute on the compiledDocument element. The five listed versions wrap prompts, values and
 * value tokens in plural container elements, and every other version, including a missing
 * attribute, uses bare element names. Callers build a manager from a document, or with no argument
 * for the 200612 layout, and then read the property paths. Calling DetectAndSetDocumentSchema
 * again overwrites every version-dependent path. Helper methods build id-filtered paths, read a
 * document's locale ids and check a response for a toolkit error status.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using CyveVo.iMedDocument.SupportLibrary.Communication;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// Utility to manage switching xpath by schema version of the loaded xml
    /// document. This allows a new dap to be created and work with current
    /// document xpath expressions with the simple addition of a case statement.
    /// </summary>
    public class DocumentSchemaXPathManager
    {
        /// <summary>
        /// Paths starting with "//" search the whole document, while bare names such as "regex" or
        /// "name" are relative and must be evaluated against a field or option node.
        /// </summary>
        private const string _compiledDocumentXPath = "//compiledDocument";
        private const string _listOptionNameXPath = "namePrompt";
        private const string _listOptionRegexXPath = "regex";
        private const string _listOptionElementName = "listOptions/listOption";
        private const string _rulesXPath = "rules/rule";
        private const string _rulesRegexXPath = "regex";
        private const string _fieldNameXPath = "name";
        private const string _displayNamesNodeXPath = "displayNames";
        private const string _parentFieldNameXPath = "parentName";
        /// <summary>
        /// Selects field elements anywhere in the document whose type attribute is one of four
        /// listed codes.
        /// </summary>
        private const string _signatureFieldsXPath = "//fields/field[@type='11' or @type='17' or @type='18' or @type='24']";
        private const string _localeNodeXPath = "//locales/locale";
        private const string _referencesNodeXPath = "//compiledDocument/references";
        private const string _referenceDocumentsXPath = "//compiledDocument/references/document";

        /// <summary>
        /// The two fields below are assigned the same value for every schema version.
        /// </summary>
        private string _savedDocumentXPath;
        private string _fieldNodeXPath;

        private string _promptXPath = String.Empty;
        private string _valueXPath = String.Empty;
        private string _valueTokenXPath = String.Empty;
        private string _fieldItemSignatureXPath = string.Empty;
        private string _fieldItemSignatureWitnessNameXPath = string.Empty;
        private string _fieldItemSignatureWitnessAddressXPath = string.Empty;
        private string _fieldItemSignatureWitnessCityXPath = string.Empty;
        private string _fieldItemSignaturePatientNameXPath = string.Empty;
        private string _fieldItemsRequiredAndEmptyXPath = String.Empty;

        public DocumentSchemaXPathManager(XmlDocument pCompiledDocument)
        {
            DetectAndSetDocumentSchema(pCompiledDocument);
        }

        public void DetectAndSetDocumentSchema(XmlDocument pCompiledDocument)
        {

            // The document must contain a compiledDocument element, or SelectSingleNode returns
            // null and the Attributes access throws.
            XmlAttribute versionAttr = pCompiledDocument.SelectSingleNode(_compiledDocumentXPath).Attributes["version"];
            if (versionAttr == null)
            {
                // "default" matches no listed case, so a document with no version attribute gets
                // the bare-name paths.
                SetDocumentXPathValues("default");
            }
            else
            {
                SetDocumentXPathValues(versionAttr.Value);
            }
        }

        /// <summary>
        /// Gives the plural-container paths without reading any document.
        /// </summary>
        public DocumentSchemaXPathManager()
        {
            // this is a simple edge case - when the toolkit loads from the template
            SetDocumentXPathValues("200612");
        }

        public string CompiledDocumentXPath
        {
            get
            {
                return _compiledDocumentXPath;
            }
        }

        public string PromptXPath
        {
            get
            {
                return _promptXPath;
            }
        }

        public string ValueXPath
        {
            get
            {
                return _valueXPath;
            }
        }

        public string ValueTokenXPath
        {
            get
            {
                return _valueTokenXPath;
            }
        }

        public string SignatureFieldImageFileXPath
        {
            get
            {
                return _fieldItemSignatureXPath;
            }
        }

        public string SignatureWitnessNameXPath
        {
            get
            {
                return _fieldItemSignatureWitnessNameXPath;
            }
        }

        public string SignatureWitnessAddressXPath
        {
            get
            {
                return _fieldItemSignatureWitnessAddressXPath;
            }
        }

        public string SignatureWitnessCityXPath
        {
            get
            {
                return _fieldItemSignatureWitnessCityXPath;
            }
        }

        public string SignaturePatientNameXPath
        {
            get
            {
                return _fieldItemSignaturePatientNameXPath;
            }
        }

        public string RequiredAndEmptyFieldXPath
        {
            get
            {
                return _fieldItemsRequiredAndEmptyXPath;
            }
        }

        public string FieldNodeXPath
        {
            get
            {
                return _fieldNodeXPath;
            }
        }

        public string ListOptionElementName
        {
            get
            {
                return _listOptionElementName;
            }
        }

        public string ListOptionNameXPath
        {
            get
            {
                return _listOptionNameXPath;
            }
        }

        public string ListOptionRegexXPath
        {
            get
            {
                return _listOptionRegexXPath;
            }
        }

        public string FieldRulesXPath
        {
            get
            {
                return _rulesXPath;
            }
        }

        public string FieldRuleRegexXPath
        {
            get
            {
                return _rulesRegexXPath;
            }
        }

        public string FieldNameXPath
        {
            get
            {
                return _fieldNameXPath;
            }
        }

        public string DisplayNamesXPath
        {
            get
            {
                return _displayNamesNodeXPath;
            }
        }

        public string ParentFieldNameXPath
        {
            get
            {
                return _parentFieldNameXPath;
            }
        }

        public string SavedDocumentXPath
        {
            get
            {
                return _savedDocumentXPath;
            }
        }

        public string SignatureFieldsXPath
        {
            get
            {
                return _signatureFieldsXPath;
            }
        }

        public string ReferenceNodeXPath
        {
            get
            {
                return _referencesNodeXPath;
            }
        }

        public string ReferenceDocumentsXPath
        {
            get
            {
                return _referenceDocumentsXPath;
            }
        }
        /// <summary>
        /// Builds an XPath expression representing the field node 
        /// with a given @id attribute
        /// </summary>
        /// <param name="pFieldId">Value of the @id attribute of the field node in question</param>
        /// <returns></returns>
        public string GetFieldNodeByIdXPath(string pFieldId)
        {
            // The id is inserted verbatim between single quotes, so "42" yields
            // "//compiledDocument/fields/field[@id='42']".
            return FieldNodeXPath + "[@id='" + pFieldId + "']";
        }

        public string GetFieldListOptionByIdXPath(int pListOptionId)
        {
            // Gives a relative path to evaluate from a field node: 7 becomes
            // "listOptions/listOption[@id='7']".
            return ListOptionElementName + "[@id='" + Convert.ToString(pListOptionId) + "']";
        }

        public List<int> GetDocumentLocales(XmlDocument pDocument)
        {
            // Searches the document passed in, not any document handed to the constructor.
            XmlNodeList localeNodes = pDocument.SelectNodes(_localeNodeXPath);

            List<int> locales = new List<int>();

            if (localeNodes != null)
            {
                foreach (XmlElement localeElement in localeNodes)
                {
                    // An id attribute that is missing makes GetAttribute return an empty string,
                    // and Convert.ToInt32 then throws FormatException.
                    locales.Add(Convert.ToInt32(localeElement.GetAttribute("id")));
                }
            }

            // Any document that doesn't specify a locale - doesn't utilize language seperation...
            // ex: default document template...  default "Document" document.  The 
            // default for both cases should be the SystemDefaults.Locale.DefaultForUnlocalizedDocuments
            if (locales.Count == 0)
            {
                // Guarantees the returned list is never empty: a document with no locale elements
                // yields exactly one entry.
                locales.Add(SystemDefaults.Locale.DefaultForUnlocalizedDocuments);
            }

            return locales;
        }


        /// <summary>
        /// Serverside method to validate a response DOM for toolkit exceptions (application level)
        /// </summary>
        /// <param name="pResponse">xml returned from Pro services / DAPs</param>
        /// <returns></returns>
        public ToolkitExceptionWrapper GetDapMessage(XmlDocument pResponse)
        {
            // Uses no state of this manager and only wraps the response.
            return new ToolkitExceptionWrapper(pResponse);
        }

        public static bool IsToolkitException(XmlDocument pResponse)
        {
            // Only the first request element found anywhere in the response is checked.
            XmlElement request = (XmlElement)pResponse.SelectSingleNode("//request");

            if (request == null)
                return false;

            // The comparison is case-sensitive, and a missing status attribute reads as an empty
            // string and gives false.
            if (request.GetAttribute("status").Equals("error"))
                return true;

            return false;
        }

        private void SetDocumentXPathValues(string pVersion)
        {
            _fieldNodeXPath = "//compiledDocument/fields/field";
            _savedDocumentXPath = "/savedDocument";

            // For example, version "200710" gives ValueXPath "values/value", while any unlisted
            // version gives "value".
            switch (pVersion)
            {
                case "200612":
                case "200706":
                case "200710":
                case "200807":
                case "200809":
                    _promptXPath = "prompts/prompt";
                    _valueXPath = "values/value";
                    _valueTokenXPath = "valueTokens/valueToken";
                    _fieldItemSignatureXPath = "values/value[@name='signatureFile']";
                    _fieldItemSignatureWitnessNameXPath = "witnessName";
                    _fieldItemSignatureWitnessAddressXPath = "witnessAddress";
                    _fieldItemSignatureWitnessCityXPath = "witnessCity";
                    _fieldItemSignaturePatientNameXPath = "values/value[@name='patientName']";
                    // Both branches match only a required attribute of exactly 'True' together
                    // with a value element whose text is empty.
                    _fieldItemsRequiredAndEmptyXPath = "//field[@required='True'][values/value/text()='']";
                    break;
                default:
                    // Witness paths are identical in both branches; only the prompt, value and
                    // token paths lose their container element.
                    _promptXPath = "prompt";
                    _valueXPath = "value";
                    _valueTokenXPath = "valueToken";
                    _fieldItemSignatureXPath = "value[@name='signatureFile']";
                    _fieldItemSignatureWitnessNameXPath = "witnessName";
                    _fieldItemSignatureWitnessAddressXPath = "witnessAddress";
                    _fieldItemSignatureWitnessCityXPath = "witnessCity";
                    _fieldItemSignaturePatientNameXPath = "value[@name='patientName']";
                    _fieldItemsRequiredAndEmptyXPath = "//field[@required='True'][value/text()='']";
                    break;
            }
        }

    }
}
