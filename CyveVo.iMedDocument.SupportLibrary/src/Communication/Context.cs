using System;
using System.Collections.Generic;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
  /// <summary>
  /// Patient, provider and user values that are sent with each request, plus extra name=value
  /// parameters.
  /// </summary>
  public class Context
  {
    private string _additionalParameters;
    private List<int> _localeList = new List<int>();
    private Dictionary<string, string> _externalParameters = new Dictionary<string, string>();

    public Context()
    {
      LoggedInUser = Environment.UserName;
      // The output format defaults to "xml".
      OutputFormat = "xml";
    }

    public string PatientId { get; set; }
    public string PatientName { get; set; }
    public char ParameterDelimiter { get; set; }
    public string UserName { get; set; }
    public string OutputFormat { get; set; }
    public string ProviderId { get; set; }
    public string ProviderName { get; set; }

    public string AdditionalParameters
    {
      get { return _additionalParameters; }
      set 
      {
        // Setting this replaces all external parameters, including ones added earlier through
        // AddParameter.
        ClearExternalParameters();
        _additionalParameters = value;

        if (!String.IsNullOrEmpty(value))
        {
          // Assumes that the parameters are in the form: 
          // name=value;name=value;name=value or name=value,name=value,name=value
          String[] results = _additionalParameters.Split(ParameterDelimiter);
          foreach (String item in results)
          {
            // Anything after a second '=' is dropped: "a=b=c" stores a as "b".
            String[] pair = item.Split('=');
            if (pair.Length > 1)
            {
              // When a name repeats, the later value wins.
              AddParameter(pair[0], pair[1]);
            }
          }
        }
      }
    }

    public string LoggedInUser { get; set; }

    public Dictionary<string, string> ExternalParameters
    {
      get 
      {
        return _externalParameters; 
      }
    }

    public string ResolvedUserName
    {
      get
      {
        // An empty UserName falls back to the Windows login name taken at construction.
        if (String.IsNullOrEmpty(UserName))
        {
          return LoggedInUser;
        }
        return UserName;
      }
    }

    public IList<int> LocaleIds
    {
      get { return _localeList; }
      // Only a List<int> is accepted here; any other IList makes the cast throw.
      set { _localeList = (List<int>)value; }
    }

    public void AddLocaleToRequest(int pLocaleId)
    {
      _localeList.Add(pLocaleId);
    }

    public void AddParameter(string pName, string pValue)
    {
      // Remove then Add, so a repeated name replaces the old value instead of throwing.
      if (_externalParameters.ContainsKey(pName))
      {
        _externalParameters.Remove(pName);
      }
      _externalParameters.Add(pName, pValue);
    }

    public void ClearExternalParameters()
    {
      _externalParameters.Clear();
    }

    public void RemoveParameter(string pParameterName)
    {
      if (_externalParameters.ContainsKey(pParameterName))
      {
        _externalParameters.Remove(pParameterName);
      }
    }

    public void Clear()
    {
      ClearExternalParameters();
      _localeList.Clear();
      PatientId = String.Empty;
      PatientName = String.Empty;
      // LoggedInUser is kept, so the resolved user name reverts to the login name.
      UserName = string.Empty;
      ProviderId = string.Empty;
      ProviderName = string.Empty;
    }

    public Dictionary<string, string> GetAllRequestParameters()
    {
      // Context fields go in first, so an external parameter with the same name, such as
      // "PatientId", is skipped.
      Dictionary<string, string> requestParameters = new Dictionary<string, string>();
      AddContextParameters(requestParameters);
      AddExternalParameters(requestParameters);
      return requestParameters;
    }

    private void AddExternalParameters(Dictionary<string, string> requestParameters)
    {
      foreach (string key in _externalParameters.Keys)
      {
        if (!requestParameters.ContainsKey(key))
        {
          requestParameters.Add(key, _externalParameters[key]);
        }
      }
    }

    private void AddContextParameters(Dictionary<string, string> pRequestParameters)
    {
      pRequestParameters.Add("PatientId", PatientId);
      pRequestParameters.Add("ProviderId", ProviderId);
      pRequestParameters.Add("PatientName", PatientName);
      pRequestParameters.Add("ProviderName", ProviderName);
      pRequestParameters.Add("UserName", ResolvedUserName);
    }
  }
}
