/*
 * Carries the details of a document request in an event: the documents asked for, their category
 * and specialty, and flags for stored and update requests. Three constructors fill different
 * subsets of the fields. Anything a constructor doesn't set keeps its field default: -1 for IDs,
 * false for flags, and null for the document list. CategoryId, DapId and SpecialtyId can be
 * changed after construction; the other values are fixed. Complete and incomplete are decided by
 * comparing the category with PatientDocumentCategory.Complete.
 */
using System;
using System.Collections.Generic;

using CyveVo.iMedDocument.SupportLibrary.Communication;

using CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class DocumentRequestEventArgs : EventArgs
    {
        /// <summary>
        /// -1 is the value for an ID that no constructor has set, so DapId is still -1 after either
        /// constructor that has no DAP argument.
        /// </summary>
        private int _categoryId = -1;
        private int _storedDocumentId = -1;
        private bool _isUpdateDocumentRequest;
        private int _dapId = -1;
        private int _specialtyId = -1;
        private bool _isStoredDocument = false;
        private List<ToolkitRequest.IDocumentInfo> _documentList;

        public DocumentRequestEventArgs(List<ToolkitRequest.IDocumentInfo> pDocumentList, Int32 pCategoryId, Int32 pStoredDocumentId, Boolean pIsUpdateDocumentRequest, Int32 pDapId, Int32 pSpecialtyId, Boolean pIsStoredDocument)
        {
            _documentList = pDocumentList;
            // If the category is passed as -1, the first document's category is used instead. In
            // that case an empty list throws ArgumentOutOfRangeException and a null list throws
            // NullReferenceException.
            _categoryId = pCategoryId == -1 ? pDocumentList[0].CategoryId : pCategoryId;
            _storedDocumentId = pStoredDocumentId;
            _isUpdateDocumentRequest = pIsUpdateDocumentRequest;
            _dapId = pDapId;
            _specialtyId = pSpecialtyId;
            _isStoredDocument = pIsStoredDocument;
        }



        /// <summary>
        /// This overload never assigns the list, so DocumentList returns null, and DapId keeps its
        /// -1 default.
        /// </summary>
        public DocumentRequestEventArgs(Int32 pCategoryId, Int32 pStoredDocumentId, Int32 pSpecialtyId, Boolean pIsUpdateRequest, Boolean pIsStoredDocument)
        {
            _categoryId = pCategoryId;
            _storedDocumentId = pStoredDocumentId;
            _specialtyId = pSpecialtyId;
            _isUpdateDocumentRequest = pIsUpdateRequest;
            _isStoredDocument = pIsStoredDocument;
        }

        /// <summary>
        /// Constructor for a single document request
        /// </summary>
        /// <param name="pSpecialtyId">Natural specialty ID</param>
        /// <param name="pDocInfo">ToolkitRequest.IDocumentInfo for the document to request</param>
        public DocumentRequestEventArgs(Int32 pCategoryId, Int32 pSpecialtyId, ToolkitRequest.IDocumentInfo pDocInfo)
        {
            // The stored-document ID and both flags are reset to their "new single document"
            // values, and the list is created holding only pDocInfo.
            _categoryId = pCategoryId;
            _storedDocumentId = -1;
            _specialtyId = pSpecialtyId;
            _isUpdateDocumentRequest = false;
            _isStoredDocument = false;
            this._documentList = new List<ToolkitRequest.IDocumentInfo>();
            this._documentList.Add(pDocInfo);
        }

        /// <summary>
        /// DocumentList returns a List of ToolkitRequest.IDocumentInfo which can be used 
        /// to request specific documents.
        /// </summary>
        public List<ToolkitRequest.IDocumentInfo> DocumentList
        {
            get { return _documentList; }
        }

        public Int32 CategoryId
        {
            get { return _categoryId; }
            set { _categoryId = value; }
        }

        public Int32 StoredDocumentId
        {
            get { return _storedDocumentId; }
        }

        public Boolean IsUpdateDocumentRequest
        {
            get { return _isUpdateDocumentRequest; }
        }

        public Int32 DapId
        {
            get { return _dapId; }
            set { _dapId = value; }
        }

        public Int32 SpecialtyId
        {
            get { return _specialtyId; }
            set { _specialtyId = value; }
        }

        public Boolean IsStoredDocument
        {
            get { return _isStoredDocument; }
        }


        public Boolean IsCompleteDocument
        {
            get
            {
                if (_categoryId == Convert.ToInt32(PatientDocumentCategory.Complete))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Any category other than Complete counts as incomplete here, including -1 and any other
        /// category value.
        /// </summary>
        public Boolean IsIncompleteDocument
        {
            get
            {
                return !IsCompleteDocument;
            }
        }
    }
}
