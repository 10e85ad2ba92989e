using System;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// Reduces a server XML reply to a success flag plus error type, code and message.
    /// </summary>
    public class ToolkitGenericResponse
    {
        private Boolean _isSuccess = false;
        private Exception _exception = null;
        private string _errorType = string.Empty;
        private string _errorCode = string.Empty;
        private string _errorMessage = string.Empty;

        /// <summary>
        /// Toolkit response constructor. Takes the dom response from calling xml services.
        /// </summary>
        public ToolkitGenericResponse(XmlDocument pResponseDOM)
        {
            CheckForStatusAndError(pResponseDOM);
        }

        /// <summary>
        /// Toolkit response constructor. Takes the dom response from calling xml services and an XPath
        /// that marks the response as successful when it matches.
        /// </summary>
        public ToolkitGenericResponse(XmlDocument pResponseDOM, String pSuccessXPath)
        {
            // A match on the success XPath is success, and no error fields are read.
            XmlNode response = pResponseDOM.SelectSingleNode(pSuccessXPath);

            if (response == null)
            {
                CheckForStatusAndError(pResponseDOM);
            }
            else
            {
                _isSuccess = true;
            }            
        }

        /// <summary>
        /// CheckForStatusAndError parses the dom response for a status in the outgoing response
        /// from the toolkit server. If the response is not available attempts to gather errors.
        /// </summary>
        private void CheckForStatusAndError(XmlDocument pResponseDOM)
        {
            // Any status element anywhere counts as success. Without one, a request element with a
            // type attribute and a message child is required, or this throws
            // NullReferenceException.
            XmlNode status = pResponseDOM.SelectSingleNode("//status");
            if (status == null)
            {
                XmlNode response = pResponseDOM.SelectSingleNode("//request");
                //Type is required and should be there if anything comes back
                this._errorType = response.Attributes["type"].Value;

                XmlNode errorTypeNode = response.Attributes["errorType"];
                // ErrorCode is read from the errorType attribute, while ErrorType is read from the
                // type attribute.
                this._errorCode = errorTypeNode == null ? string.Empty : errorTypeNode.Value;
                this._errorMessage = response.SelectSingleNode("message").InnerText;

                XmlNode responseStatusNode = response.Attributes["status"];
                // A reply without a status element still succeeds when the request's status
                // attribute is exactly "success".
                if (responseStatusNode != null &&
                    responseStatusNode.Value.Equals("success"))
                {
                    _isSuccess = true;
                }
            }
            else
            {
                _isSuccess = true;
            }
        }

        /// <summary>
        /// ToolkitGenericResponse (Alternate Constructor)
        /// </summary>
        public ToolkitGenericResponse(Exception e)
        {
            _isSuccess = false;
            _exception = e;
            _errorMessage = e.Message;
        }

        public ToolkitGenericResponse()
        {
            _isSuccess = false;
        }

        public string ErrorType
        {
            get { return _errorType; }
            set { _errorType = value; }
        }

        public string ErrorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public Boolean IsSuccess
        {
            get { return _isSuccess; }
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
