/*
 * Holds one form field's definition and state: its numeric type and flags, and strings keyed by
 * integer locale id for values, prompts, short and long display names and value tokens, plus list
 * items and rules. Completion is recomputed from selected list items and per-locale values.
 * Prompts and display names are read through one resolver that prefers locale key 1 and uses key 2
 * only when it is the sole entry. Clear resets values for reuse while keeping their locale keys.
 * Dispose clears and then nulls every collection, so it must be the last call made on an instance.
 */
namespace CyveVo.iMedDocument.SupportLibrary.UI {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Clear empties the values and completion so the field can be reused. Dispose also disposes
    /// the list items and drops every collection. The two are not interchangeable.
    /// </summary>
    public class ToolkitField : IDisposable {
        public enum DisplayNameType {
            Short = 0,
            Long = 1
        }

        public enum FieldTypes {
            LABEL = 1,
            TEXTBOX = 2,
            TEXTAREA = 3,
            CHECKBOX = 4,
            RADIO = 5,
            SELECTLIST = 6,
            MULTISELECTLIST = 7,
            MULTILINESELECTLIST = 8,
            COMBOBOX = 9,
            MERGE = 10,
            SIGNATURE = 11,
            SYSTEM = 12,
            DIRECTIONS = 13,
            RICHTEXT = 14,
            SPECIAL = 16,
            SIGNATUREPATIENT = 17,
            SIGNATUREWITNESS = 18,
            MERGESELECTION = 19,
            PROVIDER_SELECT_LIST = 20,
            PROVIDER_SELECT_RPC = 21,
            PROVIDER_SELECT_TEXT = 22,
            PROVIDER_SELECT_TEXT_AREA = 23,
            SIGNATUREWITNESS_ADDRESS = 24,
            BARCODE_IMAGE = 25,
            BUTTON = 26,
            PROVIDER_MULTISELECT_RPC = 27,
            LINE = 28,
            OPTION_FRAME = 29,
            SHAPE = 30,
            PROVIDER_DB_OPEN_LIST = 31,
            PROVIDER_DB_CLOSED_LIST = 32,
            CALENDAR = 33,
            RICHTEXT_MERGE = 34
        }

        public struct RequiredFields {
            public int Complete;

            public int Total;
        }

        protected int _originalId;

        /// <summary>
        /// Stores a FieldTypes member as a plain int. SignatureType, IncludeInFieldList and
        /// CheckForComplete all compare against it by casting the enum.
        /// </summary>
        protected int _type;
        protected bool _enabled;
        protected bool _required;
        protected bool _locked;
        protected int _targetId;
        protected int _functionalTypeId;
        protected bool _isCustomizable;
        protected bool _isCustomized;
        protected bool _complete;
        /// <summary>
        /// There is no setter in this class; the SignatureField constructor sets it to true.
        /// </summary>
        protected bool _isSignatureField;
        protected bool _hasToken;
        protected bool _tokenProcessed;
        protected string _id = string.Empty;
        protected bool _displayInAlphabeticalOrder = true;
        protected string _multiSelectDelimiter = string.Empty;
        protected string _targetName = string.Empty;
        protected bool _displaySelectedOnly = true;
        protected string _name = string.Empty;
        /// <summary>
        /// These dictionaries are keyed by locale id. Every Set* method here replaces any existing
        /// entry for a key, so each locale holds at most one string.
        /// </summary>
        protected Dictionary<int, string> _shortDisplayNames = new Dictionary<int, string>();

        protected Dictionary<int, string> _longDisplayNames = new Dictionary<int, string>();
        protected string _parentFieldName = string.Empty;
        protected Dictionary<int, string> _prompts = new Dictionary<int, string>();
        protected Dictionary<int, string> _values = new Dictionary<int, string>();
        protected List<ToolkitFieldListItem> _listItems = new List<ToolkitFieldListItem>();
        protected List<ToolkitFieldRule> _rules = new List<ToolkitFieldRule>();
        protected Dictionary<int, string> _valueTokens = new Dictionary<int, string>();

        [XmlSerialization(NodeType.Attribute, ".", "id")]
        [JSONSerialization("id")]
        public string Id {
            get => _id;
            set => _id = value;
        }

