/*
 * Audit request action that carries the audit action type, signer name, field id, document
 * metadata JSON and action timestamp. AddRequestDetails copies these into the request's detail
 * parameters. Reset returns the string fields and the action type to their defaults.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class AuditRequest : BaseToolkitRequestAction
    {
        private Enums.AuditActionRequestType _auditActionType;
        private DateTime _actionTimestamp;
        private string _signerName = string.Empty;
        private string _fieldId = string.Empty;
        private string _documentMetadataJson = string.Empty;

        public AuditRequest(HttpParamsContainer pDefaultParams)
            : base(pDefaultParams)
        {
            // The action type and request name are fixed per subclass; they are set here rather
            // than in the base constructor call.
            this._actionType = Enums.RequestActionType.Audit;
            this._requestName = "AuditRequest";            
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            System.Collections.Specialized.NameValueCollection paramList = pToolkitRequest.Detail.Parameters;

            // The enum is cast to int first, so the value is sent as a number rather than as the
            // member name.
            paramList.Add("auditActionType", Convert.ToString((int)_auditActionType));
            paramList.Add("signerName", _signerName);
            paramList.Add("fieldId", _fieldId);
            // DocumentMetadataJson is sent under the key "referencesJson", not under its property
            // name.
            paramList.Add("referencesJson", _documentMetadataJson);
            // Written in the invariant culture, so the text is the same whatever the machine's
            // regional settings.
            paramList.Add("actionTimestamp", _actionTimestamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

		/// <summary>
		/// _actionTimestamp is not touched here, so a reused instance keeps its last timestamp
		/// until ActionTimestamp is set again.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this._auditActionType = Enums.AuditActionRequestType.SignatureCleared;
			this._signerName = string.Empty;
			this._fieldId = String.Empty;
			this._documentMetadataJson = String.Empty;
		}

		public string SignerName
        {
            get { return _signerName; }
            set { _signerName = value; }
        }

        public string FieldId
        {
            get { return _fieldId; }
            set { _fieldId = value; }
        }

        public string DocumentMetadataJson
        {
            get { return _documentMetadataJson; }
            set { _documentMetadataJson = value; }
        }

        public Enums.AuditActionRequestType AuditActionRequestType
        {
            get { return _auditActionType; }
            set { _auditActionType = value; }
        }

        public DateTime ActionTimestamp
        {
            get { return _actionTimestamp; }
            set { _actionTimestamp = value; }
        }
    }
}
