/*
 * Builds list item metadata for one document in three ways: by copying another instance, by
 * parsing a serialized dom key string, or by reading an XML document node. Ids, type, possible
 * flag, last-modified date and name sit both in fields and in the dom key text. The XML
 * constructor appends these values to the key that the base constructor began, and the string
 * constructor reads them back out by the same names. Every constructor ends by rebuilding a
 * comparison key from the document, specialty and category ids. The key uses only those three ids,
 * so items that differ in name, date or stored id still get the same key. PossibleStatus keeps the
 * flag and the dom key text in step.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using static CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequest;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// Holds item metadata for right-list items
    /// </summary>
    public class DocumentListItemMetadata : BaseListItemMetadata, IDocumentInfo
    {
        private bool _isPossible;
        private DateTime _lastModified;

        // using the -1 as a default document id indicates the document id is unassigned
        private int _documentId = -1;
        private int _storedDocumentId = -1;
        private int _documentType = -1;
        private string _name = String.Empty;
        /// <summary>
        /// Used by FormattedLastModifiedDateString. The copy constructor does not copy this value,
        /// so a clone starts again with this default.
        /// </summary>
        private string _lastModifiedDateFormatterString = "yyyy/MM/dd HH:mm:ss";
        private string _categoryName = String.Empty;
        /// <summary>
        /// Set only by the copy constructor and the LocaleId setter. The other two constructors
        /// leave it at 1.
        /// </summary>
        private int _localeId = 1;

        /// <summary>
        /// Rebuilt by CreateItemComparisonKey at the end of each constructor. Changing DocumentId
        /// later leaves this key holding the old id.
        /// </summary>
        private string _itemComparisonKey = String.Empty;

        /// <summary>
        /// Copies the ids, names, date, view type, flags and locale of another instance, then
        /// rebuilds the comparison key from the copied ids. The Adh is built from the source's dom
        /// key, so it reflects that string.
        /// </summary>
        public DocumentListItemMetadata(DocumentListItemMetadata pMetadata)
        {
            _itemAdh = new Adh(pMetadata.DomKey);

            _categoryId = pMetadata.CategoryId;
            _categoryName = pMetadata.CategoryName;
            _documentId = pMetadata.DocumentId;
            _documentType = pMetadata.DocumentTypeId;
            _isPossible = pMetadata.IsPossible;
            _isComboFavorite = pMetadata.IsCombinationFavorite;
            _localeId = pMetadata.LocaleId;
            _lastModified = pMetadata.LastModified;
            _domKey = pMetadata.DomKey;
            _name = pMetadata.Name;
            _packageMapId = pMetadata.PackageMapId;
            _specialtyId = pMetadata.SpecialtyId;
            _storedDocumentId = pMetadata.StoredDocumentId;
            // Only these listed members are copied, so the Adh and comparison key are rebuilt
            // rather than shared with the source.
            _viewTypeId = pMetadata.ViewTypeId;

            CreateItemComparisonKey();
        }

        public DocumentListItemMetadata(string pItemMetadata, string pName)
            : base(pItemMetadata)
        {
            // _domKey at this point holds whatever the base constructor set from pItemMetadata.
            // Ids missing from it fall back to -1, and possible falls back to false.
            Adh itemAdh = new Adh(_domKey);

            _documentId = itemAdh.GetInt("documentId", -1);
            _storedDocumentId = itemAdh.GetInt("storedDocumentId", -1);
            _documentType = itemAdh.GetInt("documentType", -1);
            _isPossible = itemAdh.GetBool("possible", false);
            // DateTime.Parse uses the current culture and throws if the stored lastModified text
            // is absent or not a date.
            _lastModified = DateTime.Parse(itemAdh.Get("lastModified"));

            _viewTypeId = itemAdh.GetInt("viewType", -1);
            _name = pName;

            CreateItemComparisonKey();
            // The comparison key reads only the three ids and not _domKey, so assigning the raw
            // argument after building it does not change the key.
            _domKey = pItemMetadata;
        }

        public DocumentListItemMetadata(
            XmlNode pDocumentNode,
            int pViewTypeId,
            int pCategoryId,
            int pSpecialtyId,
            bool pIsComboFavorite,
            string pLastModified)
            : base(pDocumentNode, pViewTypeId, pCategoryId, pSpecialtyId, pIsComboFavorite)
        {
            // The stored id is read from the node's storedXmlDocumentId attribute but is written
            // to the dom key as storedDocumentId, the name the string constructor reads back.
            _documentId = XmlHelper.GetAttributeIntValue(pDocumentNode, "documentId", -1);
            _storedDocumentId = XmlHelper.GetAttributeIntValue(pDocumentNode, "storedXmlDocumentId", -1);
            _documentType = XmlHelper.GetAttributeIntValue(pDocumentNode, "documentType", -1);
            _isPossible = GetPossibleStatus(pDocumentNode);
            _lastModified = DateTime.Parse(pLastModified);
            // The name attribute must exist, or the .Value access throws.
            _name = pDocumentNode.Attributes["name"].Value;

            // Each Put below appends to the key that the base constructor began. Key order follows
            // the order of these calls.
            _itemAdh.Put(ref _domKey, "documentId", _documentId);
            _itemAdh.Put(ref _domKey, "storedDocumentId", _storedDocumentId);
            _itemAdh.Put(ref _domKey, "documentType", _documentType);
            _itemAdh.Put(ref _domKey, "possible", _isPossible);
            // The raw pLastModified text is stored rather than the parsed DateTime, so the string
            // constructor parses that same text again.
            _itemAdh.Put(ref _domKey, "lastModified", pLastModified);
            _itemAdh.Put(ref _domKey, "viewType", _viewTypeId);
            _itemAdh.Put(ref _domKey, "name", _name);

            CreateItemComparisonKey();
        }

        /// <summary>
        /// Accepts both numeric and word forms of the flag: "0" gives false and "1" gives true.
        /// </summary>
        private bool GetPossibleStatus(XmlNode pDocumentNode)
        {
            string strPossible = XmlHelper.GetAttributeValue(pDocumentNode, "possible");

            if (strPossible.Equals("0") || strPossible.Equals("1"))
            {
                if (strPossible.Equals("0"))
                    return false;

                return true;
            }
            else
            {
                // Other text goes to Convert.ToBoolean, which accepts "True" or "false" in any
                // case and throws FormatException for anything else, such as "2" or "yes".
                return Convert.ToBoolean(strPossible);
            }
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone gets a fresh Adh and comparison key and
        /// the default date format string.
        /// </summary>
        public DocumentListItemMetadata Clone()
        {
            return new DocumentListItemMetadata(this);
        }

        public int DocumentId
        {
            get
            {
                return _documentId;
            }
            set
            {
                _documentId = value;
            }
        }

        public int StoredDocumentId
        {
            get
            {
                return _storedDocumentId;
            }
            set
            {
                _storedDocumentId = value;
            }
        }

        public int DocumentTypeId
        {
            get
            {
                return _documentType;
            }
            set
            {
                _documentType = value;
            }
        }

        public bool IsPossible
        {
            get
            {
                return _isPossible;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return _lastModified;
            }
            set
            {
                _lastModified = value;
            }
        }

        /// <summary>
        /// The key holds documentId, specialtyId and categoryId, in that order, written through
        /// Adh.Put.
        /// </summary>
        public string ItemComparisonKey
        {
            get
            {
                return _itemComparisonKey;
            }
        }

        public string FormattedLastModifiedDateString
        {
            get
            {
                return _lastModified.ToString(_lastModifiedDateFormatterString);
            }
        }

        public string LastModifiedDateFormatterString
        {
            get
            {
                return _lastModifiedDateFormatterString;
            }
            set
            {
                _lastModifiedDateFormatterString = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        #region IDocumentInfo Members

        /// <summary>
        /// Always 1 for these items, whatever the document data holds.
        /// </summary>
        public short ApprovalStatus
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Isn't used in right list documents.  Serves no purpose for right list documents.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Shares _documentType with DocumentTypeId, so setting either one changes both.
        /// </summary>
        public int Type
        {
            get
            {
                return _documentType;
            }
            set
            {
                _documentType = value;
            }
        }

        /// <summary>
        /// Sets or Gets the possible status of a document.  If the
        /// status changes - the metdata's domkey entry is updated.
        /// </summary>
        public bool PossibleStatus
        {

            get
            {
                return _isPossible;
            }
            set
            {
                // The key is rewritten only on a real change. It is done by literal text
                // replacement, so only an exact "possible=0" or "possible=1" run inside the key is
                // altered.
                if (_isPossible != value)
                {
                    if (value)
                    {
                        _domKey = _domKey.Replace("possible=0", "possible=1");
                    }
                    else
                    {
                        _domKey = _domKey.Replace("possible=1", "possible=0");
                    }

                    // Rebuilt so that _itemAdh reads the same text as the updated _domKey.
                    _itemAdh = new Adh(_domKey);
                }

                _isPossible = value;
            }
        }
        #endregion



        #region Private Methods
        private void CreateItemComparisonKey()
        {
            // Starts from an empty Adh because each Put below appends to _itemComparisonKey by
            // reference.
            Adh tempAdh = new Adh(String.Empty);

            tempAdh.Put(ref _itemComparisonKey, "documentId", _documentId);
            tempAdh.Put(ref _itemComparisonKey, "specialtyId", _specialtyId);
            tempAdh.Put(ref _itemComparisonKey, "categoryId", _categoryId);
        }
        #endregion

        public string PossibleStatusString
        {
            get
            {
                // false maps to "Definite" and true maps to "Possible".
                if (!_isPossible)
                {
                    return "Definite";
                }
                else
                {
                    return "Possible";
                }
            }
        }

        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
            set
            {
                _categoryName = value;
            }
        }

        public DocumentRequestEventArgs DocumentRequestEventArgs
        {
            get
            {
                // A new args object is built on each read. It carries this instance itself rather
                // than a clone, so later edits to this item are seen through it.
                return new DocumentRequestEventArgs(this.CategoryId, this.SpecialtyId, this);
            }
        }
        #region IDocumentInfo Members


        public int LocaleId
        {
            get
            {
                return _localeId;
            }
            set
            {
                _localeId = value;
            }
        }

        #endregion
    }
}
