/*
 * Request action for verifying an electronic signature from a user id and passcode.
 * AddRequestDetails puts both into the detail's CDATA content parameters and adds an "encoded"
 * flag. UseCryptography reports whether the shared HTTP parameters select a hash or a cipher.
 */
using System;
using System.Text;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
    public class ElectronicSignatureRequest : BaseToolkitRequestAction
    {
        private string _userId = string.Empty;
        private string _passcode = string.Empty;

        public ElectronicSignatureRequest(HttpParamsContainer pDefaultParams) : base(pDefaultParams)
        {
            this._actionType = Enums.RequestActionType.ElectronicSignature;
            this._requestName = "VerifyElectionicSignature";
        }

        public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
        {
            // These go into ContentParametersCData, not Parameters, so the serializer's loop over
            // Detail.Parameters does not write them into the query string.
            pToolkitRequest.Detail.ContentParametersCData.Add("userId", _userId);

            //Always pass this in base64 encoded
            byte[] passcodeBytes = System.Text.Encoding.UTF8.GetBytes(_passcode);
            // The passcode is first converted to UTF-8 bytes; "abc" becomes the bytes 61 62 63 and
            // then "YWJj".
            pToolkitRequest.Detail.ContentParametersCData.Add("passCode", Convert.ToBase64String(passcodeBytes));
            // The flag goes in as "True", the text Convert.ToString gives for true.
            pToolkitRequest.Detail.AddParameter("encoded", Convert.ToString(true));
        }

        public override void Reset()
        {
        	base.Reset();
        	_userId = string.Empty;
        	_passcode = string.Empty;
        }

        #region Properties

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public string Passcode
        {
            get { return _passcode; }
            set { _passcode = value; }
        }

        public string EncodedPassCode
        {
            get { return string.Empty; }
        }

        public void EncryptPasscode()
        {

        }

        /// <summary>
        /// True when either the hash type's or the cipher type's integer value in the base class's
        /// HttpParamsContainer is above zero. The non-short-circuit '|' evaluates both sides but
        /// gives the same result as '||'.
        /// </summary>
        public bool UseCryptography

        {
            get 
            { 
                return ((Convert.ToInt32(_httpParams.HashType) > 0) | (Convert.ToInt32(_httpParams.CipherType) > 0)); 
            }
        }

        #endregion
    }
}
