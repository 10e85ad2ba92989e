using log4net;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// Implements the IRequestManager interface for working with our iMedInquiry Community Toolkits, which since
    /// version 3.0 have supported the Toolkit XML protocol.  All it does is utilize our existing protocol of
    /// generating a Toolkit XML request, leverage our commercial ToolkitRequestBuilder to
    /// perform that work, and then take the resulting outbound message, and send it to the
    /// Toolkit server.  This launches some patient search UI which is web based, 
    /// and appears in their own window.
    /// </summary>
    public class PatientSearchRequestManager : HttpCommunicationManager
    {
        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        public PatientSearchRequestManager()
            : base()
        {
            // The false argument is passed to HttpParamsContainer unchanged; its meaning is
            // defined by that class.
            _httpParams = new HttpParamsContainer(false);
            // The action shares this parameter container, so changes through ServerName are seen
            // by the action.
            _currentAction = new ToolkitRequestActions.PatientSearchRequestAction(_httpParams);
        }
        #endregion

        /// <summary>
        /// To create the corresponding request <see cref="CyveVo.iMedDocument.SupportLibrary.Communication.Context"/>
        /// </summary>
        private HttpParamsContainer _httpParams;

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public string GetToolkitRequest()
        {
            return _currentAction.GetRequest();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pUrlEncoded"></param>
        /// <returns></returns>
        public string GetToolkitRequest(bool pUrlEncoded)
        {
            // The flag is ignored; the result is the same whether or not URL encoding is
            // requested.
            return GetToolkitRequest();
        }
        
        /// <summary>
        /// 
        /// </summary>
        public CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions.IRequestAction CurrentAction
        {
            get { return _currentAction; }
        }

        /// <summary>
        /// 
        /// </summary>
        private ToolkitRequestActions.PatientSearchRequestAction _currentAction;
        
        /// <summary>
        /// 
        /// </summary>
        private string _outputFormat = "json";

        /// <summary>
        /// 
        /// </summary>
        public string OutputFormat
        {
            get { return _outputFormat;  }
            set { _outputFormat = value; }
        }

        /// <summary>
        /// Gets the current Patient search action.
        /// </summary>
        public ToolkitRequestActions.PatientSearchRequestAction PatientSearchAction
        {
            // Returns the same object as CurrentAction, typed as the concrete action.
            get { return _currentAction; }
        }

        /// <summary>
        /// Added for backwards compatibility 2010-09-15
        /// </summary>
        public string ServerName
        {
            // Reads and writes the shared parameter container.
            get { return _httpParams.ServerName; }
            set { _httpParams.ServerName = value; }
        }
    }
}
