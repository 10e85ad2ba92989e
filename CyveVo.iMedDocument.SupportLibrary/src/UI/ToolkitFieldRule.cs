/*
 * Holds one rule attached to a toolkit field: its id, a rule type id, the id of the field it
 * targets, an integer trigger value, a flag that picks field properties as the source, and a
 * regular-expression string. Every member is a plain property over a private field with no checks,
 * filled by the XML and JSON serializers named in the attributes. Regex starts as string.Empty
 * rather than null.
 */
using System;
using System.Web;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class ToolkitFieldRule
    {
        #region Xml serialization objects

        [XmlSerialization(NodeType.Attribute, ".", "id", false)]
        [JSONSerialization("id", "", false, true, false)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private int _id;

        /// <summary>
        /// The JSON key is ruleType while the XML attribute is ruleTypeId; both feed this one
        /// property.
        /// </summary>
        [JSONSerialization("ruleType", "", false, true, false)]
        [XmlSerialization(NodeType.Attribute, ".", "ruleTypeId", false)]
        public int RuleTypeId
        {
            get
            {
                return _ruleTypeId;
            }
            set
            {
                _ruleTypeId = value;
            }
        }
        private int _ruleTypeId;

        [JSONSerialization("targetFieldID", "", false, true, false)]
        [XmlSerialization(NodeType.Attribute, ".", "targetFieldID", false)]
        public int TargetFieldId
        {
            get { return _targetFieldId; }
            set { _targetFieldId = value; }
        }
        private int _targetFieldId;

        [XmlSerialization(NodeType.Attribute, ".", "triggerValue", false)]
        [JSONSerialization("triggerValue", "", false, true, false)]
        public int TriggerValue
        {
            get { return _triggerValue; }
            set { _triggerValue = value; }
        }
        private int _triggerValue;

        [XmlSerialization(NodeType.Attribute, ".", "useFieldPropertiesAsSource", false)]
        [JSONSerialization("useFieldPropertiesAsSource", "", true, false, false)]
        public bool UseFieldPropertiesAsSource
        {
            get { return _useFieldPropertiesAsSource; }
            set { _useFieldPropertiesAsSource = value; }
        }
        private bool _useFieldPropertiesAsSource;

        /// <summary>
        /// Stored only as text; nothing in this class compiles or checks the pattern. It is mapped
        /// through NodeType.Rule, unlike the attribute-mapped members above.
        /// </summary>
        [JSONSerialization("regex", "", false, false, false)]
        [XmlSerialization(NodeType.Rule, ".", "regex", false, true, true)]
        public string Regex
        {
            get { return _regex; }
            set { _regex = value; }
        }
        private string _regex = string.Empty;

        #endregion
    }
}
