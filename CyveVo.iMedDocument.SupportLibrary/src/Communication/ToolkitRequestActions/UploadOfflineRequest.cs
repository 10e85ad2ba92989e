using System;
using System.Xml;
using CyveVo.iMedDocument.SupportLibrary.Common;
using Enumerations = CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;
using CyveVo.iMedDocument.SupportLibrary.UI;
using Newtonsoft.Json;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
  /// <summary>
  /// Uploads an offline-captured document or patient data; the request type decides which
  /// parameters are sent.
  /// </summary>
  public class UploadOfflineRequest : BaseToolkitRequestAction
  {
    #region Variables
    private XmlDocument _documentToSave;
    private int _storedDocumentId = -1;
    private bool _isUpdateDocumentRequest;
    private Enumerations.UploadOfflineRequestType _requestType;
    private JavaScriptObject _offlinePatients;

    public UploadOfflineRequest(HttpParamsContainer pDefaultParams)
      : base(pDefaultParams)
    {
      _actionType = Enums.RequestActionType.UploadOfflineRequest;
      _requestName = "UploadOfflineRequestCommand";
    }
    #endregion

    public override void AddRequestDetails(ToolkitRequest pToolkitRequest)
    {
      pToolkitRequest.Detail.Parameters.Add("offlineRequestType", Convert.ToString((int)_requestType));
      if (_requestType == Enumerations.UploadOfflineRequestType.UploadOfflineDocument)
      {
        // DocumentToSave must be set for an upload of this type.
        string encodedData = XmlHelper.Base64EncodeDocumentXml(_documentToSave, System.Text.Encoding.UTF8);
        pToolkitRequest.Detail.Parameters.Add("storedXmlDocumentId", Convert.ToString(_storedDocumentId));
        pToolkitRequest.Detail.Parameters.Add("isUpdateDocument", Convert.ToString(_isUpdateDocumentRequest));
        pToolkitRequest.Detail.ContentParametersCData.Add("iMedStoredDocument", encodedData);
      }

      // Offline patients are sent with every request type, including ServerStatus.
      if (_offlinePatients != null)
      {
        pToolkitRequest.AdditionalParameters.Add("offlinePatientData", JavaScriptConvert.SerializeObject(_offlinePatients));
      }
    }

    public override void Reset()
    {
      base.Reset();
      _documentToSave = null;
      _storedDocumentId = -1;
      _isUpdateDocumentRequest = false;
      // After Reset the request type reverts to ServerStatus, so no document is sent.
      _requestType = Enumerations.UploadOfflineRequestType.ServerStatus;
      _offlinePatients = null;
    }

    #region Properties
    public XmlDocument DocumentToSave
    {
      get
      {
        return _documentToSave;
      }
      set
      {
        _documentToSave = value;
      }
    }

    public int StoredDocumentId
    {
      get
      {
        return _storedDocumentId;
      }
      set
      {
        _storedDocumentId = value;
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

    public JavaScriptObject OfflinePatients
    {
      get
      {
        return _offlinePatients;
      }
      set
      {
        _offlinePatients = value;
      }
    }

    public Enumerations.UploadOfflineRequestType OfflineRequestType
    {
      get
      {
        return _requestType;
      }
      set
      {
        _requestType = value;
      }
    }
    #endregion
  }
}
