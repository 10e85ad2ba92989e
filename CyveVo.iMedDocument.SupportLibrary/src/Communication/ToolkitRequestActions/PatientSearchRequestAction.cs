using System.Text;
using System.Web;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
  /// <summary>
  /// Builds a URL-encoded query for patient search; it uses the container passed in rather than
  /// registering a child container.
  /// </summary>
  public class PatientSearchRequestAction : IRequestAction
  {
    private HttpParamsContainer _httpParams;

    private string _patientNameOrNumber = string.Empty;
    private string _providerName = string.Empty;
    private string _ageOrDOB = string.Empty;
    private string _gender = string.Empty;
    private string _facility = string.Empty;
    private string _practitioner = string.Empty;

    public PatientSearchRequestAction(HttpParamsContainer httpParams)
    {
      _httpParams = httpParams;
    }

    #region IRequestAction Members

    public Enums.RequestActionType ActionType
    {
      get { return Enums.RequestActionType.PatientSearch; }
    }

    public HttpParamsContainer HttpParameters
    {
      get { return _httpParams; }
    }

    public string GetRequest()
    {
      StringBuilder request = new StringBuilder();
      // Every field is always sent, empty ones as "name=", in a fixed order.
      request.Append("patientNameOrNumber=").Append(HttpUtility.UrlEncode(_patientNameOrNumber));
      request.Append("&providerName=").Append(HttpUtility.UrlEncode(_providerName));
      request.Append("&ageOrDOB=").Append(HttpUtility.UrlEncode(_ageOrDOB));
      request.Append("&gender=").Append(HttpUtility.UrlEncode(_gender));
      request.Append("&facility=").Append(HttpUtility.UrlEncode(_facility));
      request.Append("&practitioner=").Append(HttpUtility.UrlEncode(_practitioner));
      return request.ToString();
    }

    #endregion

    #region Properties

    public string PatientNameOrNumber
    {
      get { return _patientNameOrNumber; }
      set { _patientNameOrNumber = value; }
    }

    public string ProviderName
    {
      get { return _providerName; }
      set { _providerName = value; }
    }

    public string AgeOrDOB
    {
      get { return _ageOrDOB; }
      set { _ageOrDOB = value; }
    }

    public string Gender
    {
      get { return _gender; }
      set { _gender = value; }
    }

    public string Facility
    {
      get { return _facility; }
      set { _facility = value; }
    }

    public string Practitioner
    {
      get { return _practitioner; }
      set { _practitioner = value; }
    }
    #endregion

  }
}
