using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions;
using log4net;
using Microsoft.Win32;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Web transport base that holds proxy, header and default HTTP parameter settings.
  /// </summary>
  public abstract class BaseWebCommunicationManager : BaseCommunicationManager
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private const string PROXY_SETTINGS_KEY_PATH = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\";
    private const string PROXY_SERVER_KEY_NAME = @"ProxyServer";
    private const string PROXY_ENABLED_KEY_NAME = @"ProxyEnable";

    private const int DEFAULT_HTTP_PROXY_PORT = 80;
    private const int DEFAULT_HTTPS_PROXY_PORT = 443;

    private const int HTTP_CONTENT_ENCODING_NONE = 0;
    private const int HTTP_CONTENT_ENCODING_URL = 1;
    private const int HTTP_CONTENT_ENCODING_XML = 2;

    private Dictionary<string, string> _httpHeaders;
    
    private bool _proxyEnabled;
    private string _proxyServerName = string.Empty;
    private string _proxyUserName = string.Empty;
    private string _proxyUserPassword = string.Empty;
    private int _proxyPort;
    private Enums.ProxyServerType _proxyType;

    private string _httpsProxyServerName = string.Empty;
    private string _httpsProxyUserName = string.Empty;
    private string _httpsProxyPassword = string.Empty;
    private int _httpsProxyPort;

    private bool _useXmlToolkitRequest = true;
    private HttpParamsContainer _defaultParamsContainer = new HttpParamsContainer(true);

    public BaseWebCommunicationManager()
    {
      // Set before the builder is made, so every action it creates starts out with URL encoding.
      _defaultParamsContainer.Encoding = HTTP_CONTENT_ENCODING_URL;
      _requestBuilder = new ToolkitRequestBuilder(_defaultParamsContainer);

      // This callback is process-wide: constructing any instance replaces whatever validation
      // callback was set before, for every connection in the application.
      ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
    }

    /// <summary>
    /// A certificate without errors is accepted. Any error other than a name mismatch rejects the
    /// certificate; on a name mismatch the user decides with a Yes/No dialog.
    /// </summary>
    public static bool ValidateServerCertificate(object sender,
      X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      if (sslPolicyErrors == SslPolicyErrors.None)
      {
        return true;
      }
      _log.InfoFormat("There was a certificate error of type: {0}", sslPolicyErrors.ToString());
      // This compares for equality, so a name mismatch that comes together with a chain error is
      // still rejected without asking.
      if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch)
      {
        DialogResult dr = MessageBox.Show(
          string.Format("The name in the certificate ({0}) doesn't match the server name currently being used.  Do you still want to continue to work using this certificate?", certificate.Subject),
          "Security Certificate Mismatch", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (dr == DialogResult.Yes)
        {
          return true;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Reads the current user's Internet Settings key; if the key is absent, OpenSubKey returns
    /// null and the next line throws.
    /// </summary>
    private void CheckHttpProxySettings()
    {
      RegistryKey proxySettingsKey = Registry.CurrentUser.OpenSubKey(PROXY_SETTINGS_KEY_PATH);
      String proxyServerValue = Convert.ToString(proxySettingsKey.GetValue(PROXY_SERVER_KEY_NAME));

      RegistryKey proxyKey = Registry.CurrentUser.OpenSubKey(PROXY_SETTINGS_KEY_PATH);
      // A missing ProxyEnable value converts to false, which leaves the proxy type at None.
      _proxyEnabled = Convert.ToBoolean(proxyKey.GetValue(PROXY_ENABLED_KEY_NAME));
      proxySettingsKey.Close();
      proxyKey.Close();

      if (_proxyEnabled)
        ParseProxy(proxyServerValue);
      else
        _proxyType = Enums.ProxyServerType.None;
    }

    public string ParseProxy(string pProxyServer)
    {
      return string.Empty;
    }

    public HttpParamsContainer DefaultHttpParameters
    {
      get
      {
        return _defaultParamsContainer;
      }
      set
      {
        // The new container becomes the parent of every existing action's parameters, and the
        // listed fields are copied onto each one.
        _defaultParamsContainer = value;
        foreach (BaseToolkitRequestAction action in _requestBuilder.RequestActions)
        {
          action.HttpParameters.Base64Encoded = value.Base64Encoded;
          action.HttpParameters.Encoding = value.Encoding;
          action.HttpParameters.HttpMethod = value.HttpMethod;
          action.HttpParameters.Message = value.Message;
          action.HttpParameters.ServerName = value.ServerName;
          action.HttpParameters.ResourcePath = value.ResourcePath;
          _defaultParamsContainer.AddConstituentContainer(action.HttpParameters);
        }
      }
    }

    public bool ProxyEnabled
    {
      get { return _proxyEnabled; }
      set { _proxyEnabled = value; }
    }

    public int ProxyPort
    {
      get { return _proxyPort; }
      set { _proxyPort = value; }
    }

    public Enums.ProxyServerType ProxyType
    {
      get { return _proxyType; }
      set { _proxyType = value; }
    }

    public string ProxyUserName
    {
      get { return _proxyUserName; }
      set { _proxyUserName = value; }
    }

    public string ProxyPassword
    {
      get { return _proxyUserPassword; }
      set { _proxyUserPassword = value; }
    }

    public string ProxyServerName
    {
      get { return _proxyServerName; }
      set { _proxyServerName = value; }
    }

    public int HttpsProxyPort
    {
      get { return _httpsProxyPort; }
      set { _httpsProxyPort = value; }
    }

    public string HttpsProxyUserName
    {
      get { return _httpsProxyUserName; }
      set { _httpsProxyUserName = value; }
    }

    public string HttpsProxyPassword
    {
      get { return _httpsProxyPassword; }
      set { _httpsProxyPassword = value; }
    }

    public string HttpsProxyServerName
    {
      get { return _httpsProxyServerName; }
      set { _httpsProxyServerName = value; }
    }

    public bool UseXmlToolkitRequest
    {
      get { return _useXmlToolkitRequest; }
      set { _useXmlToolkitRequest = value; }
    }

    public Dictionary<string, string> HttpHeaders
    {
      get
      {
        return _httpHeaders;
      }
      set
      {
        _httpHeaders = value;
      }
    }
  }
}
