/*
 * Request action for updating one stored document's status, sending the document id and whether it
 * is active.
 */
using System;
using System.Collections.Specialized;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class DocumentStatusRequest : BaseToolkitRequestAction
    {
        #region Member Variables

        private int _storedDocumentId;
        /// <summary>
        /// False until Reset runs; Reset sets it to true.
        /// </summary>
        private bool _documentIsActive;

        #endregion

        #region Methods

        public DocumentStatusRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.DocumentStatus;
            this._requestName = "UpdateDocumentStatus";
        }

        #region Override Methods

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            NameValueCollection paramList = pToolkitRequest.Detail.Parameters;

            paramList.Add("storedDocumentId", Convert.ToString(_storedDocumentId));
            // Convert.ToString on a bool gives "True" or "False", so documentState is sent as one
            // of those words.
            paramList.Add("documentState", Convert.ToString(DocumentIsActive));
        }

		public override void Reset()
		{
			base.Reset();
			// -1 stands in for "no document chosen"; an instance that is not Reset still sends 0.
			_storedDocumentId = -1;
			_documentIsActive = true;
        }

        #endregion

        #endregion

        #region Properties

        public int StoredDocumentId
        {
            get { return _storedDocumentId; }
            set { _storedDocumentId = value; }
        }

        public bool DocumentIsActive
        {
            get { return _documentIsActive; }
            set { _documentIsActive = value; }
        }

        #endregion
    }
}
