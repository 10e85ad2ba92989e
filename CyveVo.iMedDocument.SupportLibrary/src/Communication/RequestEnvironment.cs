/*
 * Holds four strings describing the environment a request comes from: ActiveX version, logged-in
 * user, domain and computer name. Each is set and read through a plain property.
 */
using System;

using log4net;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class RequestEnvironment
    {
        /// <summary>
        /// All four fields start as empty strings, so reading a value that was never set gives ""
        /// rather than null.
        /// </summary>
        private String _activeXVersion = string.Empty;
        private String _loggedInUser = string.Empty;
        private String _domain = string.Empty;
        private String _computerName = string.Empty;

        private static readonly ILog _log = LogManager.GetLogger("RequestEnvironment");

        public RequestEnvironment()
        {
        }

        public String ActiveXVersion
        {
            get { return _activeXVersion; }
            set { _activeXVersion = value; }
        }

        public String LoggedInUser
        {
            get { return _loggedInUser; }
            set { _loggedInUser = value; }
        }

        public String Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        public String ComputerName
        {
            get { return _computerName; }
            set { _computerName = value; }
        }
    }
}
