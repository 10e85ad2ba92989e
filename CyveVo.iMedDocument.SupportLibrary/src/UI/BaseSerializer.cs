/*
 * Base class for serializers, holding shared constants and protected helpers. They build rule and
 * list-item objects from raw values, map signature-method text to the SignatureField enum and look
 * up public properties by type name. They also rewrite a field's long display names and map
 * property names to display-name types. None of them keeps state between calls.
 */
using System.Collections.Generic;
using System.Reflection;
using CyveVo.iMedDocument.SupportLibrary.Communication;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	public class BaseSerializer
	{
		#region Constants used when error constructing form.

		protected const string NO_PROMPT_SPECIFIED_MSG = "Prompt not specified - please use field maintenance to correct.";

		#endregion

		//Constants for replacement tokens in the form
		protected const string TOKEN_START = "<%=";
		/// <summary>
		/// TOKEN_START and TOKEN_END mark the start and end of a replacement token in form text, as
		/// in &lt;%=Name%&gt;.
		/// </summary>
		protected const string TOKEN_END = "%>";

		public BaseSerializer()
		{
		}

		/// <summary>
		/// Copies each argument onto a new ToolkitFieldRule in order; no value is checked.
		/// </summary>
		protected ToolkitFieldRule InitializeRule(int pId, int pRuleTypeId, int pTargetFieldId, int pTriggerValue, bool pUseFieldProperties, string pRegex)
		{
			var rule = new ToolkitFieldRule();

			rule.Id = pId;
			rule.RuleTypeId = pRuleTypeId;
			rule.TargetFieldId = pTargetFieldId;
			rule.TriggerValue = pTriggerValue;
			rule.UseFieldPropertiesAsSource = pUseFieldProperties;
			rule.Regex = pRegex;

			return rule;
		}

		protected ToolkitFieldListItem InitializeListItem(int pId, int pNumericValue, int pOrder, bool pSelected, string pNamePrompt, Dictionary<int, string> pValues)
		{
			var item = new ToolkitFieldListItem();

			item.Id = pId;
			item.NumericValue = pNumericValue;
			item.Order = pOrder;
			item.Selected = pSelected;
			item.NamePrompt = pNamePrompt;
			// The dictionary is assigned as given, so the item and the caller share the same
			// instance.
			item.Values = pValues;

			return item;
		}

		protected SignatureField.SignatureMethodType GetSignatureMethod(string pSignatureMethod)
		{
			// Matching is exact and case-sensitive: "pen" and "electronic" map, and anything else,
			// including "Pen", gives None; a null argument throws.
			if (pSignatureMethod.Equals("pen"))
			{
				return SignatureField.SignatureMethodType.SignatureCapture;
			}
			else if (pSignatureMethod.Equals("electronic"))
			{
				return SignatureField.SignatureMethodType.Electronic;
			}

			return SignatureField.SignatureMethodType.None;
		}
  
        /// <summary>
        /// This function retrieves properties from the specified fully qualified class.
        /// </summary>
        /// <param name="pFullyQualifiedClassName">The fully qualified name of the class, ie SystemDefaults.Panel.StandardDay</param>
        protected PropertyInfo[] GetObjectProperties(string pFullyQualifiedClassName)
        {
            // Type.GetType returns null for a name it cannot resolve, which makes GetProperties
            // throw; the result holds only public properties.
            return System.Type.GetType(pFullyQualifiedClassName).GetProperties();
        }

        protected void CheckForEmptyLongDisplayName(ToolkitField field, string pFieldName)
        {
            Dictionary<int, string> longDisplayNames = field.LongDisplayNames;
            Dictionary<int, string> newDisplayNames = new Dictionary<int, string>();
            // Only entries whose long name equals the raw field name are kept, with the suffix
            // removed; all others are left out of the replacement dictionary.
            foreach (int localeId in longDisplayNames.Keys)
            {
                string longName = longDisplayNames[localeId];
                if (longName.Equals(pFieldName))
                {
                    newDisplayNames.Add(localeId, RemoveFieldNameSuffix(pFieldName));
                }
            }
            field.LongDisplayNames = newDisplayNames;
        }

        protected string RemoveFieldNameSuffix(string pFieldName)
        {
            // Everything from the first "|" is cut off, so "Weight|kg" becomes "Weight" and a name
            // without "|" comes back unchanged.
            int locationOfSuffixStart = pFieldName.IndexOf("|");
            if(locationOfSuffixStart != -1)
            {
                return pFieldName.Substring(0, locationOfSuffixStart);
            }
            else
            {
                return pFieldName;
            }
        }

        /// <summary>
        /// Based on the given property name, retrieve the display name type. That is, retrieved the value assigned to the constant on the server.
        /// </summary>
        /// <param name="pPropertyName"></param>
        /// <returns></returns>
        protected string GetDisplayNameType(string pPropertyName)
        {
            string displayNameType = string.Empty;

            if (pPropertyName.Equals("ShortDisplayNames"))
            {
                displayNameType = "short";
            }
            else if (pPropertyName.Equals("LongDisplayNames"))
            {
                displayNameType = "long";
            }

            // Any property name other than the two listed gives an empty string, and a null name
            // throws.
            return displayNameType;
        }
	}
}
