using System;
using System.Text;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
  /// <summary>
  /// Request for a stored document; its ids default to -1, which is sent as "-1".
  /// </summary>
  public class GetStoredDocumentRequest : BaseToolkitRequestAction
  {
    #region Variables

    private bool _isUpdateDocumentRequest;
    private bool _savePdfToSession;

    private int _storedDocumentId = -1;
    private int _dapId = -1;
    private int _specialtyId = -1;

    private string _jsonFieldData = string.Empty;
    #endregion

    public GetStoredDocumentRequest(HttpParamsContainer pDefaultParams)
      : base(pDefaultParams)
    {
      _actionType = Enums.RequestActionType.GetStoredDocument;
      _requestName = "GetStoredDocumentCommand";
    }

    #region Properties

    public int StoredDocumentId
    {
      get
      {
        return _storedDocumentId;
      }
      set
      {
        _storedDocumentId = value;
        // A real id (0 or more) turns on base64, and -1 turns it off; IsUpdateDocumentRequest also
        // sets the same flag, so whichever setter runs last wins.
        if (_storedDocumentId > -1)
        {
          _httpParams.Base64Encoded = true;
        }
        else
        {
          _httpParams.Base64Encoded = false;
        }
      }
    }

    public bool IsUpdateDocumentRequest
    {
      get
      {
        return _isUpdateDocumentRequest;
      }
      set
      {
        _isUpdateDocumentRequest = value;
        if (_isUpdateDocumentRequest)
        {
          _httpParams.Base64Encoded = false; //Don't want to have to base 64 encode, since this is our data.
        }
        else
        {
          _httpParams.Base64Encoded = true; //Allow the data to be encoded in case it is not xml.
        }
      }
    }

    public int DapId
    {
      get
      {
        return _dapId;
      }
      set
      {
        _dapId = value;
      }
    }

    public int SpecialtyId
    {
      get
      {
        return _specialtyId;
      }
      set
      {
        _specialtyId = value;
      }
    }

    public bool SavePdfToSession
    {
      get
      {
        return _savePdfToSession;
      }
      set
      {
        _savePdfToSession = value;
      }
    }

    public string JsonFieldData
    {
      get
      {
        return _jsonFieldData;
      }
      set
      {
        _jsonFieldData = value;
      }
    }

    public string DocumentSummary
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        foreach (ToolkitRequest.DocumentInfo info in _documentList)
        {
          sb.Append(info.Name);
          if (info.PossibleStatus)
          {
            sb.Append(" (Possible), ");
          }
          else
          {
            sb.Append(", ");
          }
        }
        // The separator after the last name is dropped.
        if (sb.Length > 0)
        {
          sb.Length -= 2;
        }
        return sb.ToString();
      }
    }
    #endregion

    public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
    {
      pToolkitRequest.Detail.Parameters.Add("categoryId", Convert.ToString(_categoryId));
      pToolkitRequest.Detail.Parameters.Add("storedDocumentId", Convert.ToString(_storedDocumentId));
      pToolkitRequest.Detail.Parameters.Add("isUpdateDocumentRequest", Convert.ToString(_isUpdateDocumentRequest));
      pToolkitRequest.Detail.Parameters.Add("dapId", Convert.ToString(_dapId));
      pToolkitRequest.Detail.Parameters.Add("specialtyId", Convert.ToString(_specialtyId));
      pToolkitRequest.Detail.Parameters.Add("savePdfToSession", Convert.ToString(_savePdfToSession));

      // jsonFieldData is added through a different call from the other values, and only when it is
      // non-empty.
      if (!String.IsNullOrEmpty(_jsonFieldData))
      {
        pToolkitRequest.AddParameter("jsonFieldData", _jsonFieldData);
      }
     
    }

    public override void Reset()
    {
      base.Reset();
      // _savePdfToSession is not reset here and keeps its value across requests.
      _storedDocumentId = -1;
      _specialtyId = -1;
      _dapId = -1;
      _isUpdateDocumentRequest = false;
      _jsonFieldData = string.Empty;
    }

  }
}
