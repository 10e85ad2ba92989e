/*
 * Builds the outbound Toolkit request string for whichever action is currently selected. The
 * constructor registers one instance of each action class in a dictionary keyed by the type each
 * action reports, and SetCurrentAction or the RequestType setter picks one and resets it.
 * GetToolkitRequest then fills a fresh ToolkitRequest from the machine name, domain, context user
 * and patient, the selected action's own details, the first locale and the context's external
 * parameters. It serializes that request as JSON or XML according to the context's OutputFormat.
 * An action must be selected before GetToolkitRequest, and after Shutdown empties the registry
 * every lookup by type throws.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using static CyveVo.iMedDocument.SupportLibrary.Communication.Enums;
using CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions;
using Newtonsoft.Json;
namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// 
    /// </summary>
    public class ToolkitRequestBuilder
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pDefaultParamsContainer"></param>
        public ToolkitRequestBuilder(HttpParamsContainer pDefaultParamsContainer)
        {
            _versionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Every action is built around the same pDefaultParamsContainer instance.
            AuditRequest auditRequest = new AuditRequest(pDefaultParamsContainer);
            CustomContentRequest customContentRequest = new CustomContentRequest(pDefaultParamsContainer);
            DocumentListRequest documentListRequest = new DocumentListRequest(pDefaultParamsContainer);
            DocumentStatusRequest documentStatusRequest = new DocumentStatusRequest(pDefaultParamsContainer);
            ElectronicSignatureRequest esRequest = new ElectronicSignatureRequest(pDefaultParamsContainer);
            FavoritesRequest favoritesRequest = new FavoritesRequest(pDefaultParamsContainer);
            GetDocumentRequest getDocumentRequest = new GetDocumentRequest(pDefaultParamsContainer);
            ProviderListRequest providerListRequest = new ProviderListRequest(pDefaultParamsContainer);
            SaveRequest saveRequest = new SaveRequest(pDefaultParamsContainer);
            SendErrorInfoRequest sendErrorInfo = new SendErrorInfoRequest(pDefaultParamsContainer);
            SpecialtyListRequest specialtyListRequest = new SpecialtyListRequest(pDefaultParamsContainer);
            StoreRequest storeRequest = new StoreRequest(pDefaultParamsContainer);
            UploadOfflineRequest uploadOfflineRequest = new UploadOfflineRequest(pDefaultParamsContainer);
            GetStoredDocumentRequest getStoredDocumentRequest = new GetStoredDocumentRequest(pDefaultParamsContainer);
            // Keys are the ActionType each action reports, and Dictionary.Add throws
            // ArgumentException on a repeated key, so each action must report a distinct type or
            // construction fails.
            _actionHashtable = new Dictionary<RequestActionType, BaseToolkitRequestAction>();

            _actionHashtable.Add(auditRequest.ActionType, auditRequest);
            _actionHashtable.Add(customContentRequest.ActionType, customContentRequest);
            _actionHashtable.Add(documentListRequest.ActionType, documentListRequest);
            _actionHashtable.Add(documentStatusRequest.ActionType, documentStatusRequest);
            _actionHashtable.Add(esRequest.ActionType, esRequest);
            _actionHashtable.Add(favoritesRequest.ActionType, favoritesRequest);
            _actionHashtable.Add(getDocumentRequest.ActionType, getDocumentRequest);
            _actionHashtable.Add(providerListRequest.ActionType, providerListRequest);
            _actionHashtable.Add(saveRequest.ActionType, saveRequest);
            _actionHashtable.Add(sendErrorInfo.ActionType, sendErrorInfo);
            _actionHashtable.Add(specialtyListRequest.ActionType, specialtyListRequest);
            _actionHashtable.Add(storeRequest.ActionType, storeRequest);
            _actionHashtable.Add(uploadOfflineRequest.ActionType, uploadOfflineRequest);
            _actionHashtable.Add(getStoredDocumentRequest.ActionType, getStoredDocumentRequest);

            // Captured once here, so requests from this builder keep the name the machine had at
            // construction.
            _computerName = System.Environment.MachineName;
        }

        /// <summary>
        /// Locale ids in insertion order; only the one at index 0 is ever sent.
        /// </summary>
        private List<int> _localeList = new List<int>();
        
        /// <summary>
        /// Holds only what was last assigned through RequestType; SetCurrentAction does not update
        /// it.
        /// </summary>
        private RequestActionType _requestType;
        /// <summary>
        /// Null until an action is selected, and both GetToolkitRequest and GetXmlToolkitRequest
        /// dereference it.
        /// </summary>
        private BaseToolkitRequestAction _currentAction;
        private Context _context = new Context();
        private Dictionary<RequestActionType, BaseToolkitRequestAction> _actionHashtable = null;            
        /// <summary>
        /// 
        /// </summary>
        private string _versionNumber = string.Empty;

        /// <summary>
        /// 
        /// </summary>
        private const string TOOLKIT_REQUEST_PARAMETER_NAME = "toolkitRequest=";

        /// <summary>
        /// 
        /// </summary>
        private const string MESSAGE_XML_TOKEN = "|#:docXml";

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pToolkitRequest"></param>
        /// <param name="pUrlEncoded"></param>
        /// <returns></returns>
        public string GetXmlToolkitRequest(ToolkitRequest pToolkitRequest, bool pUrlEncoded)
        {
            // Serialization happens before the template check, so both branches use the same XML
            // text.
            string toolkitRequestXml = XmlToolkitRequestSerializer.Serialize(pToolkitRequest);

            // With no message template, the XML is sent either bare or as a form field.
            if (_currentAction.HttpParameters.Message == null)
            {
                if (pUrlEncoded)
                {
                    // Form-field form, e.g. <a/> becomes toolkitRequest=%3ca%2f%3e.
                    return TOOLKIT_REQUEST_PARAMETER_NAME + System.Web.HttpUtility.UrlEncode(toolkitRequestXml);
                }
                return toolkitRequestXml;
            }
            // With a template, every occurrence of the |#:docXml token is replaced by the raw XML
            // and pUrlEncoded is ignored; e.g. template "x=|#:docXml" yields "x=" followed by the
            // unencoded XML.
            return _currentAction.HttpParameters.Message.Replace(MESSAGE_XML_TOKEN, toolkitRequestXml);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public void Reset()
        {
            // Resets every registered action, not just the current one; context parameters and
            // locales are left alone.
            foreach (BaseToolkitRequestAction action in _actionHashtable.Values)
            {
                action.Reset();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void ResetRequest()
        {
            // Clears only the context's external parameters; actions, locales and the current
            // selection stay as they are.
            _context.ClearExternalParameters();
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public ToolkitRequest CreateToolkitRequest()
        {
            // Returns an empty request that does not draw on the builder's state;
            // GetToolkitRequest builds its own instead.
            return new ToolkitRequest();
        }
        
        /// <summary>
        /// 
        /// </summary>
        public void Shutdown()
        {
            // Each action is shut down before the registry is emptied; afterwards the typed
            // properties, SetCurrentAction and RequestType all throw KeyNotFoundException.
            foreach (BaseToolkitRequestAction action in _actionHashtable.Values)
            {
                action.Shutdown();
            }
            _actionHashtable.Clear();
            _context.Clear();
            _localeList.Clear();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pRequestType"></param>
        /// <returns></returns>
        private BaseToolkitRequestAction GetActionByType(RequestActionType pRequestType)
        {
            // The dictionary indexer throws KeyNotFoundException for an unregistered type rather
            // than returning null.
            return _actionHashtable[pRequestType];
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pLocaleId"></param>
        public void AddLocaleIdToRequest(int pLocaleId)
        {
            // Duplicates are kept, and order matters because only the first id is sent.
            _localeList.Add(pLocaleId);
        }
        
        /// <summary>
        /// 
        /// </summary>
        public void ClearLocales()
        {
            _localeList.Clear();
        }

        /// <summary>
        /// Used for every request when the context's OutputFormat is exactly "json".
        /// </summary>
        public string GetJsonToolkitRequest(ToolkitRequest pToolkitRequest)
        {
            JsonToolkitRequestSerializer jsonSerializer = new JsonToolkitRequestSerializer();
            // Sets the format on the caller's request object itself, so a request passed in keeps
            // the JSON setting afterwards.
            pToolkitRequest.OutputFormat = Enums.OutputFormat.JSON;
            return jsonSerializer.Serialize(pToolkitRequest);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pAction"></param>
        public void SetCurrentAction(RequestActionType pAction)
        {
            // An unregistered type throws KeyNotFoundException before the assignment, leaving the
            // previous selection in place.
            _currentAction = _actionHashtable[pAction];
            // Reset runs on each selection, even of the action already selected, so fill action
            // details through the typed properties after selecting, not before.
            _currentAction.Reset();
        }

        public string GetToolkitRequest()
        {
            // Defaults to URL-encoded, which matters only on the XML path when no message template
            // is set.
            return GetToolkitRequest(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pUrlEncoded"></param>
        /// <returns></returns>
        public string GetToolkitRequest(bool pUrlEncoded)
        {
            // A new request object on each call, so nothing carries over between calls beyond what
            // the builder, context and actions hold.
            ToolkitRequest toolkitRequest = new ToolkitRequest();

            // Sets up the client environment information
            toolkitRequest.Environment.ActiveXVersion = _versionNumber;
            // The domain stays empty unless DomainName was set.
            toolkitRequest.Environment.ComputerName = _computerName;
            toolkitRequest.Environment.Domain = _domainName;
            toolkitRequest.Environment.LoggedInUser = _context.ResolvedUserName;
            // The JSON form reads the user and patient from these, the XML form from the context
            // parameters added below.
            toolkitRequest.UserName = _context.ResolvedUserName;
            toolkitRequest.PatientId = _context.PatientId;
            toolkitRequest.PatientName = _context.PatientName;

            // The action type also goes into the "type" detail parameter as its underlying
            // integer, e.g. an enum value of 3 becomes "3".
            toolkitRequest.RequestActionType = _currentAction.ActionType;

            // This sets the returned data format
            toolkitRequest.Detail.Parameters.Add("type", Convert.ToString(Convert.ToInt32(_currentAction.ActionType)));
            // The name and output format parameters come from the action, not from the context's
            // OutputFormat, which only picks the serializer below.
            toolkitRequest.Detail.Parameters.Add("name", _currentAction.RequestName);
            toolkitRequest.Detail.Parameters.Add("outputFormat", _currentAction.OutputFormatString);

            // Action specific parameters:
            _currentAction.AddRequestDetails(toolkitRequest);

            // The request locale; with none added it stays empty.
            if (_localeList.Count > 0)
                toolkitRequest.RequestLocale = Convert.ToString(_localeList[0]);

            // Add document references to the toolkitRequest.
            if (_currentAction.DocumentCount > 0)
                toolkitRequest.DocumentReferences = _currentAction.DocumentList;

            // Context parameters are added last, after the action's own details and document
            // references.
            AddRequestParameters(toolkitRequest);

            // When we serialize the request, we'll be using either xml or json
            if (_context.OutputFormat.Equals("json"))
            {
                return GetJsonToolkitRequest(toolkitRequest);
            }
            else
            {
                // Any OutputFormat other than exactly lowercase "json" takes this path, and
                // pUrlEncoded only has effect here.
                return GetXmlToolkitRequest(toolkitRequest, pUrlEncoded);
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pToolkitRequest"></param>
        private void AddRequestParameters(ToolkitRequest pToolkitRequest)
        {
            // Get the external property bag.
            Dictionary<string, string> requestParams = _context.GetAllRequestParameters();

            // Add the external properties to the complete set of properties for this request.
            foreach (string paramName in requestParams.Keys)
            {
                // Each external parameter from the context is copied by name onto the request.
                pToolkitRequest.AddParameter(paramName, requestParams[paramName]);
            }
        }
        
        #region Public properties
        /// <summary>
        /// 
        /// </summary>
        public Context Context
        {
            // The user, patient, external parameters and OutputFormat are all read through
            // _context, so replacing it changes all of them at once.
            get { return _context; }
            set { _context = value; }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public IRequestAction CurrentAction
        {
            // Null before the first selection.
            get { return _currentAction; }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public System.Collections.Generic.IList<int> LocaleIds
        {
            // Returns the live list, so changes the caller makes show in the next request.
            get { return _localeList; }
            // The value must be a List<int>; any other IList<int> makes the cast throw
            // InvalidCastException. The list is kept, not copied.
            set { _localeList = (List<int>)value; }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public string OutputFormat
        {
            // Forwards to the current context; "json" selects JSON serialization, anything else
            // XML.
            get { return _context.OutputFormat; }
            set { _context.OutputFormat = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public AuditRequest AuditRequest
        {
            // Each typed property returns the single instance registered in the constructor, cast
            // to its class.
            get { return (AuditRequest)GetActionByType(RequestActionType.Audit); }
        }

        /// <summary>
        /// 
        /// </summary>
        public CustomContentRequest CustomContentRequest
        {
            // Looked up by SaveDocumentCustomizations, so this works only while
            // CustomContentRequest reports that value as its ActionType.
            get { return (CustomContentRequest)GetActionByType(RequestActionType.SaveDocumentCustomizations); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public DocumentListRequest DocumentListRequest
        {
            get { return (DocumentListRequest)GetActionByType(RequestActionType.GetDocumentList); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public DocumentStatusRequest DocumentStatusRequest
        {
            get { return (DocumentStatusRequest)GetActionByType(RequestActionType.DocumentStatus); }
        }

        /// <summary>
        /// 
        /// </summary>
        public ElectronicSignatureRequest ElectronicSignatureRequest
        {
            get { return (ElectronicSignatureRequest)GetActionByType(RequestActionType.ElectronicSignature); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public FavoritesRequest FavoritesRequest
        {
            get { return (FavoritesRequest)GetActionByType(RequestActionType.Favorites); }
        }

        /// <summary>
        /// 
        /// </summary>
        public GetDocumentRequest GetDocumentRequest
        {
            get { return (GetDocumentRequest)GetActionByType(RequestActionType.GetDocument); }
        }
        
        public GetStoredDocumentRequest GetStoredDocumentRequest
        {
            get { return (GetStoredDocumentRequest)GetActionByType(RequestActionType.GetStoredDocument); }
        }

        /// <summary>
        /// 
        /// </summary>
        public ProviderListRequest ProviderListRequest
        {
            get { return (ProviderListRequest)GetActionByType(RequestActionType.ProviderList); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public SaveRequest SaveRequest
        {
            get { return (SaveRequest)GetActionByType(RequestActionType.SaveDocument); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public SendErrorInfoRequest SendErrorInfoRequest
        {
            get { return (SendErrorInfoRequest)GetActionByType(RequestActionType.SendErrorInfo); }
        }

        /// <summary>
        /// 
        /// </summary>
        public SpecialtyListRequest SpecialtyListRequest
        {
            get { return (SpecialtyListRequest)GetActionByType(RequestActionType.GetSpecialtyList); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public StoreRequest StoreRequest
        {
            get { return (StoreRequest)GetActionByType(RequestActionType.StoreDocument); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public UploadOfflineRequest UploadOfflineRequest
        {
            get { return (UploadOfflineRequest)GetActionByType(RequestActionType.UploadOfflineRequest); }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public RequestActionType RequestType
        {
            get { return _requestType; }
            set
            {
                // Same lookup and reset as SetCurrentAction, with the type also stored for the
                // getter.
                _requestType = value;
                _currentAction = GetActionByType(_requestType);
                _currentAction.Reset();
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public Dictionary<RequestActionType, BaseToolkitRequestAction>.ValueCollection RequestActions
        {
            // A live view of the registry, so it is empty after Shutdown.
            get { return _actionHashtable.Values; }
        }

        /// <summary>
        /// 
        /// </summary>
        private string _computerName = string.Empty;

        /// <summary>
        /// 
        /// </summary>
        private string _domainName = string.Empty;
        
        /// <summary>
        /// 
        /// </summary>
        public string DomainName
        {
            // Sent as the environment domain on each request.
            get { return _domainName; }
            set { _domainName = value; }
        }
        #endregion
    }
}
