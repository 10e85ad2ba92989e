/*
 * Request action for saving document customizations that adds no detail parameters of its own.
 */
namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class CustomContentRequest : BaseToolkitRequestAction
    {

        public CustomContentRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.SaveDocumentCustomizations;
            this._requestName = "CustomizedContentCommand";          
        }

        /// <summary>
        /// Left empty, so the serialized request carries only the common environment, patient and
        /// document values.
        /// </summary>
        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
        }


		public override void Reset()
		{
			base.Reset();
		}
    }
}
