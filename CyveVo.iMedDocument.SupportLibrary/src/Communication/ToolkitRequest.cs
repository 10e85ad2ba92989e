/*
 * Holds everything one server call needs: an action type, a RequestEnvironment, a RequestDetail
 * carrying the action type's numeric value and the output format, user and patient strings, a
 * locale, a category, document references described by the nested DocumentInfo, and a name-value
 * collection of extra parameters. The two constructors differ in setup: the typed one fixes the
 * detail's request type and shares the caller's response dictionary, while the parameterless one
 * gives an untyped detail and a fresh dictionary. Parameters added here live apart from those held
 * in Detail, so each set is read through its own object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using CyveVo.iMedDocument.SupportLibrary.Common.Settings;

using static CyveVo.iMedDocument.SupportLibrary.Communication.Enums;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// Bundles environment, detail, patient and document references for one server call.
    /// </summary>
    public class ToolkitRequest
    {
        /// <summary>
        /// Read-only view of one document reference; DocumentReferences stores items through this
        /// interface, so any implementation, not only DocumentInfo, can be listed.
        /// </summary>
        public interface IDocumentInfo
        {
            int DocumentId { get; }
            Boolean PossibleStatus { get; }
            int Type { get; }
            Guid Guid { get; }
            String Name { get; }
            int CategoryId { get; }
            short ApprovalStatus { get; }
            Int32 SpecialtyId { get; }
        }

        /// <summary>
        /// Unset fields keep -1, Guid.Empty or an empty string depending on which constructor was
        /// used.
        /// </summary>
        public class DocumentInfo : IDocumentInfo
        {
            private int _documentId = -1;
            private Boolean _possibleStatus = false;
            private int _type = -1;
            private Guid _guid = Guid.Empty;
            private string _name = string.Empty;
            private int _categoryId = -1;
            private short _approvalStatus = -1;
            private Int32 _specialtyId = -1;

            /// <summary>
            /// Constructor for document info that requires an id and boolean defining if possible statuses should
            /// be looked up.
            /// </summary>
            public DocumentInfo(Int32 pDocumentId, Boolean pPossibleStatus)
            {
                // Every other constructor chains here, directly or through another overload, so
                // the id and possible-status flag are set before their bodies run.
                _documentId = pDocumentId;
                _possibleStatus = pPossibleStatus;
            }

            /// <summary>
            /// Constructor method for document information
            /// </summary>
            public DocumentInfo(Int32 pDocumentId, Boolean pPossibleStatus, Int32 pType, String pGuid, String pName, Int32 pCategoryId, Int32 pSpecialtyId)
                : this(pDocumentId, pPossibleStatus)
            {
                // Only this constructor family sets Type, and it never sets ApprovalStatus, which
                // stays -1.
                _type = pType;
                // An empty GUID string leaves Guid.Empty; a null string throws, and a malformed
                // one throws FormatException.
                if (!pGuid.Equals(String.Empty))
                {
                    _guid = new Guid(pGuid);
                }
                _name = pName;
                _categoryId = pCategoryId;
                _specialtyId = pSpecialtyId;
            }

            /// <summary>
            /// Same as the seven-argument form with SpecialtyId fixed at -1.
            /// </summary>
            public DocumentInfo(Int32 pDocumentId, Boolean pPossibleStatus, Int32 pType, String pGuid, String pName, Int32 pCategoryId)
                : this(pDocumentId, pPossibleStatus, pType, pGuid, pName, pCategoryId, -1)
            {
            }                        

            /// <summary>
            /// Constructor method for document information
            /// </summary>
            public DocumentInfo(Int32 pDocumentId, Int16 pApprovalStatus, String pGuid, String pName, Int32 pCategoryId)
                : this(pDocumentId, pApprovalStatus, pGuid, pName, pCategoryId, -1)
            {
            }

            /// <summary>
            /// Constructor method for document information
            /// </summary>
            public DocumentInfo(Int32 pDocumentId, Int16 pApprovalStatus, String pGuid, String pName, Int32 pCategoryId, Int32 pSpecialtyId)
                : this(pDocumentId, false)
            {
                // The approval-status family passes false for PossibleStatus and never sets Type,
                // so Type stays -1; the GUID handling below matches the other full constructor.
                _approvalStatus = pApprovalStatus;
                if (!pGuid.Equals(String.Empty))
                {
                    _guid = new Guid(pGuid);
                }
                _name = pName;
                _categoryId = pCategoryId;
                _specialtyId = pSpecialtyId;
            }

            public Int32 DocumentId
            {
                get { return _documentId; }
            }

            public Boolean PossibleStatus
            {
                get { return _possibleStatus; }
            }

            public Int32 Type
            {
                get { return _type; }
            }

            public Guid Guid
            {
                get { return _guid; }
            }

            public String Name
            {
                get { return _name; }
            }

            public Int32 CategoryId
            {
                get { return _categoryId; }
            }

            public Int16 ApprovalStatus
            {
                get { return _approvalStatus; }
            }

            public Int32 SpecialtyId
            {
                get { return _specialtyId; }
            }
        }

        private RequestEnvironment _requestEnvironment;
        private RequestDetail _requestDetail;
        private RequestActionType _requestActionType;
        private String _requestLocale = string.Empty;

        /// <summary>
        /// Kept apart from Detail.Parameters: AddParameter and GetParameterValue use only this
        /// collection, so Detail.HasParameter does not see names added here.
        /// </summary>
        private NameValueCollection _additionalParameters = new NameValueCollection();

        private String _userName = string.Empty;
        private String _patientId = string.Empty;
        private String _patientName = string.Empty;
        private IList<IDocumentInfo> _documentReferences = new List<IDocumentInfo>();
        private Int32 _categoryId = -1;
        private Dictionary<Guid, IToolkitResponse> _sessionResponseDict = new Dictionary<Guid, IToolkitResponse>();

        public ToolkitRequest(RequestActionType pRequestType, Dictionary<Guid, IToolkitResponse> sessionResponseDict)
        {
            _requestActionType = pRequestType;
            _requestEnvironment = new RequestEnvironment();
            // The detail's request type is fixed here; setting RequestActionType later does not
            // change Detail.RequestType, since RequestDetail offers no way to update it.
            _requestDetail = new RequestDetail(Convert.ToInt32(_requestActionType));
            // The response dictionary is shared by reference with the caller.
            _sessionResponseDict = sessionResponseDict;
        }

        public ToolkitRequest()
        {
            // RequestActionType stays at the enum's default value of 0 while the detail's type
            // stays -1, so Detail.RequestTypeString returns null for a request built this way.
            _requestEnvironment = new RequestEnvironment();
            _requestDetail = new RequestDetail();
            _sessionResponseDict = new Dictionary<Guid,IToolkitResponse>();
        }

        public Enums.RequestActionType RequestActionType
        {
            get { return _requestActionType; }
            set { _requestActionType = value; }
        }

        public String UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public String PatientId
        {
            get { return _patientId; }
            set { _patientId = value; }
        }

        public String PatientName
        {
            get { return _patientName; }
            set { _patientName = value; }
        }

        public String RequestLocale
        {
            get { return _requestLocale; }
            set { _requestLocale = value; }
        }

        /// <summary>
        /// A null RequestLocale, which the setter allows, gives 0 instead of throwing; a locale of
        /// "1031" gives 1031.
        /// </summary>
        public Int32 RequestLocaleId
        {
            // Throws if RequestLocale is empty or not numeric.
            get { return Convert.ToInt32(RequestLocale); }
        }

        public RequestEnvironment Environment
        {
            get { return _requestEnvironment; }
        }

        public RequestDetail Detail
        {
            get { return _requestDetail; }
        }

        public OutputFormat OutputFormat
        {
            // Stored on the detail, so Detail.ParseOutputFormat and this property change the same
            // value.
            get { return _requestDetail.OutputFormat; }
            set { _requestDetail.OutputFormat = value; }
        }

        public NameValueCollection AdditionalParameters
        {
            get { return _additionalParameters; }
            // Replacing the collection discards everything added before through AddParameter.
            set { _additionalParameters = value; }
        }

        public IList<IDocumentInfo> DocumentReferences
        {
            get { return _documentReferences; }
            set { _documentReferences = value; }
        }

        public Int32 CategoryId
        {
            get { return _categoryId; }
            set { _categoryId = value; }
        }

        /// <summary>
        /// Returns the dictionary itself, so entries added through it appear in the one the caller
        /// passed to the typed constructor.
        /// </summary>
        public Dictionary<Guid, IToolkitResponse> SessionResponseDictionary
        {
            get { return _sessionResponseDict; }
        }

        public String GetParameterValue(String pParameterName)
        {
            // Returns null for missing names, or a comma-joined value if the name was added more
            // than once.
            return _additionalParameters[pParameterName];
        }

        public Boolean GetBooleanParameterValue(String pParameterName, Boolean defaultValue)
        {
            String paramValue = GetParameterValue(pParameterName);

            // Missing, null or empty values give defaultValue. If the name was added twice, say
            // with "true" and "false", the joined text "true,false" reaches Convert.ToBoolean and
            // throws.
            if (!String.IsNullOrEmpty(paramValue))
            {
                // Accepts only "True" or "False" in any case; any other text throws
                // FormatException.
                return Convert.ToBoolean(paramValue);
            }
            return defaultValue;
        }

        public void AddParameter(String pParameterName, String pParameterValue)
        {
            // Appends rather than replaces; adding "mode" with "a" and then "b" makes
            // GetParameterValue("mode") return "a,b".
            _additionalParameters.Add(pParameterName, pParameterValue);
        }
    }
}
