/*
 * Exception naming a key that a string lacks. The message is the fixed prefix followed by the
 * name, for example "...key with name: documentId", and the name is kept on its own too.
 */
using System;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class InvalidParameterException : Exception
    {
        private const string INVALID_PARAMETER_EXCEPTION_MSG = "Specified string doesn't contain a key with name: ";
        private string _invalidParameterName = string.Empty;

        public InvalidParameterException(string pParameterName)
            : base(INVALID_PARAMETER_EXCEPTION_MSG + pParameterName)
        {
            _invalidParameterName = pParameterName;
        }

        public string InvalidParameterName
        {
            get
            {
                return _invalidParameterName;
            }
        }
    }
}
