/*
 * Request action for fetching a document list, sending categoryId, packageMapId and viewTypeId as
 * decimal text.
 */
using System;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class DocumentListRequest : BaseToolkitRequestAction
    {
        /// <summary>
        /// These fields are 0 until Reset runs, after which they are -1.
        /// </summary>
        private int _packageMapId;
        private int _viewTypeId;

        public DocumentListRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.GetDocumentList;
            this._requestName = "GetDocumentList";
        }

        public int PackageMapId
        {
            get { return _packageMapId; }
            set { _packageMapId = value; }
        }

        public int ViewTypeId
        {
            get { return _viewTypeId; }
            set { _viewTypeId = value; }
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // _categoryId comes from the base class; this class does not set it.
            pToolkitRequest.Detail.Parameters.Add("categoryId", Convert.ToString(_categoryId));
            pToolkitRequest.Detail.Parameters.Add("packageMapId", Convert.ToString(_packageMapId));
            pToolkitRequest.Detail.Parameters.Add("viewTypeId", Convert.ToString(_viewTypeId));
        }

		public override void Reset()
		{
			base.Reset();
			_packageMapId = -1;
			_viewTypeId = -1;
		}
    }
}
