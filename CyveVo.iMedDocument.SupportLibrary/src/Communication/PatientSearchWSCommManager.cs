using System;
using System.IO;
using System.Net;
using System.Text;
using CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions;
using CyveVo.iMedDocument.SupportLibrary.PatientSearchWSProxy;
using log4net;
using Newtonsoft.Json;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Calls the patient search web service and handles both Windows (401) and forms-cookie logins.
  /// </summary>
  public class PatientSearchWSCommManager
  {
    const string RESOURCE_NAME = "iMed4Web/PatientSearchWS.asmx";
    const string AUTH_SERVICE_URL = "/iMed4Web/Authentication_JSON_AppService.axd/Login";

    private PatientSearchWSProxy.PatientSearchWS _proxy = new PatientSearchWSProxy.PatientSearchWS();
    private string _serverName = String.Empty;
    private static readonly ILog _Log = LogManager.GetLogger(typeof(PatientSearchWSCommManager));

    public PatientSearchWSCommManager()
    {
    }

    public JavaScriptArray LookupPatients(PatientSearchRequestManager pRequestManager)
    {
      PatientSearchRequestAction psAction = pRequestManager.PatientSearchAction;

      string results =
        _proxy.LookupPatients(psAction.PatientNameOrNumber,
        psAction.ProviderName,
        psAction.AgeOrDOB,
        psAction.Gender,
        psAction.Facility,
        psAction.Practitioner);

      // The cast fails if the service returns anything other than a JSON array.
      return (JavaScriptArray)JavaScriptConvert.DeserializeObject(results);
    }

    public string ServerName
    {
      get
      {
        return _serverName;
      }
      set
      {
        _serverName = value;

        string url = String.Format("{0}/{1}", _serverName, RESOURCE_NAME);
        _proxy.Url = url;
      }
    }

    public ICredentials Credentials
    {
      get
      {
        return _proxy.Credentials;
      }
      set
      {
        _proxy.Credentials = value;
      }
    }

    public void AddCookie(Cookie cookie)
    {
      // The proxy sends no cookies until it has a container, so one is created on first use.
      if (_proxy.CookieContainer == null)
      {
        _proxy.CookieContainer = new CookieContainer();
      }
      _proxy.CookieContainer.Add(cookie);
    }

    /// <summary>
    /// A 401 switches to Windows credentials; any other failure tries a forms login and keeps its
    /// cookie.
    /// </summary>
    public void ValidateLogin(string pUsername, string pPassword, string pDomain, bool pIs401Error)
    {
      if (pIs401Error)
      {
        _Log.Debug("Received 401 unauthorized error.");
        Credentials = new NetworkCredential(pUsername, pPassword, pDomain);
      }
      else
      {
        _Log.Debug("Attempting to get the form authentication cookie.");

        Cookie formCookie = GetFormAuthenticationCookie(pUsername, pPassword);
        // A failed forms login adds nothing, and the next call will fail again.
        if (formCookie != null)
        {
          AddCookie(formCookie);
          _Log.Debug("Got cookie - adding to collection.");
        }
      }
    }

    private Cookie GetFormAuthenticationCookie(string username, string password)
    {
      string url = ServerName + AUTH_SERVICE_URL;

      Uri uri = new Uri(url);

      HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;

      request.Method = "POST";
      request.ContentType = "application/json; charset=utf-8";
      // GetResponse only fills response.Cookies when the request has a cookie container.
      request.CookieContainer = new CookieContainer();
      string json = GetJsonForLoginRequest(username, password);
      byte[] buffer = Encoding.UTF8.GetBytes(json);
      request.ContentLength = buffer.Length;
      using (Stream stream = request.GetRequestStream())
      {
        stream.Write(buffer, 0, buffer.Length);
      }

      // GetResponse throws a WebException on non-success status codes, so this check only sees
      // other non-OK codes such as redirects.
      HttpWebResponse response = (HttpWebResponse)request.GetResponse();
      if (response.StatusCode != HttpStatusCode.OK)
      {
        throw new WebException("Response returned HttpStatusCode " + response.StatusCode);
      }

      object logonResult;
      using (Stream stream = response.GetResponseStream())
      {
        StreamReader readStream = new StreamReader(stream);
        string s = readStream.ReadToEnd();
        _Log.Debug("Response was: " + s);
        logonResult = JavaScriptConvert.DeserializeObject(s);
      }
      // The login service replies with a JSON bool; any other reply counts as a failed login.
      if (logonResult is bool)
      {
        bool successfulLogin = (bool) logonResult;
        if (successfulLogin)
        {
          // May be null if the server does not return the forms authentication cookie.
          return response.Cookies[".ASPXFORMSAUTH"];
        }
        else
        {
          return null;
        }
      }
      else
      {
        return null;
      }
    }

    public static void ShowCookies(HttpWebResponse response)
    {
      foreach (Cookie cookie in response.Cookies)
      {
      }
    }

    private static string GetJsonForLoginRequest(string username, string password)
    {
      JavaScriptObject json = new JavaScriptObject();
      json["userName"] = username;
      json["password"] = password;
      // false asks for a session cookie rather than a persistent one.
      json["createPersistentCookie"] = false;
      return JavaScriptConvert.SerializeObject(json);
    }

    public bool IsLoginFormRedirect(WebException we)
    {
      // Detection relies on exception message text, so it depends on the message wording and
      // language.
      return we.Message.Contains("login.aspx");
    }

    public bool Is401Unauthorized(WebException we)
    {
      return we.Message.Contains("401") && we.Message.IndexOf("unauthorized", StringComparison.CurrentCultureIgnoreCase) >= 0;
    }

    public bool IsLoginRedirectOrUnauthorized(WebException we)
    {
      return IsLoginFormRedirect(we) || Is401Unauthorized(we);
    }
  }
}
