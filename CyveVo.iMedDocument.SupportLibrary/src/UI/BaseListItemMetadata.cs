/*
 * Describes a list item through a metadata key string, DomKey, and the category, specialty,
 * package map, favourite and view-type values it carries. Some constructors parse those values out
 * of an existing key with an Adh. Others take them as arguments, and InitializeDefaultValues
 * writes any that are missing into the key. TreeKey, where computed, is the key without
 * packageMapId and packageId. Equals compares items only by DomKey. The Boolean properties
 * classify the item by comparing category or view type with enum values. Setting
 * IsCombinationFavorite also rewrites the flag inside DomKey so the key stays in step with the
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class BaseListItemMetadata
    {
        /// <summary>
        /// -99 is the unset value for category and specialty, and the parsing constructors pass the
        /// same -99 as their fallback. Package map and view type use -1.
        /// </summary>
        protected int _categoryId = -99;
        protected int _specialtyId = -99;
        protected int _packageMapId = -1;
        protected bool _isComboFavorite;
        protected string _domKey = string.Empty;
        protected string _treeKey = string.Empty;
        protected int _viewTypeId = -1;
        protected Adh _itemAdh;
        protected bool _isRootElement = false;
        private string _specialtyName = string.Empty;

        public BaseListItemMetadata()
        {
            InitializeDefaultValues();
        }

        public BaseListItemMetadata(string pItemMetadata)
        {
            _itemAdh = new Adh(pItemMetadata);
            _categoryId = _itemAdh.GetInt("categoryId", -99);
            _specialtyId = _itemAdh.GetInt("specialtyId", -99);
            _packageMapId = _itemAdh.GetInt("packageMapId", -1);
            _isComboFavorite = _itemAdh.GetBool("isComboFavorite", false);
            _domKey = pItemMetadata;
            // The tree key is derived from the incoming metadata, so it lacks the package entries
            // that DomKey still holds.
            _treeKey = GetTreeKey(pItemMetadata);
        }

        public BaseListItemMetadata(XmlNode pDocumentNode, Int32 pViewTypeId, Int32 pCategoryId, Int32 pSpecialtyId, Boolean pIsComboFavorite)
        {
            _categoryId = pCategoryId;
            _specialtyId = pSpecialtyId;
            _packageMapId = XmlHelper.GetAttributeIntValue(pDocumentNode, "packageMapId", -1);
            _isComboFavorite = pIsComboFavorite;
            _viewTypeId = pViewTypeId;
            // _domKey is still empty at this point, so all four values are written into it.
            // _treeKey is not computed and stays empty.
            InitializeDefaultValues();
        }

        public BaseListItemMetadata(String pKey, Int32 pViewTypeId, Boolean pIsRootElement)
        {
            _domKey = pKey;
            _viewTypeId = pViewTypeId;
            _isRootElement = pIsRootElement;
            // This call must come first, because it creates _itemAdh, which the following reads
            // depend on. For a root element it only computes the tree key and writes nothing into
            // DomKey.
            InitializeDefaultValues();
            _categoryId = _itemAdh.GetInt("categoryId", -99);
            _specialtyId = _itemAdh.GetInt("specialtyId", -99);
            _packageMapId = _itemAdh.GetInt("packageMapId", -1);
            _isComboFavorite = _itemAdh.GetBool("isComboFavorite", false);
            String parentNode = _itemAdh.Get("parentNode");

            // A parent node such as "Root/Cardiology/Notes" sets SpecialtyName to "Cardiology".
            ParseParentNodeIntoSpecialty(parentNode);
        }

        public Int32 CategoryId
        {
            get { return _categoryId; }
            set { _categoryId = value; }
        }

        public Int32 SpecialtyId
        {
            get { return _specialtyId; }
            set { _specialtyId = value; }
        }

        public Int32 PackageMapId
        {
            get { return _packageMapId; }
            set { _packageMapId = value; }
        }



        public Boolean IsCombinationFavorite
        {
            get { return _isComboFavorite; }
            set
            {
                // The text swap only happens when the value actually changes and DomKey contains
                // the exact "isComboFavorite=0/1" form. Otherwise only the field is updated.
                if (value != _isComboFavorite)
                {
                    if (_isComboFavorite)
                    {
                        _domKey = _domKey.Replace("isComboFavorite=1", "isComboFavorite=0");
                    }
                    else
                    {
                        _domKey = _domKey.Replace("isComboFavorite=0", "isComboFavorite=1");
                    }
                }
                _isComboFavorite = value;
            }
        }

        public Boolean IsSingleFavorite
        {
            get
            {
                // A single favourite is an item in the Favorites view that is not a combination
                // favourite.
                if (_viewTypeId == (Int32)Common.Settings.AdapterViewItem.AdapterViewItemType.Favorites && _isComboFavorite == false)
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean IsCompleteDocument
        {
            get
            {
                if (_categoryId == Convert.ToInt32(Common.Enumerations.PatientDocumentCategory.Complete))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Unlike IsCompleteDocument's negation, this matches only the Incomplete category, so an
        /// item can be neither (for example with the -99 default).
        /// </summary>
        public Boolean IsIncompleteDocument
        {
            get
            {
                if (_categoryId == Convert.ToInt32(Common.Enumerations.PatientDocumentCategory.Incomplete))
                {
                    return true;
                }
                return false;
            }
        }

        
        public Boolean IsStoredOrSavedDocument
        {
            get
            {
                if (_viewTypeId == (int)Common.Settings.AdapterViewItem.AdapterViewItemType.Saved)
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean IsBrowseDocument
        {
            get
            {
                if (_viewTypeId == (Int32)Common.Settings.AdapterViewItem.AdapterViewItemType.BrowseView)
                {
                    return true;
                }
                return false;
            }
        }

        public String DomKey
        {
            get { return _domKey; }
            set { _domKey = value; }
        }

        public String TreeKey
        {
            get { return _treeKey; }
            set { _treeKey = value; }
        }

        public Int32 ViewTypeId
        {
            get { return _viewTypeId; }
            set { _viewTypeId = value; }
        }

        public String SpecialtyName
        {
            get { return _specialtyName; }
            set { _specialtyName = value; }
        }

        private void InitializeDefaultValues()
        {
            _itemAdh = new Adh(_domKey);

            // Root elements keep their key exactly as given, and only the tree key is derived from
            // it.
            if (_isRootElement)
            {
                _treeKey = GetTreeKey(_domKey);
                return;
            }

            // The checks are case-sensitive substring tests on the key text, so a name is only
            // added when it appears nowhere in the key.
            if (!_domKey.Contains("categoryId"))
            {
                _itemAdh.Put(ref _domKey, "categoryId", _categoryId);
            }
            if (!_domKey.Contains("specialtyId"))
            {
                _itemAdh.Put(ref _domKey, "specialtyId", _specialtyId);
            }
            if (!_domKey.Contains("packageMapId"))
            {
                _itemAdh.Put(ref _domKey, "packageMapId", _packageMapId);
            }
            if (!_domKey.Contains("isComboFavorite"))
            {
                _itemAdh.Put(ref _domKey, "isComboFavorite", _isComboFavorite);
            }
        }

        public String GetTreeKey(String domKey)
        {
            Adh itemAdh = new Adh(domKey);

            // "packageId" is not a substring of "packageMapId", so each check matches only its own
            // name.
            if (domKey.Contains("packageMapId"))
            {
                itemAdh.Collection.Remove("packageMapId");
            }
            if (domKey.Contains("packageId"))
            {
                itemAdh.Collection.Remove("packageId");
            }

            return itemAdh.ToString();
        }

        public bool Equals(BaseListItemMetadata pItemMetadata)
        {
            if (pItemMetadata == null)
            {
                return false;
            }

            // Keys are compared with ordinal, case-sensitive string equality. Two items with the
            // same values in a different order inside the key are not equal.
            if (this._domKey.Equals(pItemMetadata.DomKey))
            {
                return true;
            }

            return false;
        }

        private void ParseParentNodeIntoSpecialty(String pParentNode)
        {
            if (!String.IsNullOrEmpty(pParentNode) && pParentNode.Contains("/"))
            {
                String[] nodes = pParentNode.Split('/');
                // Takes the second segment. For "/Cardiology" the split gives "" and "Cardiology",
                // so the name is still "Cardiology".
                _specialtyName = nodes[1];
            }
        }
    }
}
