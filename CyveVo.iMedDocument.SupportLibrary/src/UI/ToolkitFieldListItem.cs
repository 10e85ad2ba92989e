/*
 * Represents one choice in a toolkit field's list: its id, numeric value, order, selected flag,
 * prompt and display text per locale. The attribute pair on each property tells the XML and JSON
 * serializers which attribute or key fills it. The text is kept in a dictionary keyed by locale
 * id. The multi-select builder in ToolkitFieldHelper reads that text through GetValue for each
 * selected item.
 */
using System;
using System.Collections.Generic;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// Objects that keep track of possible list items to display in toolkit fields.
    /// </summary>
    public class ToolkitFieldListItem : IDisposable
    {
        #region Objects/decls for serialization

        [XmlSerialization(NodeType.Attribute, ".", "id", false)]
        [JSONSerialization("id", "", false, true, false)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private int _id;

        [XmlSerialization(NodeType.Attribute, ".", "numericValue", false)]
        [JSONSerialization("numericValue", "", false, true, false)]
        public int NumericValue
        {
            get { return _numericValue; }
            set { _numericValue = value; }
        }
        private int _numericValue;

        [XmlSerialization(NodeType.Attribute, ".", "order", false)]
        [JSONSerialization("order", "", false, true, false)]
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
        private int _order;

        [XmlSerialization(NodeType.Attribute, ".", "selected", true)]
        [JSONSerialization("selected", "", true, false, false)]
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }
        private bool _selected;

        [XmlSerialization(NodeType.Attribute, ".", "namePrompt", false, true)]
        [JSONSerialization("prompt", "", false, false, false)]
        public string NamePrompt
        {
            get { return _namePrompt; }
            set { _namePrompt = value; }
        }
        private string _namePrompt = string.Empty;

        /// <summary>
        /// Keyed by locale id. AddValue throws ArgumentException when the locale is already
        /// present, and GetValue throws KeyNotFoundException when the locale is missing, which also
        /// applies when the multi-select builder reads a selected item.
        /// </summary>
        [XmlSerialization(NodeType.ValueList, "value", "values", true, true, true)]
        [JSONSerialization("text", "", false, false, true)]
        public Dictionary<int, string> Values
        {
            get { return _values; }
            set { _values = value; }
        }
        private Dictionary<int, string> _values = new Dictionary<int, string>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the prompt, which starts as string.Empty, so anything that shows items through
        /// ToString displays NamePrompt rather than a localized value.
        /// </summary>
        public override string ToString()
        {
            return this._namePrompt;
        }

        public void AddValue(int pLocaleId, string pValue)
        {
            _values.Add(pLocaleId, pValue);
        }

        public string GetValue(int pLocaleId)
        {
            return _values[pLocaleId];
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clears the dictionary and then drops it, so afterwards Values is null and any AddValue
        /// or GetValue call throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            _values.Clear();
            _values = null;
        }
        #endregion
    }
}
