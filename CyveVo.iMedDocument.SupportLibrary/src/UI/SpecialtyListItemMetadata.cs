/*
 * Metadata for one specialty list item, adding parent key, document count, document-list flag,
 * package id, consent flag, external-folder flag and display name to the BaseListItemMetadata
 * fields. Four constructors fill these from different sources: a metadata string read through the
 * base's _itemAdh, attributes of an XML node, an explicit key and parent key, or change event
 * data. Any field a constructor leaves alone keeps its default: empty strings, package id -1,
 * count 0, flags false. The derived properties classify the item by its parent key and
 * document-list flag.
 */
using System;
using System.Xml;

using CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class SpecialtyListItemMetadata : BaseListItemMetadata
    {
        private int _documentCount;
        private bool _affectsDocumentList;
        private bool _isConsentCategory;
        private bool _isExternalFolder;

        private string _parentKey = string.Empty;
        private int _packageId= -1;
        private string _name = string.Empty;

        /// <summary>
        /// Leaves every field at its default, so the item counts as a root element.
        /// </summary>
        public SpecialtyListItemMetadata()
        {}

        public SpecialtyListItemMetadata(string pMetadata) : base(pMetadata)
        {
            // Relies on _itemAdh being available after base(pMetadata). A missing key falls back
            // to the default given here, for example no docCount gives 0. _viewTypeId is
            // reassigned here, and becomes -1 when viewTypeID is absent.
            _parentKey = _itemAdh.Get("parentKey");
            _documentCount = _itemAdh.GetInt("docCount",0);
            _affectsDocumentList = _itemAdh.GetBool("affectsDocList", false);
            _viewTypeId = _itemAdh.GetInt("viewTypeID", -1);
            _packageId = _itemAdh.GetInt("packageId", -1);
            _isConsentCategory = _itemAdh.GetBool("isConsentCategory", false);

            // The display name falls back to viewName when nodeName is null or empty.
            string nodeName = _itemAdh.Get("nodeName");
            _name = string.IsNullOrEmpty(nodeName) ? _itemAdh.Get("viewName") : nodeName;
        }

        public SpecialtyListItemMetadata(XmlNode pDocumentNode, int pViewTypeId, int pCategoryId, int pSpecialtyId, bool pIsComboFavorite) 
            : base(pDocumentNode, pViewTypeId, pCategoryId, pSpecialtyId, pIsComboFavorite)
        {
            // This constructor never sets _name, so Name stays empty. _viewTypeId is reassigned
            // from the node's viewTypeID attribute (-1 if absent), whatever pViewTypeId was passed
            // to the base.
            _parentKey = XmlHelper.GetAttributeValue(pDocumentNode, "parentKey");
            _documentCount = XmlHelper.GetAttributeIntValue(pDocumentNode, "docCount", 0);
            _affectsDocumentList = XmlHelper.GetAttributeBoolValue(pDocumentNode, "affectsDocList", false);
            _viewTypeId = XmlHelper.GetAttributeIntValue(pDocumentNode, "viewTypeID", -1);
            _packageId = XmlHelper.GetAttributeIntValue(pDocumentNode, "packageId", -1);
            _isConsentCategory = XmlHelper.GetAttributeBoolValue(pDocumentNode, "isConsentCategory", false);
        }

        /// <summary>
        /// The base receives true when the parent key is empty. A null pParentKey throws before any
        /// field is set, so callers must pass string.Empty for a root.
        /// </summary>
        public SpecialtyListItemMetadata(string pKey, string pParentKey, int pViewTypeId, bool pIsExternalFolder) : base(pKey, pViewTypeId,pParentKey.Equals(string.Empty))
        {
            _isExternalFolder = pIsExternalFolder;
            _domKey = pKey;
            _parentKey = pParentKey;
        }

        /// <summary>
        /// ViewId must be an Int32-parsable string and ParentKey must be non-null. Only this
        /// constructor sets _packageMapId. Name comes from nodeName without the viewName fallback
        /// used by the string constructor.
        /// </summary>
        public SpecialtyListItemMetadata(SpecialtyListChangedEventArgs pArgs) : base(pArgs.Key, Convert.ToInt32(pArgs.ViewId), pArgs.ParentKey.Equals(string.Empty))
        {
            _parentKey = pArgs.ParentKey;
            _affectsDocumentList = _itemAdh.GetBool("affectsDocList", false);
            _packageId = _itemAdh.GetInt("packageId", -1);
            _packageMapId = _itemAdh.GetInt("packageMapId", -1);
            _documentCount = _itemAdh.GetInt("docCount", 0);
            _isConsentCategory = _itemAdh.GetBool("isConsentCategory", false);
            _name = _itemAdh.Get("nodeName");
        }

        public int PackageId
        {
            get { return _packageId; }
        }

        public string ParentKey
        {
            get {return _parentKey;}
        }

        public int DocumentCount
        {
            get { return _documentCount; }
        }

        public bool AffectsDocumentList
        {
            get {return _affectsDocumentList;}
        }

        /// <summary>
        /// A parent key that is null or empty means the item is a root.
        /// </summary>
        public bool IsRootElement
        {
            get
            {
                if(!string.IsNullOrEmpty(_parentKey))
                {return false;}
                else
                {return true;}
            }
        }

        /// <summary>
        /// An item with parent key "12" and affectsDocList false is a specialty. A root is never a
        /// specialty, and neither is an item that affects the document list.
        /// </summary>
        public bool IsSpecialty
        {
            get
            {
                if(!IsRootElement && !_affectsDocumentList)
                {return true;}
                else
                {
                    return false;
                }
            }
        }

        public bool IsConsentCategory
        {
            get { return _isConsentCategory;}
        }

        /// <summary>
        /// The only settable property. It is set by the key constructor and otherwise defaults to
        /// false.
        /// </summary>
        public bool IsExternalFolder
        {
            get { return _isExternalFolder;}
            set { _isExternalFolder = value;}
        }

        public string Name
        {
            get { return _name;}
        }
    }
}
