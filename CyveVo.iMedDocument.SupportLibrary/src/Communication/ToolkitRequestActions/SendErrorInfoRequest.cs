/*
 * Request action for reporting error details such as message, method, number and line, all with
 * empty or -1 defaults.
 */
namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class SendErrorInfoRequest : BaseToolkitRequestAction
    {
        private string _errorMessage = string.Empty;
        private string _errorMethod = string.Empty;
        private int _errorNumber = -1;
        private int _errorLine = -1;

        public SendErrorInfoRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.SendErrorInfo;
            this._requestName = "ErrorInfoCommand";
        }

        /// <summary>
        /// Returns at once, so the error fields are not added to the detail parameters by this
        /// method.
        /// </summary>
        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            return;
        }

		/// <summary>
		/// Returns all four error fields to the defaults their initializers give.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			this._errorMessage = string.Empty;
			this._errorMethod = string.Empty;
			this._errorNumber = -1;
			this._errorLine = -1;
		}

		#region Properties
		
		public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public string ErrorMethod
        {
            get { return _errorMethod; }
            set { _errorMethod = value; }
        }

        public int ErrorNumber
        {
            get { return _errorNumber; }
            set { _errorNumber = value; }
        }

        public int ErrorLine
        {
            get { return _errorLine; }
            set { _errorLine = value; }
        }
        #endregion
    }
}