        [JSONSerialization("OriginalId", "", false, true)]
        [XmlSerialization(NodeType.Attribute, ".", "OriginalId")]
        public int OriginalId {
            get => _originalId;
            set => _originalId = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "type")]
        [JSONSerialization("type")]
        public int Type {
            get => _type;
            set => _type = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "enabled", true)]
        [JSONSerialization("enabled", "", true)]
        public bool Enabled {
            get => _enabled;
            set => _enabled = value;
        }

        [JSONSerialization("required", "", true)]
        [XmlSerialization(NodeType.Attribute, ".", "required", true)]
        public bool Required {
            get => _required;
            set => _required = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "locked", true)]
        [JSONSerialization("locked", "", true)]
        public bool Locked {
            get => _locked;
            set => _locked = value;
        }

        [JSONSerialization("displayInAlphabeticalOrder", "", true)]
        [XmlSerialization(NodeType.Attribute, ".", "displayInAlphabeticalOrder")]
        public bool DisplayInAlphabeticalOrder {
            get => _displayInAlphabeticalOrder;
            set => _displayInAlphabeticalOrder = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "multiSelectDelimiter")]
        [JSONSerialization("multiSelectDelimiter")]
        public string MultiSelectDelimiter {
            get => _multiSelectDelimiter;
            set => _multiSelectDelimiter = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "targetID")]
        [JSONSerialization("targetID", "", false, true)]
        public int TargetId {
            get => _targetId;
            set => _targetId = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "targetName")]
        [JSONSerialization("targetName")]
        public string TargetName {
            get => _targetName;
            set => _targetName = value;
        }

        [JSONSerialization("functionalTypeID")]
        [XmlSerialization(NodeType.Attribute, ".", "functionalTypeID")]
        public int FunctionalTypeId {
            get => _functionalTypeId;
            set => _functionalTypeId = value;
        }

        [JSONSerialization("displaySelectedOnly", "", true)]
        [XmlSerialization(NodeType.Attribute, ".", "displaySelectedOnly")]
        public bool DisplaySelectedOnly {
            get => _displaySelectedOnly;
            set => _displaySelectedOnly = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "isCustomizable")]
        [JSONSerialization("isCustomizable", "", true)]
        public bool IsCustomizable {
            get => _isCustomizable;
            set => _isCustomizable = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "isCustomized", true)]
        [JSONSerialization("isCustomized", "", true)]
        public bool IsCustomized {
            get => _isCustomized;
            set => _isCustomized = value;
        }

        [XmlSerialization(NodeType.Rule, "name", ".", false, false, true)]
        [JSONSerialization("name")]
        public string Name {
            get => _name;
            set => _name = value;
        }

        [JSONSerialization("parentName")]
        [XmlSerialization(NodeType.Rule, "parentName", ".", false, false, true)]
        public string ParentFieldName {
            get => _parentFieldName;
            set => _parentFieldName = value;
        }

        [XmlSerialization(NodeType.Attribute, ".", "complete", true)]
        [JSONSerialization("complete", "", true)]
        public bool Complete {
            get => _complete;
            set => _complete = value;
        }

        [JSONSerialization("listOptions", "", false, false, true)]
        [XmlSerialization(NodeType.ListItems, ".", "listItems/listItem", true, false, false)]
        public List<ToolkitFieldListItem> ListItems {
            get => _listItems;
            set => _listItems = value;
        }

        [XmlSerialization(NodeType.Rule, ".", "rules/rule", false, false, false)]
        [JSONSerialization("rules", "", false, false, true)]
        public List<ToolkitFieldRule> Rules {
            get => _rules;
            set => _rules = value;
        }

        [JSONSerialization("prompts", "", false, false, true)]
        [XmlSerialization(NodeType.ValueList, ".", "prompts/prompt", false, false, true)]
        public Dictionary<int, string> Prompts => _prompts;

        [XmlSerialization(NodeType.ValueList, ".", "displayNames/displayName", false, false, true)]
        [JSONSerialization("displayNames", "", false, false, true)]
        public Dictionary<int, string> LongDisplayNames {
            get => _longDisplayNames;
            set => _longDisplayNames = value;
        }

        [JSONSerialization("displayNames", "", false, false, true)]
        [XmlSerialization(NodeType.ValueList, ".", "displayNames/displayName", false, false, true)]
        public Dictionary<int, string> ShortDisplayNames => _shortDisplayNames;

        [XmlSerialization(NodeType.ValueList, ".", "values/value", true, true, true)]
        [JSONSerialization("values", "", false, false, true)]
        public Dictionary<int, string> Values {
            get => _values;
            set => _values = value;
        }

        [JSONSerialization("valueTokens", "", false, false, true)]
        [XmlSerialization(NodeType.ValueList, ".", "valueTokens/valueToken", false, false, true)]
        public Dictionary<int, string> ValueTokens {
            get => _valueTokens;
            set => _valueTokens = value;
        }

        public bool IsSignatureField => _isSignatureField;

        public bool HasToken {
            get => _hasToken;
            set => _hasToken = value;
        }

        public bool TokenProcessed {
            get => _tokenProcessed;
            set => _tokenProcessed = value;
        }

        /// <summary>
        /// Leaves out three cases: a LABEL whose name contains "*IMAGE_EDITOR_TEMP*", a RICHTEXT
        /// named exactly "Main Header File", and every RICHTEXT_MERGE field. For example, a LABEL
        /// named "x*IMAGE_EDITOR_TEMP*" gives false, and a LABEL named "Title" gives true.
        /// </summary>
        public bool IncludeInFieldList => (Type != (int)FieldTypes.LABEL || !Name.Contains("*IMAGE_EDITOR_TEMP*")) &&
                                               ((Type != (int)FieldTypes.RICHTEXT ||
                                                 !Name.Equals("Main Header File")) && Type != (int)FieldTypes.RICHTEXT_MERGE);

        /// <summary>
        /// Does nothing until TokenProcessed is true. It then drops all tokens and clears HasToken,
        /// but leaves TokenProcessed set.
        /// </summary>
        public void RemoveFieldTokens() {
            if (!_tokenProcessed) {
                return;
            }

            _valueTokens.Clear();
            _hasToken = false;
        }

        /// <summary>
        /// Always starts from false, so a field whose data was emptied stops being complete. A
        /// RADIO with list items needs a selected item. Any other type with list items accepts
        /// either a selected item or filled values. A field without list items depends on the
        /// values alone.
        /// </summary>
        public void CheckForComplete() {
            _complete = false;
            if (ListItems.Count > 0) {
                if (_type == (int)FieldTypes.RADIO) {
                    if (HasSelectedListItem()) {
                        _complete = true;
                    }
                }
                else if (HasSelectedListItem() || HasValue()) {
                    _complete = true;
                }
            }
            else if (HasValue()) {
                _complete = true;
            }
        }

        /// <summary>
        /// True when at least one list item is selected; the loop checks every item without
        /// stopping early.
        /// </summary>
        private bool HasSelectedListItem() {
            bool result = false;
            foreach (ToolkitFieldListItem item in ListItems) {
                if (item.Selected) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Fails if any locale's value is null or empty. For example, {1:"x", 2:""} gives false. An
        /// empty dictionary gives true, so a field with no values and no list items counts as
        /// complete.
        /// </summary>
        private bool HasValue() {
            bool result = true;
            foreach (string value in _values.Values) {
                if (string.IsNullOrEmpty(value)) {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses List.Contains, so an item already in the list is not added a second time. AddRule
        /// works the same way for rules.
        /// </summary>
        public void AddFieldListItem(ToolkitFieldListItem pFieldListItem) {
            if (!_listItems.Contains(pFieldListItem)) {
                _listItems.Add(pFieldListItem);
            }
        }

        public void AddRule(ToolkitFieldRule pFieldRule) {
            if (!_rules.Contains(pFieldRule)) {
                _rules.Add(pFieldRule);
            }
        }

        /// <summary>
        /// Returns an empty string rather than throwing for a locale with no token. GetValue does
        /// the same.
        /// </summary>
        public string GetValueToken(int pLocaleId) {
            if (_valueTokens.ContainsKey(pLocaleId)) {
                return _valueTokens[pLocaleId];
            }

            return string.Empty;
        }

        public void SetValueToken(int pLocaleId, string pTokenValue) {
            if (_valueTokens.ContainsKey(pLocaleId)) {
                _valueTokens.Remove(pLocaleId);
            }

            _valueTokens.Add(pLocaleId, pTokenValue);
        }

        /// <summary>
        /// Resolves the locale through GetDictionaryValue instead of taking a locale id.
        /// </summary>
        public string GetPrompt() =>
            GetDictionaryValue(_prompts);

        public void SetPrompt(int pLocaleId, string pPrompt) {
            if (_prompts.ContainsKey(pLocaleId)) {
                _prompts.Remove(pLocaleId);
            }

            _prompts.Add(pLocaleId, pPrompt);
        }

        public string GetValue(int pLocaleId) {
            if (_values.ContainsKey(pLocaleId)) {
                return _values[pLocaleId];
            }

            return string.Empty;
        }

        public void SetValue(int pLocaleId, string pValue) {
            if (_values.ContainsKey(pLocaleId)) {
                _values.Remove(pLocaleId);
            }

            _values.Add(pLocaleId, pValue);
        }

        /// <summary>
        /// Copies the keys into an array first, because writing to a Dictionary while enumerating
        /// its Keys throws InvalidOperationException. Only locales that already exist are updated;
        /// if there are no keys, nothing is stored.
        /// </summary>
        public void SetValue(string pValue) {
            int[] valueKeys = new int[_values.Keys.Count];
            _values.Keys.CopyTo(valueKeys, 0);
            foreach (int key in valueKeys) {
                SetValue(key, pValue);
            }
        }

        /// <summary>
        /// Picks the short or long dictionary, then applies the same locale resolution as
        /// GetPrompt.
        /// </summary>
        public string GetDisplayName(DisplayNameType pType) =>
            GetDictionaryValue(pType == DisplayNameType.Short ? _shortDisplayNames : _longDisplayNames);

        /// <summary>
        /// Some examples: {2:"b"} gives "b", {1:"a", 2:"b"} gives "a", and {2:"b", 3:"c"} or
        /// {3:"c"} gives an empty string. TryGetValue is called only after its key has been
        /// confirmed, so the result is the stored string.
        /// </summary>
        private string GetDictionaryValue(Dictionary<int, string> dictionary) {
            string value = string.Empty;
            if (DictionaryIsSpanishOnly(dictionary)) {
                dictionary.TryGetValue(2, out value);
            }
            else if (DictionaryHasEnglishValue(dictionary)) {
                dictionary.TryGetValue(1, out value);
            }

            return value;
        }

        /// <summary>
        /// Key 2 is used only when it is the only entry. Any other entry makes the resolver look
        /// for key 1 instead.
        /// </summary>
        private bool DictionaryIsSpanishOnly(Dictionary<int, string> dictionary) =>
            dictionary.Count == 1 && dictionary.ContainsKey(2);

        private bool DictionaryHasEnglishValue(Dictionary<int, string> dictionary) =>
            dictionary.ContainsKey(1);

        /// <summary>
        /// Writes to the short dictionary only for DisplayNameType.Short. Every other value of
        /// pType goes to the long one.
        /// </summary>
        public void SetDisplayName(DisplayNameType pType, int pLocale, string pValue) {
            if (pType == DisplayNameType.Short) {
                if (_shortDisplayNames.ContainsKey(pLocale)) {
                    _shortDisplayNames.Remove(pLocale);
                }

                _shortDisplayNames.Add(pLocale, pValue);
            }
            else {
                if (_longDisplayNames.ContainsKey(pLocale)) {
                    _longDisplayNames.Remove(pLocale);
                }

                _longDisplayNames.Add(pLocale, pValue);
            }
        }

        /// <summary>
        /// Disposes each list item before clearing the list, then sets all collections to null.
        /// After this, calls such as GetValue, SetValue or CheckForComplete would dereference null,
        /// whereas Clear checks for null and stays callable.
        /// </summary>
        public void Dispose() {
            if (_shortDisplayNames != null) {
                _shortDisplayNames.Clear();
            }

            if (_longDisplayNames != null) {
                _longDisplayNames.Clear();
            }

            if (_prompts != null) {
                _prompts.Clear();
            }

            if (_values != null) {
                _values.Clear();
            }

            if (_listItems != null) {
                foreach (ToolkitFieldListItem item in _listItems) {
                    item.Dispose();
                }

                _listItems.Clear();
            }

            if (_rules != null) {
                _rules.Clear();
            }

            if (_valueTokens != null) {
                _valueTokens.Clear();
            }

            _shortDisplayNames = null;
            _longDisplayNames = null;
            _prompts = null;
            _values = null;
            _listItems = null;
            _rules = null;
            _valueTokens = null;
        }

        /// <summary>
        /// Builds a new dictionary that maps each existing locale to an empty string. This keeps
        /// the keys so that SetValue(string) can still reach them, while a reference taken earlier
        /// from Values keeps the old strings. Null or empty values are left as they are. List item
        /// selections, prompts and tokens are not touched.
        /// </summary>
        public virtual void Clear() {
            if (_values != null && _values.Count > 0) {
                Dictionary<int, string>.Enumerator enumerator = _values.GetEnumerator();
                Dictionary<int, string> temp = new Dictionary<int, string>();
                while (enumerator.MoveNext()) {
                    temp.Add(enumerator.Current.Key, string.Empty);
                }

                _values = temp;
            }

            _complete = false;
        }
    }
}
