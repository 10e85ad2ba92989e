/*
 * Holds the options for fetching a document and writes them into a ToolkitRequest as parameters.
 * The StoredDocumentId and IsUpdateDocumentRequest setters also write the shared Base64Encoded
 * flag on _httpParams, so the order in which callers set them decides the final encoding.
 * AddRequestDetails copies every field into the request. Reset returns the ids to -1 for reuse and
 * leaves that flag alone.
 */
using System;
using System.Text;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class GetDocumentRequest : BaseToolkitRequestAction
    {
        private bool _isUpdateDocumentRequest;
        private bool _savePdfToSession;
        private bool _isRawDocumentRequest;
        /// <summary>
        /// -1 means no stored document. The setter treats any value of 0 or more as set.
        /// </summary>
        private int _storedDocumentId = -1;
        private int _dapId = -1;
        private int _specialtyId = -1;
        private string _jsonFieldData = string.Empty;


        public GetDocumentRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.GetDocument;
            this._requestName = "GetDocumentCommand";
        }

        /// <summary>
        /// Both this setter and IsUpdateDocumentRequest write Base64Encoded, so whichever is set
        /// last wins. For example, setting id 5 and then update true leaves Base64Encoded false.
        /// </summary>
        public int StoredDocumentId
        {
            get { return _storedDocumentId; }
            set 
            { 
                _storedDocumentId = value;

                // Boundary example: 0 sets Base64Encoded to true, and -1 sets it to false.
                if (_storedDocumentId > -1) 
                { 
                    _httpParams.Base64Encoded = true; 
                }
                else 
                {
                    _httpParams.Base64Encoded = false;
                }
            }
        }

        public bool IsUpdateDocumentRequest
        {
            get { return _isUpdateDocumentRequest; }
            set 
            { 
                _isUpdateDocumentRequest = value; 
                // The flag is the opposite of this value: true gives Base64Encoded false, and
                // false gives true. Setting false therefore turns encoding on even when no stored
                // document id was set.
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

        public int DapId
        {
            get { return _dapId; }
            set { _dapId = value; }
        }

        public int SpecialtyId
        {
            get { return _specialtyId; }
            set { _specialtyId = value; }
        }

        public bool SavePdfToSession
        {
            get { return _savePdfToSession; }
            set { _savePdfToSession = value; }
        }

        public string JsonFieldData
        {
        	get { return _jsonFieldData; }
        	set { _jsonFieldData = value; }
        }

        public string DocumentSummary
        {
            get
            {
                StringBuilder builder = new StringBuilder();

                
                // Example: document A marked possible, then B not, builds "A (Possible), B, "
                // before the trim. An empty list builds nothing and returns an empty string.
                foreach (ToolkitRequest.DocumentInfo info in _documentList)
                {
                    builder.Append(info.Name);
                    if (info.PossibleStatus)
                    {
                        builder.Append(" (Possible), ");
                    }
                    else
                    {
                        builder.Append(", ");
                    }
                }

                // The separator after the last name is dropped.
                if (builder.Length > 0)
                {
                    // Both separators end in ", ", so dropping two characters removes exactly the
                    // trailing one and keeps the " (Possible)" text.
                    builder.Length -= 2;
                }
                
                return builder.ToString();
            }
        }

        public bool IsRawDocumentRequest
        {
            get { return _isRawDocumentRequest; }
            set { _isRawDocumentRequest = value; }
        }

        /// <summary>
        /// Every parameter is always sent, with -1 for any id left unset.
        /// </summary>
        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // _categoryId is inherited from the base class. Convert.ToString on the bool fields
            // below gives "True" or "False".
            pToolkitRequest.Detail.Parameters.Add("categoryId", Convert.ToString(_categoryId));
            pToolkitRequest.Detail.Parameters.Add("storedDocumentId", Convert.ToString(_storedDocumentId));
            pToolkitRequest.Detail.Parameters.Add("isUpdateDocumentRequest", Convert.ToString(_isUpdateDocumentRequest));
            pToolkitRequest.Detail.Parameters.Add("dapId", Convert.ToString(_dapId));
            pToolkitRequest.Detail.Parameters.Add("specialtyId", Convert.ToString(_specialtyId));
            pToolkitRequest.Detail.Parameters.Add("savePdfToSession", Convert.ToString(_savePdfToSession));
            pToolkitRequest.Detail.Parameters.Add("isRawDocumentRequest", Convert.ToString(_isRawDocumentRequest));
            // jsonFieldData is added only when it is non-empty, and it goes through AddParameter
            // rather than the Parameters collection.
            if (!string.IsNullOrEmpty(_jsonFieldData))
            {
                pToolkitRequest.AddParameter("jsonFieldData", _jsonFieldData);
            }
        }

		/// <summary>
		/// Fields are assigned directly, bypassing the setters, so Base64Encoded keeps its last
		/// value. SavePdfToSession and IsRawDocumentRequest are not reset.
		/// </summary>
		public override void Reset()
		{
			// base.Reset handles the inherited state. The lines below cover only fields declared
			// in this class.
			base.Reset();
			_storedDocumentId = -1;
			_specialtyId = -1;
			_dapId = -1;
			_isUpdateDocumentRequest = false;
			_jsonFieldData = String.Empty;
        }
    }
}
