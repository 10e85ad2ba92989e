/*
 * Request action for storing a document, built like SaveRequest. The XML is Base64-encoded as
 * UTF-8 into the CDATA content parameters, and the stored id and update flag are sent as
 * parameters. The constructor and IsUpdateDocumentRequest set Base64Encoded on the shared
 * HttpParamsContainer.
 */
using System;
using System.Text;
using CyveVo.iMedDocument.SupportLibrary.UI;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class StoreRequest : BaseToolkitRequestAction
    {
        private bool _isUpdateDocumentRequest;
        private XmlDocument _documentToStore;
        private int _storedDocumentId = -1;

        public StoreRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.StoreDocument;
            this._requestName = "StoreDocumentCommand";
            // Runs on every new instance, so the shared container expects a Base64 response unless
            // IsUpdateDocumentRequest is later set to true.
            this._httpParams.Base64Encoded = true;
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // Reset sets _documentToStore to null, so DocumentToStore should be assigned again
            // before the next AddRequestDetails.
            string documentXml = XmlHelper.Base64EncodeDocumentXml(_documentToStore, System.Text.Encoding.UTF8);

            pToolkitRequest.Detail.Parameters.Add("storedXmlDocumentId", Convert.ToString(_storedDocumentId));
            pToolkitRequest.Detail.Parameters.Add("isUpdateDocument", Convert.ToString(_isUpdateDocumentRequest));
            pToolkitRequest.Detail.ContentParametersCData.Add(@"iMedStoredDocument", documentXml);            
        }

		public override void Reset()
		{
			// The update flag is cleared on the field only; Base64Encoded keeps whatever the last
			// setter call gave it.
			base.Reset();
			_storedDocumentId = -1;
			_documentToStore = null;
			_isUpdateDocumentRequest = false;
		}

		#region Properties

		public bool IsUpdateDocumentRequest
        {
            get { return _isUpdateDocumentRequest; }
            // For example, a new instance has Base64Encoded true; setting this to true makes it
            // false, and setting it back to false makes it true again.
            set 
            {
                _isUpdateDocumentRequest = value; 
                if (_isUpdateDocumentRequest)
                {
                    _httpParams.Base64Encoded = false;
                }
                else
                {
                    _httpParams.Base64Encoded = true;
                }         
            }
        }

        public int StoredDocumentId
        {
            get { return _storedDocumentId; }
            set { _storedDocumentId = value; }
        }

        public XmlDocument DocumentToStore
        {
        	get { return _documentToStore; }
        	set { _documentToStore = value; }
        }

        #endregion
    }
}
