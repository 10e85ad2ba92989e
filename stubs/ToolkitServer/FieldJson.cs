// Part of the toolkit server stand-in (see Server.cs): turns a field of a compiled document into
// the JSON object that a JSON document reply carries, under the keys the JSON field reader reads.
using System;
using System.Collections.Generic;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace ToolkitServer
{
    public static class FieldJson
    {
        private static readonly HashSet<string> IntAttributes = new HashSet<string> { "OriginalId", "type", "targetID", "functionalTypeID" };
        private static readonly HashSet<string> BoolAttributes = new HashSet<string>
        {
            "enabled", "required", "locked", "displayInAlphabeticalOrder", "displaySelectedOnly", "isCustomizable", "isCustomized", "complete"
        };
        private static readonly HashSet<string> SignatureTypes = new HashSet<string> { "11", "17", "18", "24" };

        public static JObject Convert(XmlElement pField)
        {
            JObject field = new JObject();
            foreach (XmlAttribute attribute in pField.Attributes)
            {
                if (IntAttributes.Contains(attribute.Name))
                {
                    field[attribute.Name] = int.Parse(attribute.Value);
                }
                else if (BoolAttributes.Contains(attribute.Name))
                {
                    field[attribute.Name] = IsTrue(attribute.Value);
                }
                else
                {
                    field[attribute.Name] = attribute.Value;
                }
            }
            field["name"] = Text(pField, "name");
            field["parentFieldName"] = Text(pField, "parentName");
            field["prompts"] = LocaleTexts(pField.SelectNodes("prompts/prompt"));
            field["values"] = LocaleTexts(pField.SelectNodes("values/value"));
            field["valueTokens"] = LocaleTexts(pField.SelectNodes("valueTokens/valueToken"));

            JArray displayNames = new JArray();
            foreach (XmlElement displayName in pField.SelectNodes("displayNames/displayName"))
            {
                displayNames.Add(new JObject { { "localeId", LocaleId(displayName) }, { "type", displayName.GetAttribute("type") }, { "text", displayName.InnerText } });
            }
            field["displayNames"] = displayNames;

            JArray listOptions = new JArray();
            foreach (XmlElement option in pField.SelectNodes("listOptions/listOption"))
            {
                listOptions.Add(new JObject
                {
                    { "id", IntAttribute(option, "id") },
                    { "numericValue", IntAttribute(option, "numericValue") },
                    { "order", IntAttribute(option, "order") },
                    { "selected", IsTrue(option.GetAttribute("selected")) },
                    { "prompt", Text(option, "namePrompt") },
                    { "text", LocaleTexts(option.SelectNodes("values/value")) }
                });
            }
            field["listOptions"] = listOptions;

            JArray rules = new JArray();
            foreach (XmlElement rule in pField.SelectNodes("rules/rule"))
            {
                rules.Add(new JObject
                {
                    { "Id", IntAttribute(rule, "id") },
                    { "RuleTypeId", IntAttribute(rule, "ruleTypeId") },
                    { "TargetFieldId", IntAttribute(rule, "targetFieldID") },
                    { "TriggerValue", IntAttribute(rule, "triggerValue") },
                    { "UseFieldPropertiesAsSource", IsTrue(rule.GetAttribute("useFieldPropertiesAsSource")) },
                    { "Regex", Text(rule, "regex") }
                });
            }
            field["rules"] = rules;

            if (SignatureTypes.Contains(pField.GetAttribute("type")))
            {
                AddSignature(pField, field);
            }
            return field;
        }

        private static void AddSignature(XmlElement pField, JObject pJson)
        {
            XmlElement image = (XmlElement)pField.SelectSingleNode("values/value[@name='signatureFile']");
            pJson["uncompressedSize"] = image == null ? 0 : IntAttribute(image, "uncompressedSize");
            foreach (string name in new[] { "witnessName", "witnessAddress", "witnessCity", "signatureTimestamp", "signerExternalId", "signerName" })
            {
                pJson[name] = Text(pField, name);
            }
            XmlElement verification = (XmlElement)pField.SelectSingleNode("eSignatureVerification");
            if (verification != null)
            {
                pJson["eSignatureVerification"] = new JObject { { "text", verification.InnerText }, { "providerId", verification.GetAttribute("providerId") } };
            }
        }

        private static JArray LocaleTexts(XmlNodeList pNodes)
        {
            JArray texts = new JArray();
            foreach (XmlElement node in pNodes)
            {
                texts.Add(new JObject { { "localeId", LocaleId(node) }, { "text", node.InnerText } });
            }
            return texts;
        }

        private static int LocaleId(XmlElement pNode)
        {
            int localeId;
            return int.TryParse(pNode.GetAttribute("localeId"), out localeId) ? localeId : 1;
        }

        private static int IntAttribute(XmlElement pNode, string pName)
        {
            int value;
            return int.TryParse(pNode.GetAttribute(pName), out value) ? value : 0;
        }

        public static bool IsTrue(string pValue)
        {
            return pValue == "1" || pValue.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(XmlElement pParent, string pName)
        {
            XmlNode node = pParent.SelectSingleNode(pName);
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
