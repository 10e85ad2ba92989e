/*
 * Converts toolkit fields to and from Newtonsoft JavaScriptObject trees. Reading fills scalar
 * properties through JSONHelper defaults, then list options, rules, prompts, values and display
 * names; the signature variant first runs the common read on a SignatureField instance, then adds
 * image, witness, timestamp and verification data. Writing walks the public properties that carry
 * JSONSerializationAttribute: scalars go through AddJSONProperty, while List and Dictionary
 * properties become arrays of objects. Several helpers used here are inherited from
 * BaseSerializer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyveVo.iMedDocument.SupportLibrary;
using Newtonsoft.Json;
using log4net;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	/// <summary>
	/// Class used to parse a json document into its various parts
	/// </summary>
	public class JsonFieldSerialization : BaseSerializer
	{
		// Initialize the static ILog instance with the current type
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Requires a "listOptions" array. Each option must have id, numericValue, order, selected,
		/// prompt and text keys, because a missing key makes the indexer throw
		/// KeyNotFoundException.
		/// </summary>
		private List<ToolkitFieldListItem> GetListOptions(JavaScriptObject pFieldObject)
		{
			JavaScriptArray options = (JavaScriptArray)pFieldObject["listOptions"];
			List<ToolkitFieldListItem> listOptions = new List<ToolkitFieldListItem>();
			foreach (JavaScriptObject option in options)
			{
				int optionId = Convert.ToInt32(option["id"]);
				int optionNumber = Convert.ToInt32(option["numericValue"]);
				int optionOrder = Convert.ToInt32(option["order"]);
				bool optionSelected = Convert.ToBoolean(option["selected"]);
				string optionPrompt = Convert.ToString(option["prompt"]);
				JavaScriptArray optionText = (JavaScriptArray)option["text"];
				Dictionary<int, string> optionTextDictionary = new Dictionary<int, string>();
				// Builds a localeId-to-text map for the option. Two entries with the same localeId
				// make Dictionary.Add throw.
				foreach (JavaScriptObject text in optionText)
				{
					int textLocaleId = Convert.ToInt32(text["localeId"]);
					string textValue = Convert.ToString(text["text"]);
					optionTextDictionary.Add(textLocaleId, textValue);
				}
				ToolkitFieldListItem addedItem = InitializeListItem(optionId, optionNumber, optionOrder, optionSelected, optionPrompt, optionTextDictionary);
                
				listOptions.Add(addedItem);
			}
			return listOptions;
		}

		/// <summary>
		/// Rule keys are PascalCase, unlike the camelCase field keys. All six must be present on
		/// every rule.
		/// </summary>
		private List<ToolkitFieldRule> GetFieldRules(JavaScriptObject pFieldObject)
		{
			JavaScriptArray ruleCollection = (JavaScriptArray)pFieldObject["rules"];
			List<ToolkitFieldRule> addedRules = new List<ToolkitFieldRule>();
			foreach(JavaScriptObject jsonRule in ruleCollection)
			{
				int ruleId = Convert.ToInt32(jsonRule["Id"]);
				int ruleTypeId = Convert.ToInt32(jsonRule["RuleTypeId"]);
				int ruleTargetFieldId = Convert.ToInt32(jsonRule["TargetFieldId"]);
				int ruleTriggerValue = Convert.ToInt32(jsonRule["TriggerValue"]);
				bool ruleUseFieldPropertiesAsSource = Convert.ToBoolean(jsonRule["UseFieldPropertiesAsSource"]);
				string ruleRegex = Convert.ToString(jsonRule["Regex"]);
				ToolkitFieldRule toolkitRule = InitializeRule(ruleId, ruleTypeId, ruleTargetFieldId, ruleTriggerValue, ruleUseFieldPropertiesAsSource, ruleRegex);
				addedRules.Add(toolkitRule);
			}
			return addedRules;
		}

		public ToolkitField DeserializeJsonField(JavaScriptObject pFieldObject)
		{
            // Passing null makes the other overload create a new ToolkitField.
            return DeserializeJsonField(null, pFieldObject);
		}

        public ToolkitField DeserializeJsonField(SignatureField pSignatureField, JavaScriptObject pFieldObject)
        {
            // A SignatureField passed in is filled in place, so the caller's object gets the
            // common properties. DeserializeJsonSignatureField relies on this and ignores the
            // return value.
            ToolkitField toolkitField = pSignatureField == null ? new ToolkitField() : pSignatureField;

            // A missing or empty id becomes "-1". The scalar reads below also fall back to their
            // defaults when a key is absent, and failed int or bool conversions are logged.
            toolkitField.Id = JSONHelper.GetStringValue(pFieldObject, "id", "-1");
            toolkitField.OriginalId = JSONHelper.GetIntValue(pFieldObject, "OriginalId", -1);
            toolkitField.Type = JSONHelper.GetIntValue(pFieldObject, "type", -1);
            toolkitField.Enabled = JSONHelper.GetBoolValue(pFieldObject, "enabled", true);
            toolkitField.Required = JSONHelper.GetBoolValue(pFieldObject, "required", false);
            toolkitField.Locked = JSONHelper.GetBoolValue(pFieldObject, "locked", false);
            toolkitField.DisplayInAlphabeticalOrder = JSONHelper.GetBoolValue(pFieldObject, "displayInAlphabeticalOrder", true);
            toolkitField.MultiSelectDelimiter = JSONHelper.GetStringValue(pFieldObject, "multiSelectDelimiter", ",");
            toolkitField.TargetId = JSONHelper.GetIntValue(pFieldObject, "targetID", 1);
            toolkitField.TargetName = JSONHelper.GetStringValue(pFieldObject, "targetName", "user");
            toolkitField.FunctionalTypeId = JSONHelper.GetIntValue(pFieldObject, "functionalTypeID", 0);
            toolkitField.DisplaySelectedOnly = JSONHelper.GetBoolValue(pFieldObject, "displaySelectedOnly", true);
            toolkitField.IsCustomizable = JSONHelper.GetBoolValue(pFieldObject, "isCustomizable", false);
            toolkitField.IsCustomized = JSONHelper.GetBoolValue(pFieldObject, "isCustomized", false);
            toolkitField.Name = JSONHelper.GetStringValue(pFieldObject, "name");

            // These arrays are read without ContainsKey checks, so listOptions, rules, prompts,
            // values, valueTokens and displayNames must all be present.
            toolkitField.ListItems = GetListOptions(pFieldObject);
            toolkitField.Rules = GetFieldRules(pFieldObject);

            AddPrompts(toolkitField.Prompts, (JavaScriptArray)pFieldObject["prompts"]);
            AddArray(toolkitField.Values, (JavaScriptArray)pFieldObject["values"]);
            AddArray(toolkitField.ValueTokens, (JavaScriptArray)pFieldObject["valueTokens"]);
            CreateDisplayNameCollection(toolkitField, (JavaScriptArray)pFieldObject["displayNames"]);
            // Runs after the display names are loaded and uses the Name read above, so it sees the
            // parsed collection.
            CheckForEmptyLongDisplayName(toolkitField, toolkitField.Name);
            toolkitField.ParentFieldName = JSONHelper.GetStringValue(pFieldObject, "parentFieldName", "none");

            // Called last, once every property has been set.
            toolkitField.CheckForComplete();
            return toolkitField;
        }

        public SignatureField DeserializeJsonSignatureField(JavaScriptObject pSignatureFieldObject)
        {
            SignatureField signatureField = new SignatureField();

            //Deserialize the signature field. 
            DeserializeJsonField(signatureField, pSignatureFieldObject);

            //deserialize the values collection which contains the image data
            JavaScriptArray valueCollection = (JavaScriptArray)pSignatureFieldObject["values"];
            // The first entry of the values array holds the image data; an empty array throws
            // here. The same array was already copied into Values by the common read.
            JavaScriptObject imageData = (JavaScriptObject)valueCollection[0];
            // uncompressedSize is read from the field object itself, not from the image entry.
            signatureField.UncompressedSize = JSONHelper.GetIntValue(pSignatureFieldObject, "uncompressedSize", 0);
            signatureField.Base64EncodedImage = JSONHelper.GetStringValue(imageData, "text", string.Empty);

            //deserialize the witness properties if present
            signatureField.WitnessName = JSONHelper.GetStringValue(pSignatureFieldObject, "witnessName", string.Empty);
            signatureField.WitnessAddress = JSONHelper.GetStringValue(pSignatureFieldObject, "witnessAddress", string.Empty);
            signatureField.WitnessCity = JSONHelper.GetStringValue(pSignatureFieldObject, "witnessCity", string.Empty);

            //deserialize timestamp
            signatureField.SignatureTimestamp = JSONHelper.GetStringValue(pSignatureFieldObject, "signatureTimestamp", string.Empty);

            //deserialize the eSignatureVerification Object
            if (pSignatureFieldObject.ContainsKey("eSignatureVerification"))
            {
                // The verification object is optional. When it is absent, the two verification
                // properties are not set here.
                JavaScriptObject eSignatureVerification = (JavaScriptObject)pSignatureFieldObject["eSignatureVerification"];
                signatureField.ESignatureVerification = JSONHelper.GetStringValue(eSignatureVerification, "text", string.Empty);
                signatureField.ESignatureProviderId = JSONHelper.GetStringValue(eSignatureVerification, "providerId", string.Empty);
            }

            //deserialize external signature properties.
            signatureField.SignerExternalId = JSONHelper.GetStringValue(pSignatureFieldObject, "signerExternalId", string.Empty);
            // The raw string, empty when missing, is mapped by the inherited GetSignatureMethod.
            signatureField.SignatureMethod = GetSignatureMethod(JSONHelper.GetStringValue(pSignatureFieldObject, "signatureMethod", string.Empty));

            //the field is complete once it has a timestamp
            signatureField.Complete = (!string.IsNullOrEmpty(signatureField.SignatureTimestamp));

            //deserialize data driven signer values
            signatureField.SignerName = JSONHelper.GetStringValue(pSignatureFieldObject, "signerName", string.Empty);

            _log.Debug("Field" + signatureField.Name + " successfully deserialized.");

            return signatureField;
        }

        /// <summary>
        /// Only a type of exactly "long" goes to LongDisplayNames; any other value, including a
        /// missing type (empty string), goes to ShortDisplayNames. For example,
        /// {"localeId":2,"type":"short","text":"BP"} stores ShortDisplayNames[2] = "BP". A missing
        /// localeId becomes 1, and a repeated locale within one collection throws.
        /// </summary>
        private void CreateDisplayNameCollection(ToolkitField pField, JavaScriptArray pDisplayNameArray)
        {
            foreach (JavaScriptObject displayName in pDisplayNameArray)
            {
                int localeId = JSONHelper.GetIntValue(displayName, "localeId", 1);
                string type = JSONHelper.GetStringValue(displayName, "type");
                string value = JSONHelper.GetStringValue(displayName, "text");
                
                if(type.Equals("long"))
                {
                    pField.LongDisplayNames.Add(localeId, value);
                }
                else
                {
                    pField.ShortDisplayNames.Add(localeId, value);
                }
            }
        }

		/// <summary>
		/// Fills a localeId-to-text map. An empty or missing text is replaced by the inherited
		/// NO_PROMPT_SPECIFIED_MSG, so every prompt has text.
		/// </summary>
		protected void AddPrompts(Dictionary<int, string> pArray, JavaScriptArray pJsonArray)
		{
			foreach(JavaScriptObject obj in pJsonArray)
			{
				int localeId = JSONHelper.GetIntValue(obj, "localeId", 1);
				string value = JSONHelper.GetStringValue(obj, "text");
                if (string.IsNullOrEmpty(value))
                {
                    value = NO_PROMPT_SPECIFIED_MSG;
                }
				pArray.Add(localeId, value);
			}
		}

		/// <summary>
		/// Unlike AddPrompts, an empty or missing text is stored as an empty string. Entries
		/// without a localeId default to locale 1, so two such entries collide and throw.
		/// </summary>
		protected void AddArray(Dictionary<int, string> pArray, JavaScriptArray pJsonArray)
		{
			foreach(JavaScriptObject obj in pJsonArray)
			{
				int localeId = JSONHelper.GetIntValue(obj, "localeId", 1);
				pArray.Add(localeId, JSONHelper.GetStringValue(obj, "text"));
			}
		}

		private bool IsSignatureField(JavaScriptObject pFieldObject)
		{
			_log.Debug("Checking to see if JSON field object is a signature field.");
			// Equals is called on the stored object, so this matches only when type is held as one
			// of these four strings.
			if (pFieldObject["type"].Equals("11") || pFieldObject["type"].Equals("17") || pFieldObject["type"].Equals("18") || pFieldObject["type"].Equals("24"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reflects over SignatureField or ToolkitField depending on IsSignatureField, so
		/// signature-only properties are written only for signature fields. Type.GetType with an
		/// unqualified name resolves these types in the calling assembly.
		/// </summary>
		public JavaScriptObject SerializeField(ToolkitField pToolkitField)
		{
			JavaScriptObject js = new JavaScriptObject();

			PropertyInfo[] pis = null;
			if (pToolkitField.IsSignatureField)
			{
				pis = Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.SignatureField").GetProperties();
			}
			else
			{
				pis = Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.ToolkitField").GetProperties();
			}
			foreach (PropertyInfo pi in pis)
			{
				// Inherited attributes are included, and only the first one found is used.
				object[] customAttributes = pi.GetCustomAttributes(Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.JSONSerializationAttribute"), true);
				if(customAttributes.Length > 0)
				{
					JSONSerializationAttribute attr = (JSONSerializationAttribute)customAttributes[0];
					string propName = attr.ObjectName;
				
					if (attr.IsArray)
					{
						JavaScriptArray array = null;
						// Properties that share an ObjectName add their entries to one array, and
						// the type tag added by SerializeDictionary keeps them apart.
						if (js.ContainsKey(attr.ObjectName))
						{
							array = (JavaScriptArray)js[attr.ObjectName];
						}
						else
						{
							array = new JavaScriptArray();
							js.Add(attr.ObjectName, array);
						}

						Type propType = pi.PropertyType;
						// The type name decides the path: List<T> is named "List`1" and
						// Dictionary<K,V> is named "Dictionary`2". Any other array-flagged type
						// throws NotSupportedException.
						if (propType.Name.Contains("List"))
						{
							SerializeList(pToolkitField, attr, pi, array);
						}
						else if (propType.Name.Contains("Dictionary"))
						{
							// The inherited GetDisplayNameType maps the property name to a tag. An
							// empty tag leaves out the "type" key on every entry.
							string displayNameType = GetDisplayNameType(pi.Name);
							SerializeDictionary(pToolkitField, pi, array, displayNameType);
						}
						else
						{
							_log.Error("Object type: " + propType.Name + " is not a recognized object type.");
							throw new NotSupportedException("Object type: " + propType.Name + " is not a recognized object type.");
						}
					}
					else
					{
						// Scalars are added with Add, so two non-array properties with the same
						// ObjectName make the second Add throw.
						AddJSONProperty(js, pi.GetValue(pToolkitField, null), attr, pi);
					}
				}
			}
			return js;
		}

		/// <summary>
		/// Returns a json array holding the serialized form of each of the given signature fields.
		/// </summary>
		public JavaScriptArray GetSignatureFieldCollection(IList<SignatureField> pSignatureFieldList)
		{
			// Keeps the input order, with one serialized object per field.
			JavaScriptArray signatureFieldArray = new JavaScriptArray();
			foreach (SignatureField signatureField in pSignatureFieldList)
			{
				JavaScriptObject signatureFieldObject = SerializeField(signatureField);
				signatureFieldArray.Add(signatureFieldObject);
			}
			return signatureFieldArray;
		}


		/// <summary>
		/// IsNumericValue is checked before IsBoolValue, so a property with both flags is written
		/// as an int. A null value becomes 0, false or an empty string, following Convert.
		/// </summary>
		private void AddJSONProperty(JavaScriptObject pObject, object pValue, JSONSerializationAttribute pAttribute, PropertyInfo pPropertyInfo)
		{
			if (pAttribute.IsNumericValue)
			{
				pObject.Add(pAttribute.ObjectName, Convert.ToInt32(pValue));
			}
			else if (pAttribute.IsBoolValue)
			{
				pObject.Add(pAttribute.ObjectName, Convert.ToBoolean(pValue));
			}
			else
			{
				pObject.Add(pAttribute.ObjectName, Convert.ToString(pValue));
			}
		}


		/// <summary>
		/// The generic argument's simple name picks how items are written. A null list adds
		/// nothing, which leaves the array empty.
		/// </summary>
		private void SerializeList(ToolkitField pField, JSONSerializationAttribute pAttribute, PropertyInfo pPropertyInfo, JavaScriptArray pArray)
		{
			Type[] genericTypes = pPropertyInfo.PropertyType.GetGenericArguments();
			string genericTypeName = genericTypes[0].Name;
			if (genericTypeName.Equals("ToolkitFieldListItem"))
			{
				List<ToolkitFieldListItem> list = (List<ToolkitFieldListItem>)pPropertyInfo.GetValue(pField, null);
				if (list != null)
				{
					foreach (ToolkitFieldListItem entry in list)
					{
						JavaScriptObject js = new JavaScriptObject();
						// Every public property of ToolkitFieldListItem is expected to carry the
						// attribute. Its array-flagged properties are treated as
						// Dictionary<int,string> and written without a type tag.
						PropertyInfo[] pis = Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.ToolkitFieldListItem").GetProperties();
						foreach (PropertyInfo pi in pis)
						{
							JSONSerializationAttribute attr = (JSONSerializationAttribute)pi.GetCustomAttributes(Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.JSONSerializationAttribute"), true)[0];
							if (attr != null)
							{
								object val = pi.GetValue(entry, null);
								if (!attr.IsArray)
								{
									AddJSONProperty(js, val, attr, pi);
								}
								else
								{
									Dictionary<int, string> arrVal = (Dictionary<int, string>)val;
									string objName = attr.ObjectName;
									JavaScriptArray arrItem = new JavaScriptArray();
									SerializeDictionary(arrVal, arrItem, string.Empty);
									js.Add(objName, arrItem);
								}
							}
						}
						pArray.Add(js);
					}
				}
			}
			else if (genericTypeName.Equals("ToolkitFieldRule"))
			{
				List<ToolkitFieldRule> list = (List<ToolkitFieldRule>)pPropertyInfo.GetValue(pField, null);
				if (list != null)
				{
					foreach (ToolkitFieldRule entry in list)
					{
						JavaScriptObject js = new JavaScriptObject();
						// Rule properties are all written as scalars.
						PropertyInfo[] pis = Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.ToolkitFieldRule").GetProperties();
						foreach (PropertyInfo pi in pis)
						{
							JSONSerializationAttribute attr = (JSONSerializationAttribute)pi.GetCustomAttributes(Type.GetType("CyveVo.iMedDocument.SupportLibrary.UI.JSONSerializationAttribute"), true)[0];
							if (attr != null)
							{
								AddJSONProperty(js, pi.GetValue(entry, null), attr, pi);
							}
						}
						pArray.Add(js);
					}
				}
			}
			else
			{
				// Any other element type is logged and then rejected.
				_log.Error("Object type: " + genericTypeName + " is not a recognized object type.");
				throw new NotSupportedException("Object type: " + genericTypeName + " is not a recognized object type.");
			}
		}

		private void SerializeDictionary(ToolkitField pField, PropertyInfo pPropertyInfo, JavaScriptArray pArray, string pDisplayNamesType)
		{
			// A null dictionary leaves the array unchanged.
			Dictionary<int, string> val = (Dictionary<int, string>)pPropertyInfo.GetValue(pField,null);
			if (val != null)
			{
				SerializeDictionary(val, pArray, pDisplayNamesType);
			}
		}

		/// <summary>
		/// Each key becomes one {localeId, text} object, plus type when a tag is given. For
		/// example, {1:"Pulse"} with tag "long" gives {"localeId":1,"text":"Pulse","type":"long"}.
		/// Entries follow the dictionary's enumeration order.
		/// </summary>
		private void SerializeDictionary(Dictionary<int, string> pValueDictionary, JavaScriptArray pArray, string pDisplayNamesType)
		{
			bool includeTypeName = (!string.IsNullOrEmpty(pDisplayNamesType));
			foreach(int key in pValueDictionary.Keys)
			{
				JavaScriptObject js = new JavaScriptObject();
				js.Add("localeId", key);
				js.Add("text", pValueDictionary[key]);
				if(includeTypeName)
				{
					js.Add("type", pDisplayNamesType);
				}
				pArray.Add(js);
			}
		}

    }
}
