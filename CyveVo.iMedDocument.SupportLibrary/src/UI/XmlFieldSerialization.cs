using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using log4net;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	/// <summary>
	/// Class used to parse the field nodes of a compiled xml document into toolkit fields. It reads
	/// the same properties as JsonFieldSerialization, at the places that the document's
	/// DocumentSchemaXPathManager gives and under the names of the fields' XmlSerialization
	/// attributes. Per-locale entries carry their locale in a "localeId" attribute.
	/// </summary>
	public class XmlFieldSerialization : BaseSerializer
	{
		// Initialize the static ILog instance with the current type
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const string LOCALE_ID_ATTRIBUTE = "localeId";

		public ToolkitField DeserializeXmlField(XmlNode pFieldNode, DocumentSchemaXPathManager pSchemaManager)
		{
			return DeserializeXmlField(null, pFieldNode, pSchemaManager);
		}

		/// <summary>
		/// When a signature field is passed in, it is filled in place and returned as the same
		/// instance; otherwise a new ToolkitField is made. The defaults are the ones the JSON reader
		/// uses for a missing or empty value.
		/// </summary>
		private ToolkitField DeserializeXmlField(SignatureField pSignatureField, XmlNode pFieldNode, DocumentSchemaXPathManager pSchemaManager)
		{
			ToolkitField toolkitField = pSignatureField == null ? new ToolkitField() : pSignatureField;

			toolkitField.Id = GetStringValue(pFieldNode, "id", "-1");
			toolkitField.OriginalId = XmlHelper.GetAttributeIntValue(pFieldNode, "OriginalId", -1);
			toolkitField.Type = XmlHelper.GetAttributeIntValue(pFieldNode, "type", -1);
			toolkitField.Enabled = XmlHelper.GetAttributeBoolValue(pFieldNode, "enabled", true);
			toolkitField.Required = XmlHelper.GetAttributeBoolValue(pFieldNode, "required", false);
			toolkitField.Locked = XmlHelper.GetAttributeBoolValue(pFieldNode, "locked", false);
			toolkitField.DisplayInAlphabeticalOrder = XmlHelper.GetAttributeBoolValue(pFieldNode, "displayInAlphabeticalOrder", true);
			toolkitField.MultiSelectDelimiter = GetStringValue(pFieldNode, "multiSelectDelimiter", ",");
			toolkitField.TargetId = XmlHelper.GetAttributeIntValue(pFieldNode, "targetID", 1);
			toolkitField.TargetName = GetStringValue(pFieldNode, "targetName", "user");
			toolkitField.FunctionalTypeId = XmlHelper.GetAttributeIntValue(pFieldNode, "functionalTypeID", 0);
			toolkitField.DisplaySelectedOnly = XmlHelper.GetAttributeBoolValue(pFieldNode, "displaySelectedOnly", true);
			toolkitField.IsCustomizable = XmlHelper.GetAttributeBoolValue(pFieldNode, "isCustomizable", false);
			toolkitField.IsCustomized = XmlHelper.GetAttributeBoolValue(pFieldNode, "isCustomized", false);
			toolkitField.Name = GetNodeText(pFieldNode, pSchemaManager.FieldNameXPath, string.Empty);

			toolkitField.ListItems = GetListOptions(pFieldNode, pSchemaManager);
			toolkitField.Rules = GetFieldRules(pFieldNode, pSchemaManager);

			foreach (XmlNode promptNode in pFieldNode.SelectNodes(pSchemaManager.PromptXPath))
			{
				// An empty prompt is replaced by NO_PROMPT_SPECIFIED_MSG, as the JSON reader does.
				string prompt = promptNode.InnerText;
				toolkitField.Prompts[GetLocaleId(promptNode)] = string.IsNullOrEmpty(prompt) ? NO_PROMPT_SPECIFIED_MSG : prompt;
			}
			AddValues(toolkitField.Values, pFieldNode.SelectNodes(pSchemaManager.ValueXPath));
			AddValues(toolkitField.ValueTokens, pFieldNode.SelectNodes(pSchemaManager.ValueTokenXPath));
			CreateDisplayNameCollection(toolkitField, pFieldNode.SelectNodes(pSchemaManager.DisplayNamesXPath + "/displayName"));
			CheckForEmptyLongDisplayName(toolkitField, toolkitField.Name);
			toolkitField.ParentFieldName = GetNodeText(pFieldNode, pSchemaManager.ParentFieldNameXPath, "none");

			toolkitField.CheckForComplete();
			return toolkitField;
		}

		/// <summary>
		/// Fills the shared field properties first, then reads the signature image from the
		/// signature file value, and the witness, timestamp, verification and signer nodes.
		/// </summary>
		public SignatureField DeserializeXmlSignatureField(XmlNode pSignatureFieldNode, DocumentSchemaXPathManager pSchemaManager)
		{
			SignatureField signatureField = new SignatureField();
			DeserializeXmlField(signatureField, pSignatureFieldNode, pSchemaManager);

			XmlNode imageNode = pSignatureFieldNode.SelectSingleNode(pSchemaManager.SignatureFieldImageFileXPath);
			if (imageNode != null)
			{
				signatureField.UncompressedSize = XmlHelper.GetAttributeIntValue(imageNode, "uncompressedSize", 0);
				signatureField.Base64EncodedImage = imageNode.InnerText;
			}

			signatureField.WitnessName = GetNodeText(pSignatureFieldNode, pSchemaManager.SignatureWitnessNameXPath, string.Empty);
			signatureField.WitnessAddress = GetNodeText(pSignatureFieldNode, pSchemaManager.SignatureWitnessAddressXPath, string.Empty);
			signatureField.WitnessCity = GetNodeText(pSignatureFieldNode, pSchemaManager.SignatureWitnessCityXPath, string.Empty);
			signatureField.SignatureTimestamp = GetNodeText(pSignatureFieldNode, "signatureTimestamp", string.Empty);

			XmlNode eSignatureVerification = pSignatureFieldNode.SelectSingleNode("eSignatureVerification");
			if (eSignatureVerification != null)
			{
				signatureField.ESignatureVerification = eSignatureVerification.InnerText;
				signatureField.ESignatureProviderId = XmlHelper.GetAttributeValue(eSignatureVerification, "providerId");
			}

			signatureField.SignerExternalId = GetNodeText(pSignatureFieldNode, "signerExternalId", string.Empty);
			signatureField.SignatureMethod = GetSignatureMethod(XmlHelper.GetAttributeValue(pSignatureFieldNode, "signatureMethod"));

			//the field is complete once it has a timestamp
			signatureField.Complete = (!string.IsNullOrEmpty(signatureField.SignatureTimestamp));

			// A patient signature keeps the signer's name in the patient name value.
			signatureField.SignerName = GetNodeText(pSignatureFieldNode, "signerName",
				GetNodeText(pSignatureFieldNode, pSchemaManager.SignaturePatientNameXPath, string.Empty));

			_log.Debug("Field" + signatureField.Name + " successfully deserialized.");

			return signatureField;
		}

		private List<ToolkitFieldListItem> GetListOptions(XmlNode pFieldNode, DocumentSchemaXPathManager pSchemaManager)
		{
			List<ToolkitFieldListItem> listOptions = new List<ToolkitFieldListItem>();
			foreach (XmlNode option in pFieldNode.SelectNodes(pSchemaManager.ListOptionElementName))
			{
				Dictionary<int, string> optionTextDictionary = new Dictionary<int, string>();
				AddValues(optionTextDictionary, option.SelectNodes(pSchemaManager.ValueXPath));

				listOptions.Add(InitializeListItem(
					XmlHelper.GetAttributeIntValue(option, "id", 0),
					XmlHelper.GetAttributeIntValue(option, "numericValue", 0),
					XmlHelper.GetAttributeIntValue(option, "order", 0),
					XmlHelper.GetAttributeBoolValue(option, "selected", false),
					GetNodeText(option, pSchemaManager.ListOptionNameXPath, string.Empty),
					optionTextDictionary));
			}
			return listOptions;
		}

		private List<ToolkitFieldRule> GetFieldRules(XmlNode pFieldNode, DocumentSchemaXPathManager pSchemaManager)
		{
			List<ToolkitFieldRule> rules = new List<ToolkitFieldRule>();
			foreach (XmlNode rule in pFieldNode.SelectNodes(pSchemaManager.FieldRulesXPath))
			{
				rules.Add(InitializeRule(
					XmlHelper.GetAttributeIntValue(rule, "id", 0),
					XmlHelper.GetAttributeIntValue(rule, "ruleTypeId", 0),
					XmlHelper.GetAttributeIntValue(rule, "targetFieldID", 0),
					XmlHelper.GetAttributeIntValue(rule, "triggerValue", 0),
					XmlHelper.GetAttributeBoolValue(rule, "useFieldPropertiesAsSource", false),
					GetNodeText(rule, pSchemaManager.FieldRuleRegexXPath, string.Empty)));
			}
			return rules;
		}

		/// <summary>
		/// Any type other than "long", including a missing one, is stored as a short name.
		/// </summary>
		private void CreateDisplayNameCollection(ToolkitField pField, XmlNodeList pDisplayNameNodes)
		{
			foreach (XmlNode displayName in pDisplayNameNodes)
			{
				Dictionary<int, string> names = XmlHelper.GetAttributeValue(displayName, "type").Equals("long") ? pField.LongDisplayNames : pField.ShortDisplayNames;
				names[GetLocaleId(displayName)] = displayName.InnerText;
			}
		}

		/// <summary>
		/// A later entry for the same locale replaces an earlier one.
		/// </summary>
		private void AddValues(Dictionary<int, string> pValues, XmlNodeList pValueNodes)
		{
			foreach (XmlNode valueNode in pValueNodes)
			{
				pValues[GetLocaleId(valueNode)] = valueNode.InnerText;
			}
		}

		/// <summary>
		/// A locale id missing from an entry defaults to 1, as in the JSON reader.
		/// </summary>
		private int GetLocaleId(XmlNode pNode)
		{
			return XmlHelper.GetAttributeIntValue(pNode, LOCALE_ID_ATTRIBUTE, 1);
		}

		private string GetStringValue(XmlNode pNode, string pAttributeName, string pDefaultValue)
		{
			string value = XmlHelper.GetAttributeValue(pNode, pAttributeName);
			return string.IsNullOrEmpty(value) ? pDefaultValue : value;
		}

		/// <summary>
		/// The text of the node at the XPath, or the default when it is missing or empty.
		/// </summary>
		private string GetNodeText(XmlNode pNode, string pXPath, string pDefaultValue)
		{
			XmlNode node = pNode.SelectSingleNode(pXPath);
			return node == null || string.IsNullOrEmpty(node.InnerText) ? pDefaultValue : node.InnerText;
		}
	}
}
