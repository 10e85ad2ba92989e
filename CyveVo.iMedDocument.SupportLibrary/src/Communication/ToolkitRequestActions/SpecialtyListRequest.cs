/*
 * Request action for fetching a specialty list, sending the list type as a number and the
 * patient-name flag as "True" or "False".
 */
using System;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class SpecialtyListRequest : BaseToolkitRequestAction
    {
        private Enums.SpecialtyListType _specialtyListType;
        private bool _addPatientNameToResponse;

        public SpecialtyListRequest(HttpParamsContainer pDefaultParams): base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.GetSpecialtyList;
            this._requestName = "GetSpecialtyListCommand";			
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // The enum goes through Convert.ToInt32 first, so its numeric value is sent.
            pToolkitRequest.Detail.Parameters.Add("specialtyListType", Convert.ToString(Convert.ToInt32(_specialtyListType)));
            pToolkitRequest.Detail.Parameters.Add("addPatientNameToResponse", Convert.ToString(_addPatientNameToResponse));
        }

        #region Properties

        public Enums.SpecialtyListType SpecialtyListType
        {
            get { return _specialtyListType; }
            set { _specialtyListType = value; }
        }

        public bool AddPatientNameToResponse
        {
            get { return _addPatientNameToResponse; }
            set { _addPatientNameToResponse = value; }
        }

		/// <summary>
		/// Only the patient-name flag is cleared; _specialtyListType keeps its last value.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			_addPatientNameToResponse = false;
		}

		#endregion
    }
}
