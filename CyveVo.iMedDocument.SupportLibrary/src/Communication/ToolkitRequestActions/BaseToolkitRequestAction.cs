using System;
using System.Collections.Generic;
using CyveVo.iMedDocument.SupportLibrary.Common;

namespace CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions
{
  /// <summary>
  /// Base for toolkit actions: holds the documents in the request, the HTTP parameters and the ids,
  /// where -1 means unset.
  /// </summary>
  public abstract class BaseToolkitRequestAction : IRequestAction
  {
    protected Enums.RequestActionType _actionType;
    protected HttpParamsContainer _httpParams;
    protected List<ToolkitRequest.IDocumentInfo> _documentList;
    protected List<ToolkitRequest.IDocumentInfo> _possibleDocumentList;
    protected int _parentDocumentId;
    protected string _requestName;
    protected int _categoryId;
    protected Enums.OutputFormat _outputFormat;

    public BaseToolkitRequestAction(HttpParamsContainer pDefaultParams)
    {
      // With a null default, _httpParams stays null and any setter that touches it throws.
      if (pDefaultParams != null)
      {
        _httpParams = new HttpParamsContainer(false);
        pDefaultParams.AddConstituentContainer(_httpParams);
        // Set after registering with the default container, so changes to this child do not notify
        // its parent.
        _httpParams.NotifyOnChange = false;
      }
      _documentList = new List<ToolkitRequest.IDocumentInfo>();
      _possibleDocumentList = new List<ToolkitRequest.IDocumentInfo>();
      _parentDocumentId = -1;
      _categoryId = -1;
    }

    public virtual void Reset()
    {
      // Reset replaces the lists, so references handed out earlier keep the old contents; Shutdown
      // clears them in place instead.
      _documentList = new List<ToolkitRequest.IDocumentInfo>();
      _possibleDocumentList = new List<ToolkitRequest.IDocumentInfo>();
      _parentDocumentId = -1;
      _categoryId = -1;
    }

    public void Shutdown()
    {
      _documentList.Clear();
      _possibleDocumentList.Clear();
    }

    public void AddDocumentIdToRequest(int pId, string pName, string pGuid, int pType, bool pPossible, int pCategoryId)
    {
      ToolkitRequest.DocumentInfo docInfo = new ToolkitRequest.DocumentInfo(pId, pPossible, pType, pGuid, pName, pCategoryId);
      // The document goes into either the possible list or the definite list, never both.
      if (pPossible)
      {
        _possibleDocumentList.Add(docInfo);
        return;
      }
      _documentList.Add(docInfo);
    }

    public abstract void AddRequestDetails(ToolkitRequest pToolkitRequest);

    #region properties
    
    public string OutputFormatString
    {
      get
      {
        switch (_outputFormat)
        {
          case Enums.OutputFormat.JSON:
            return "JSON";
          case Enums.OutputFormat.PDF:
            return "PDF";
          case Enums.OutputFormat.Xml:
          default:
            return "XML";
        }
      }
    }

    public int DocumentCount
    {
      get
      {
        // When any possible documents exist, only they are counted and the definite ones are
        // ignored; DocumentList follows the same rule.
        if (PossibleDocumentCount > 0)
        {
          return _possibleDocumentList.Count;
        }

        if (_documentList == null)
        {
          return 0;
        }
        else
        {
          return _documentList.Count;
        }
      }
    }

    public int DefiniteDocumentCount
    {
      get
      {
        if (_documentList != null)
        {
          return _documentList.Count;
        }
        else
        {
          return 0;
        }
      }
    }

    public int PossibleDocumentCount
    {
      get
      {
        if (_possibleDocumentList != null)
        {
          return _possibleDocumentList.Count;
        }
        else
        {
          return 0;
        }
      }
    }

    public string RequestName
    {
      get
      {
        return _requestName;
      }
      set
      {
        _requestName = value;
      }
    }

    public int CategoryId
    {
      get
      {
        return _categoryId;
      }
      set
      {
        _categoryId = value;
      }
    }

    public List<ToolkitRequest.IDocumentInfo> DocumentList
    {
      get
      {
        if (PossibleDocumentCount > 0)
        {
          return _possibleDocumentList;
        }
        return _documentList;
      }
      set
      {
        // The setter always replaces the definite list, even when the getter is returning the
        // possible list.
        _documentList = value;
      }
    }

    #endregion

    #region Interface
    #region IRequestAction Members

    public Enums.RequestActionType ActionType
    {
      get
      {
        return _actionType;
      }
      set
      {
        _actionType = value;
      }
    }

    public HttpParamsContainer HttpParameters
    {
      get { return _httpParams; }
      set { _httpParams = value; }
    }

    #endregion

    public int ParentDocumentId
    {
      get { return _parentDocumentId; }
      set { _parentDocumentId = value; }
    }

    public Enums.OutputFormat OutputFormat
    {
      get { return _outputFormat; }
      set { _outputFormat = value; }
    }
    #endregion

  }
}
