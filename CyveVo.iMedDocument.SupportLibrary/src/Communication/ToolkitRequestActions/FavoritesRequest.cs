/*
 * Request action for favorites commands, sending package, package map, favorite name, category,
 * specialty and the favorites action type. Unset ids default to -1.
 */
using System;
using System.Collections.Specialized;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class FavoritesRequest : BaseToolkitRequestAction
    {
        private int _packageMapId = -1;
        private int _packageId = -1;
        private string _comboFavoriteName = string.Empty;
        private int _specialtyId = -1;
        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value.
        /// </summary>
        private Enums.FavoriteActionType _favoriteActionType;

        public FavoritesRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.Favorites;
            this._requestName = "FavoritesCommand";
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            NameValueCollection paramList = pToolkitRequest.Detail.Parameters;

            paramList.Add("packageId", Convert.ToString(_packageId));
            paramList.Add("packageMapId", Convert.ToString(_packageMapId));
            // CombinationFavoriteName is sent under the shorter key "favoriteName".
            paramList.Add("favoriteName", _comboFavoriteName);
            paramList.Add("categoryId", Convert.ToString(_categoryId));
            paramList.Add("specialtyId", Convert.ToString(_specialtyId));
            // Convert.ToInt32 turns the enum into its number, so the id is sent as decimal text,
            // not as the member name.
            paramList.Add("favoritesActionTypeId", Convert.ToString(Convert.ToInt32(_favoriteActionType)));
        }

		/// <summary>
		/// _favoriteActionType is left as it was, so a reused instance keeps its last action type.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_packageId = -1;
			_packageMapId = -1;
			_comboFavoriteName = string.Empty;
			_specialtyId = -1;
        }

        #region Properties

		public int PackageMapId
        {
            get { return _packageMapId; }
            set { _packageMapId = value; }
        }

        public int PackageId
        {
            get { return _packageId; }
            set { _packageId = value; }
        }

        public string CombinationFavoriteName
        {
            get { return _comboFavoriteName; }
            set { _comboFavoriteName = value; }
        }

        public int SpecialtyId
        {
            get { return _specialtyId; }
            set { _specialtyId = value; }
        }

        public Enums.FavoriteActionType FavoriteActionType
        {
            get { return _favoriteActionType; }
            set { _favoriteActionType = value; }
        }

        #endregion
    }
}
