/*
 * Reads a signature verification response XML and keeps three values from it: whether the result
 * code equals 200, the result message and the user message. All three are fixed at construction
 * and are exposed read-only.
 */
using System;
using System.Xml;
using Newtonsoft.Json;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class ElectronicSignatureConfirmation
    {
        bool _verificationSucceeded = false;
        string _message = string.Empty;
        string _userMessage = string.Empty;

        public ElectronicSignatureConfirmation(XmlDocument pResponse)
        {
            XmlNode resultCode = pResponse.SelectSingleNode("//result/code");
            // Each lookup takes the first descendant match. A missing node makes the InnerText
            // access throw, and a non-numeric code makes Convert.ToInt32 throw FormatException.
            int code = Convert.ToInt32(resultCode.InnerText);

            _verificationSucceeded = code == 200;
            _message = pResponse.SelectSingleNode("//result/message").InnerText;
            _userMessage = pResponse.SelectSingleNode("//userMessage").InnerText;
        }

        public bool VerificationSucceeded
        {
            get
            {
                return _verificationSucceeded;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        public string UserMessage
        {
            get
            {
                return _userMessage;
            }
        }
    }
}
