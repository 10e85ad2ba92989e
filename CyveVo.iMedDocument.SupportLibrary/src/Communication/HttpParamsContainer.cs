/*
 * Holds the settings for one HTTP exchange: method, server name, resource path, content type,
 * message, encoding, Base64 flag, cipher type and key, and hash type. When NotifyOnChange is true,
 * each property setter stores its value and then pushes it through the matching On...Changed
 * method to every container registered with AddConstituentContainer. Those pushes go through the
 * children's own setters, so a child whose NotifyOnChange is also true passes the value on to its
 * own children. Only later writes reach a child, because adding a container does not copy the
 * parent's current values into it.
 */
using System.Collections.Generic;
using System.Text;
using CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions;


namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class HttpParamsContainer
    {
        /// <summary>
        /// Starts as Post; a new container reports this until HttpMethod is set.
        /// </summary>
        private Enums.HttpMethod _httpMethod = Enums.HttpMethod.Post;
        /// <summary>
        /// Starts as Type3DES and _hashType as MD4, so a container never written to still reports
        /// these values.
        /// </summary>
        private Enums.CipherType _cipherType = Enums.CipherType.Type3DES;
        private Enums.HashType _hashType = Enums.HashType.MD4;
        private string _serverName;
        private string _resourcePath;
        private bool _base64Encoded = false; //Default false, set to true when we know a Base64 encoded response is expected
        /// <summary>
        /// Kept as a plain int; zero until Encoding is set.
        /// </summary>
        private int _encoding = 0;
        private string _contentType;
        private string _cipherKey;
        /// <summary>
        /// Set only by the constructor and NotifyOnChange; changing it later does not re-send
        /// values already stored.
        /// </summary>
        private bool _notifyOnChange;
        private string _message;
        /// <summary>
        /// Filled only by AddConstituentContainer, and the list is never cleared here.
        /// </summary>
        private ICollection<HttpParamsContainer> _constituentContainers = new List<HttpParamsContainer>();

        /// <summary>
        /// pNotifyOnChange decides whether setters fan out to constituent containers, which lets
        /// one shared container drive several others.
        /// </summary>
        public HttpParamsContainer(bool pNotifyOnChange)
        {
            _notifyOnChange = pNotifyOnChange;
        }

        #region Properties

        /// <summary>
        /// Changing this does not push anything to constituents; it only decides whether later
        /// setter calls do.
        /// </summary>
        public bool NotifyOnChange
        {
            get { return _notifyOnChange; }
            set { _notifyOnChange = value; }
        }

        public Enums.HttpMethod HttpMethod
        {
            get { return _httpMethod; }

            set 
            { 
                // The field is written before the notification so the value sent on is the one now
                // stored.
                _httpMethod = value;
                if (_notifyOnChange)
                {
                    OnHttpMethodChanged(_httpMethod);
                }
            }
        }

        public string ResourcePath
        {
            get { return _resourcePath; }

            set 
            { 
                _resourcePath = value;
                if (_notifyOnChange)
                {
                    OnResourcePathChanged(_resourcePath);
                }
            }
        }

        public string ContentType
        {
            get { return _contentType; }

            set 
            { 
                _contentType = value;
                if (_notifyOnChange)
                {
                    OnContentTypeChanged(_contentType);
                }
            }
        }        

        public string Message
        {
            get { return _message; }

            set 
            { 
                _message = value;
                if (_notifyOnChange)
                {
                    OnMessageChanged(_message);
                }
            }
        }

        public bool Base64Encoded
        {
        	get { return _base64Encoded; }
        	set 
            { 
                _base64Encoded = value;
                if (_notifyOnChange)
                {
                    OnBase64EncodedChanged(_base64Encoded);
                }
            }
        }

        public int Encoding
        {
        	get { return _encoding; }
        	set
            { 
                _encoding = value;
                if (_notifyOnChange)
                {
                    OnEncodingChanged(_encoding);
                }
            }
        }

        public Enums.CipherType CipherType
        {
        	get { return _cipherType; }
        	set 
            { 
                _cipherType = value;
                if (_notifyOnChange)
                {
                    OnCipherTypeChanged(_cipherType);
                }
            }
        }

        public string CipherKey
        {
        	get { return _cipherKey; }
        	set
        	{
                _cipherKey = value;
                if (_notifyOnChange)
                {
                    OnCipherKeyChanged(_cipherKey);
                }
            }
        }

        public Enums.HashType HashType
        {
        	get { return _hashType; }
        	set
        	{
                _hashType = value;
                if (_notifyOnChange)
                {
                    OnHashTypeChanged(_hashType);
                }
            }
        }

        public string ServerName
        {
            get { return _serverName; }
            set 
            { 
                _serverName = value;
                if (_notifyOnChange)
                {
                    OnServerNameChanged(_serverName);
                }
            }
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// No check for duplicates or null. A container added twice is set twice on each change,
        /// and a null entry would throw a NullReferenceException in the next On...Changed loop.
        /// </summary>
        public void AddConstituentContainer(HttpParamsContainer pHttpParams)
        {
            _constituentContainers.Add(pHttpParams);
        }

        /// <summary>
        /// With no constituent containers the loop does nothing; each On...Changed method below
        /// follows this same pattern for its own property.
        /// </summary>
        private void OnHttpMethodChanged(Enums.HttpMethod pNewHttpMethod)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.HttpMethod = pNewHttpMethod;
            }
        }

        private void OnResourcePathChanged(string pNewResourcePath)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.ResourcePath = pNewResourcePath;
            }
        }

        private void OnContentTypeChanged(string pNewContentType)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.ContentType = pNewContentType;
            }
        }

        /// <summary>
        /// Unlike the three methods above, this one and those below are public, so a caller can
        /// push a value to the constituents without changing this container's own field.
        /// </summary>
        public void OnMessageChanged(string pNewMessage)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.Message = pNewMessage;
            }
        }

        public void OnBase64EncodedChanged(bool pNewBase64Encoding)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.Base64Encoded = pNewBase64Encoding;
            }
        }

        public void OnEncodingChanged(int pNewEncoding)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.Encoding = pNewEncoding;
            }
        }

        public void OnCipherTypeChanged(Enums.CipherType pNewCipherType)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.CipherType = pNewCipherType;
            }
        }

        public void OnCipherKeyChanged(string pNewCipherKey)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.CipherKey = pNewCipherKey;
            }
        }

        public void OnHashTypeChanged(Enums.HashType pNewHashType)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.HashType = pNewHashType;
            }
        }

        public void OnServerNameChanged(string pNewServerName)
        {
            foreach (HttpParamsContainer container in _constituentContainers)
            {
                container.ServerName = pNewServerName;
            }
        }

        #endregion
    }
}
