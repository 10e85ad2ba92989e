/*
 * Request action for provider lookups, sending only the search term.
 */
namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class ProviderListRequest : BaseToolkitRequestAction
    {
        private string _searchTerm = string.Empty;
        private Enums.ProviderListType _providerListType;

        public ProviderListRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {            
            this._actionType = Enums.RequestActionType.ProviderList;
            this._requestName = "ProviderCommand";
            // Sets the base class's category id to -1 for this action; this class does not add it
            // to the request.
            this._categoryId = -1;
            this._providerListType = Enums.ProviderListType.ProviderList;
        }

        #region Properties

        public string SearchTerm
        {
            get { return _searchTerm; }
            set { _searchTerm = value; }
        }

        public Enums.ProviderListType ProviderListType
        {
            get { return _providerListType; }
            set { _providerListType = value; }
        }

        #endregion

        #region Override Methods

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // Only searchTerm is added here; ProviderListType is not sent by this method.
            pToolkitRequest.Detail.Parameters.Add("searchTerm", _searchTerm);
        }

		/// <summary>
		/// Clears the search term but keeps _providerListType as it was.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_searchTerm = string.Empty;
		}

		#endregion
    }
}
