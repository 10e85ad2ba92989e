/*
 * Request action for saving a document. AddRequestDetails Base64-encodes the XML as UTF-8 through
 * XmlHelper, puts it in the CDATA content parameters, and adds the stored id and update flag as
 * parameters. Setting IsUpdateDocumentRequest also flips Base64Encoded on the shared
 * HttpParamsContainer.
 */
using System;
using System.Text;
using CyveVo.iMedDocument.SupportLibrary.UI;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class SaveRequest : BaseToolkitRequestAction
    {
        private XmlDocument _documentToSave;
        private bool _isUpdateDocumentRequest;
        /// <summary>
        /// -1 until a stored document id is assigned, and Reset returns it to -1.
        /// </summary>
        private int _storedDocumentId = -1;

        public SaveRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.SaveDocument;
            this._requestName = "SaveDocumentCommand";
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // The document is encoded before any parameter is added, so a failure here leaves the
            // detail unchanged.
            string documentXml = XmlHelper.Base64EncodeDocumentXml(_documentToSave, System.Text.Encoding.UTF8);

            pToolkitRequest.Detail.Parameters.Add("storedXmlDocumentId", Convert.ToString(_storedDocumentId));
            pToolkitRequest.Detail.Parameters.Add("isUpdateDocument", Convert.ToString(_isUpdateDocumentRequest));
            pToolkitRequest.Detail.ContentParametersCData.Add(@"iMedStoredDocument", documentXml);
        }

		public override void Reset()
		{
			base.Reset();
			_documentToSave = null;
			_storedDocumentId = -1;
			// Set on the field directly, so Reset does not change Base64Encoded on the HTTP
			// parameters.
			_isUpdateDocumentRequest = false;
		}

		#region Properties

		public XmlDocument DocumentToSave
        {
        	get { return _documentToSave; }
        	set { _documentToSave = value; }
        }

        public int StoredDocumentId
        {
            get { return _storedDocumentId; }
            set { _storedDocumentId = value; }
        }

        public bool IsUpdateDocumentRequest
        {
            get { return _isUpdateDocumentRequest; }
            // An update sets Base64Encoded to false and a new save sets it to true. This writes to
            // the shared container, so if its NotifyOnChange is on, the change also reaches its
            // constituent containers.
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

        #endregion
    }
}
