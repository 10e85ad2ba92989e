#region
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyveVo.iMedDocument.SupportLibrary.Common;
using CyveVo.iMedDocument.SupportLibrary.UI;
using log4net;
using System.Diagnostics;

#endregion

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class ToolkitHelper : IToolkitHelper
    {
        #region Private Members
        private ICommunicationManager _communicationManager;


        private static readonly ILog _Log = LogManager.GetLogger(typeof(ToolkitHelper));
        #endregion

        #region Construction

        public ToolkitHelper(ICommunicationManager pCommunicationManager)
        {
            _communicationManager = pCommunicationManager;
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// This method is used to store a different document on top of a 
        /// document that has already been opened.  Therefore, a document must
        /// have been retrieved/opened before this method is called.
        /// </summary>
        /// <param name="pDocToStore"></param>
        /// <param name="pStoredDocumentId"></param>
        public XmlDocument StoreDocument(XmlDocument pDocToStore, int pStoredDocumentId, bool pIsUpdateDocument)
        {
            const string responseXpath = "//iMedStoredDocument[@storedXmlDocumentId]";

            _Log.DebugFormat("Starting StoredDocument for stored document id: {0}.", pStoredDocumentId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.StoreDocument);

            var request = _communicationManager.RequestBuilder.StoreRequest;
            request.IsUpdateDocumentRequest = pIsUpdateDocument;
            request.StoredDocumentId = pStoredDocumentId;
            request.DocumentToStore = pDocToStore;

            try
            {
                XmlDocument response = _communicationManager.GetXmlResponse();
                var documentResponse = new ToolkitGenericResponse(response, responseXpath);

                if (documentResponse.IsSuccess)
                {
                    _Log.Debug("StoreDocument completed successfully.");
                    return response;
                }
                throw new Exception(documentResponse.ErrorMessage);
            }
            catch (Exception ex)
            {
                _Log.Error("Call to the communication manager to store the document failed.  Reason as follows:", ex);
                throw;
            }

        }


        /// <summary>
        /// This will save a document to the server but will not lock the document for an editing session
        /// </summary>
        /// <param name="pDocToSave"></param>
        /// <param name="pStoredDocumentId"></param>
        /// <param name="pIsUpdateDocument"></param>
        /// <returns></returns>
        public XmlDocument SaveDocument(XmlDocument pDocToSave, int pStoredDocumentId, bool pIsUpdateDocument)
        {
            const string responseXpath = "//iMedStoredDocument[@storedXmlDocumentId]";

            _Log.DebugFormat("Starting StoredDocument for stored document id: {0}.", pStoredDocumentId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.SaveDocument);

            var request = _communicationManager.RequestBuilder.SaveRequest;
            request.IsUpdateDocumentRequest = pIsUpdateDocument;
            request.StoredDocumentId = pStoredDocumentId;
            request.DocumentToSave = pDocToSave;

            var response = _communicationManager.GetXmlResponse();


            try
            {
                var documentResponse = new ToolkitGenericResponse(response, responseXpath);

                if (documentResponse.IsSuccess)
                {
                    _Log.Debug("SaveDocument completed successfully.");
                    return response;
                }
                throw new Exception(documentResponse.ErrorMessage);
            }
            catch (System.Exception e)
            {
                _Log.Error("Call to the communications manager to save the document failed.", e);
                throw;
            }
        }

        /// <summary>
        /// This method is used to retrieve a document as an XmlDocument (XML DOM object).
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public XmlDocument GetDocumentDOM(DocumentRequestEventArgs args)
        {
            // If our flag is set, get a stored document
            if (args.IsStoredDocument)
            {
                return GetStoredDocumentDOM(args);
            }
            //Otherwise we are just trying to get a normal blank document
            return GetDocumentDOM(args, false);
        }

        public XmlDocument GetStoredDocumentDOM(DocumentRequestEventArgs args)
        {
            _Log.DebugFormat("Starting GetDocumentDOM()");
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetStoredDocument);
            ToolkitRequestActions.GetStoredDocumentRequest request = this._communicationManager.RequestBuilder.GetStoredDocumentRequest;
            request.CategoryId = args.CategoryId;
            request.SpecialtyId = args.SpecialtyId;
            request.IsUpdateDocumentRequest = args.IsUpdateDocumentRequest;
            request.DapId = args.DapId;
            request.DocumentList = args.DocumentList;
            request.StoredDocumentId = args.StoredDocumentId;
            request.OutputFormat = Enums.OutputFormat.Xml;

            XmlDocument responseXML = null;
            try
            {
                // Get our response from the middleware
                responseXML = _communicationManager.GetXmlResponse();

                // If the doc we are trying to get is a stored doc and we are not going
                // to be putting it into update mode..
                if (args.IsStoredDocument && !args.IsUpdateDocumentRequest)
                {
                    // Attempt to find a property to tell us if the doc is encoded or not
                    XmlNode xmlNode = responseXML.SelectSingleNode("//compiledDocument");
                    // ..and it will be null if this is a base 64encodedDocument
                    if (xmlNode == null && responseXML.SelectSingleNode("/iMedStoredDocument") != null)
                    {
                        //The doc has to be decoded
                        responseXML = XmlHelper.Base64DecodeiMedStoredDocumentNode(responseXML);
                    }
                }
            }
            catch (Exception e)
            {
                _Log.Error("Error occurred in communication manager when trying to retrieve document.", e);
                throw;
            }
            _Log.Debug("GetDocumentDOM completed successfully.");
            return responseXML;
        }

        public XmlDocument GetDocumentDOM(DocumentRequestEventArgs args, bool pIsRawDocumentRequest)
        {
            _Log.DebugFormat("Starting GetStoredDocumentDOM for stored document id: {0}.", args.StoredDocumentId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetDocument);
            var request = _communicationManager.RequestBuilder.GetDocumentRequest;
            request.CategoryId = args.CategoryId;
            request.SpecialtyId = args.SpecialtyId;
            request.IsUpdateDocumentRequest = args.IsUpdateDocumentRequest;
            request.DapId = args.DapId;
            request.DocumentList = args.DocumentList;
            request.StoredDocumentId = args.StoredDocumentId;
            request.OutputFormat = Enums.OutputFormat.Xml;
            request.IsRawDocumentRequest = pIsRawDocumentRequest;
            XmlDocument xmlDom = null;

            try
            {
                xmlDom = _communicationManager.GetXmlResponse();
            }
            catch (Exception e)
            {
                _Log.Error("Exception occurred in communications manager wen trying to retrieve stored document.", e);
                throw;
            }

            _Log.Debug("GetSToredDocumentDOM completed successfully.");

            return xmlDom;
        }

       


        /// <summary>
        /// This method returns document json for an incomplete document.  
        /// The document MUST NOT have been retrieved and imported into the browser.  
        /// </summary>
        /// <param name="pDocList"></param>
        /// <param name="pCategoryId"></param>
        /// <param name="pSpecialtyId"></param>
        /// <returns></returns>
        public JavaScriptObject GetDocumentJson(List<ToolkitRequest.IDocumentInfo> pDocList, int pDapId, int pCategoryId, int pSpecialtyId, bool pIsUpdateDocument)
        {
            _Log.Debug("Starting GetDocumentJson(5 parameters)");
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetDocument);

            var request = _communicationManager.RequestBuilder.GetDocumentRequest;
            request.CategoryId = pCategoryId;
            request.SpecialtyId = pSpecialtyId;
            request.IsUpdateDocumentRequest = pIsUpdateDocument;
            request.DapId = pDapId;
            request.DocumentList = pDocList;
            request.OutputFormat = Enums.OutputFormat.JSON;
            request.JsonFieldData = String.Empty;

            JavaScriptObject docDetails = null;

            try
            {
                docDetails = _communicationManager.GetJsonResponse();
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communication manager when trying to get document JSON.", e);
                throw;
            }

            _Log.Debug("GetDocumentJson completed successfully.");
            return docDetails;
        }


        /// <summary>
        /// This method returns document json for a completed document.  
        /// A complete document is one that has already been completed
        /// and retrieved - the document will already exist in the browser.
        /// </summary>
        /// <param name="pStoredDocumentId"></param>
        /// <param name="pCategoryId"></param>
        /// <param name="pSpecialtyId"></param>
        /// <returns></returns>
        public JavaScriptObject GetDocumentJson(int pStoredDocumentId, int pCategoryId, int pSpecialtyId)
        {
            _Log.Debug("Starting GetDocumentJson(3 parameters)");
            // Set our currrent request type
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetDocument);
            // Get a document request object
            var request = _communicationManager.RequestBuilder.GetDocumentRequest;
            // Set our properties
            request.CategoryId = pCategoryId;
            request.SpecialtyId = pSpecialtyId;
            request.IsUpdateDocumentRequest = false;
            request.DapId = -1;
            request.StoredDocumentId = pStoredDocumentId;

            // Create a document info object
            var docInfo = new ToolkitRequest.DocumentInfo(pStoredDocumentId, false);
            // Add the document info object to the list of doc Info objects
            request.DocumentList.Add(docInfo);
            //Set our output format
            request.OutputFormat = Enums.OutputFormat.JSON;
            // Set an empty json
            request.JsonFieldData = String.Empty;
            // Create a reference to our output
            JavaScriptObject docDetails = null;
            try
            {
                // Attempt to get our json from the communication manager
                docDetails = _communicationManager.GetJsonResponse();
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communication manager when trying to get document JSON.", e);
                throw;
            }
            // Done
            _Log.Debug("GetDocumentJson() completed successfully.");
            //return the results
            return docDetails;
        }


        /// <summary>
        /// This method passes the entered search criteria to the commmunications manager and
        /// returns the List of matching providers.
        /// </summary>
        /// <param name="pSearchCriteria"></param>
        /// <returns></returns>
        public List<IProviderItem> GetMatchingProviders(string pSearchCriteria)
        {
            _Log.Debug("Starting GetMatchingProviders()");

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.ProviderList);
            var request = _communicationManager.RequestBuilder.ProviderListRequest;
            request.SearchTerm = pSearchCriteria;
            request.ProviderListType = Enums.ProviderListType.FilteredProviderList;

            XmlDocument responseDoc = null;
            try
            {
                responseDoc = _communicationManager.GetXmlResponse();
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to get matching providers list DOM.", e);
                throw;
            }

            _Log.Debug("GetMatchingProviders completed successfully.");
            return DeserializeXmlProviderList(responseDoc);
        }




        public List<IProviderItem> DeserializeXmlProviderList(XmlDocument pMatchedProviderDOM)
        {
            var providers = new List<IProviderItem>();

            //Grab the matching provider nodes to get the matching provider options
            XmlNodeList providerNodes = pMatchedProviderDOM.SelectNodes("providerSearch/providers/provider");

            IProviderItem provider;

            foreach (XmlElement providerItem in providerNodes)
            {
                provider = new ProviderItem();
                provider.Id = providerItem.GetAttribute("id");
                provider.AllowESign = Convert.ToBoolean(providerItem.GetAttribute("eSigAuthority"));
                provider.DictationId = providerItem.GetAttribute("dictationId");
                provider.SearchName = providerItem.SelectSingleNode("name/search").InnerText;
                provider.DisplayName = providerItem.SelectSingleNode("name/display").InnerText;

                XmlNode metadataNode = providerItem.SelectSingleNode("properties");
                provider.MetadataString = metadataNode == null ? string.Empty : metadataNode.InnerText;
                provider.ExternalId = providerItem.GetAttribute("externalId");

                providers.Add(provider);
            }

            return providers;
        }



        /// <summary>
        /// This just retrieves a document PDF stream from the middleware communication manager
        /// </summary>
        /// <param name="pArgs"></param>
        /// <param name="pJsonFieldData"></param>
        /// <param name="pIsUpdateDocument"></param>
        /// <returns></returns>
        public Stream GetDocumentPDF(DocumentRequestEventArgs pArgs, string pJsonFieldData, bool pIsUpdateDocument)
        {
            _Log.Debug("Starting GetDocumentPDF()");

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetDocument);
            var request = _communicationManager.RequestBuilder.GetDocumentRequest;
            //Set our output type
            _communicationManager.RequestBuilder.OutputFormat = "pdf";
            //Set the stored document id (for incomplete documents this will be -1 or null)
            request.StoredDocumentId = pArgs.StoredDocumentId;
            //Set our categoryId
            request.CategoryId = pArgs.CategoryId;
            //Set our specialty id
            request.SpecialtyId = pArgs.SpecialtyId;
            //Set our DAP id
            request.DapId = pArgs.DapId;

            //If we are display an incompltedocument(either an update or front end)
            //Pass in our json data
            if (pArgs.IsIncompleteDocument || pArgs.IsUpdateDocumentRequest)
            {
                request.JsonFieldData = pJsonFieldData;
            }

            //Set our documents
            request.DocumentList = pArgs.DocumentList;

            request.OutputFormat = Enums.OutputFormat.PDF;
            request.IsUpdateDocumentRequest = pIsUpdateDocument;
            Stream mStream = null;

            try
            {
                mStream = CommunicationUtilities.GetResponseMemoryStream(_communicationManager.GetStreamResponse());
            }
            catch (System.Exception e)
            {
                _Log.Error("Error occurred in communications manager when trying to retrieve document PDF stream.", e);
                throw;
            }


            _Log.Debug("GetDocumentPDF completed successfully.");
            return mStream;
        }


        /// <summary>
        /// Retrieves a document PDF stream with the given fields' values, sent as one JSON array
        /// of the serialized fields.
        /// </summary>
        /// <param name="pArgs"></param>
        /// <param name="pFields"></param>
        /// <returns></returns>
        public Stream GetDocumentPDF(DocumentRequestEventArgs pArgs, List<ToolkitField> pFields)
        {
            _Log.Debug("Starting GetDocumentPDF() with fields");

            var serializer = new JsonFieldSerialization();
            var fieldArray = new JavaScriptArray();
            foreach (ToolkitField field in pFields)
            {
                fieldArray.Add(serializer.SerializeField(field));
            }

            Stream mStream = GetDocumentPDF(pArgs, JavaScriptConvert.SerializeObject(fieldArray), pArgs.IsUpdateDocumentRequest);

            _Log.Debug("GetDocumentPDF with fields completed successfully.");
            return mStream;
        }


        private Stream GetStoredDocumentPDF(DocumentRequestEventArgs pArgs, string pJsonFieldData, bool pIsUpdateDocument)
        {
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetStoredDocument);
            var request = _communicationManager.RequestBuilder.GetStoredDocumentRequest;
            //Set our output type
            _communicationManager.RequestBuilder.OutputFormat = "pdf";
            //Set the stored document id (for incomplete documents this will be -1 or null)
            request.StoredDocumentId = pArgs.StoredDocumentId;
            //Set our categoryId
            request.CategoryId = pArgs.CategoryId;
            //Set our specialty id
            request.SpecialtyId = pArgs.SpecialtyId;
            //Set our DAP id
            request.DapId = pArgs.DapId;
            //Pass in our json data
            request.JsonFieldData = pJsonFieldData;
            //Set our documents
            request.DocumentList = pArgs.DocumentList;

            request.OutputFormat = Enums.OutputFormat.PDF;
            request.IsUpdateDocumentRequest = pIsUpdateDocument;

            return CommunicationUtilities.GetResponseMemoryStream(_communicationManager.GetStreamResponse());
        }
        /// <summary>
        /// This method passes the elctronic signature parameters to the commmunications manager and
        /// returns whether or not the electronic signature was a success.
        /// </summary>
        /// <param name="pFieldId"></param>
        /// <param name="pUserId"></param>
        /// <param name="pUserPin"></param>
        /// <returns></returns>
        public ElectronicSignatureConfirmation VerifyElectronicSignature(int pFieldId, string pUserId, string pUserPin)
        {
            _Log.DebugFormat("Starting VerifyElectronicSignature for field id: {0}.", pFieldId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.ElectronicSignature);
            var request = _communicationManager.RequestBuilder.ElectronicSignatureRequest;

            request.UserId = pUserId;
            request.Passcode = pUserPin;

            XmlDocument responseDoc = null;

            try
            {
                responseDoc = _communicationManager.GetXmlResponse();
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to verify electronic signature.", e);
                throw;
            }

            _Log.Debug("VerifyElectronicSignature() completed successfully.");

            return new ElectronicSignatureConfirmation(responseDoc);
        }


        /// <summary>
        /// This method passes the language id to the communications manager and
        /// returns the specialty list DOM.
        /// </summary>
        /// <param name="pLocaleId"></param>
        /// <returns></returns>
        public XmlDocument GetSpecialtyListDOM(int pLocaleId)
        {
            _Log.Debug("Starting GetSpecialtyListDOM.");

            _communicationManager.RequestBuilder.ClearLocales();
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetSpecialtyList);
            _communicationManager.RequestBuilder.AddLocaleIdToRequest(pLocaleId);

            XmlDocument xmlDom = null;

            try
            {
                xmlDom = _communicationManager.GetXmlResponse();
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to retrieve specialty list DOM.", e);
                throw;
            }

            _Log.Debug("GetSpecialtyListDOM completed successfully.");

            return xmlDom;
        }

        /// <summary>
        /// This method passes the categoryId to the communications manager 
        /// for retrieval of the document list.
        /// </summary>
        /// <param name="pCategoryId"></param>
        /// <returns></returns>
        public XmlDocument GetDocumentListDOM(int pCategoryId, int pViewTypeId, int pPackageMapId)
        {
            _Log.DebugFormat("Starting GetDocumentListDOM for category id: {0}.", pCategoryId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetDocumentList);
            var request = _communicationManager.RequestBuilder.DocumentListRequest;
            request.CategoryId = pCategoryId;
            request.PackageMapId = pPackageMapId;
            request.ViewTypeId = pViewTypeId;

            XmlDocument xmlDom = null;

            try
            {
                xmlDom = _communicationManager.GetXmlResponse();
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to retrieve document list DOM.", e);
                throw;
            }

            _Log.Debug("GetDocumentListDOM completed successfully.");

            return xmlDom;
        }


        /// <summary>
        /// This method passes a favorite category id to the communications manager for
        /// adding of the favorite category.
        /// </summary>
        /// <param name="pCategoryId"></param>
        /// <returns></returns>
        public ToolkitGenericResponse AddCategoryToFavorites(int pCategoryId)
        {
            _Log.DebugFormat("Starting AddCategoryToFavorites for category id: {0}.", pCategoryId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Favorites);
            var request = _communicationManager.RequestBuilder.FavoritesRequest;
            request.FavoriteActionType = Enums.FavoriteActionType.AddCategoryToFavorites;
            request.CategoryId = pCategoryId;

            ToolkitGenericResponse response = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                response = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to add category to favorites.", e);
                throw;
            }

            _Log.Debug("AddCategoryToFavorites() completed successfully.");

            return response;
        }


        /// <summary>
        /// This method passes the package mapId and name to the communications manager for the
        /// renaming of the combination favorite.
        /// </summary>
        /// <param name="pPackageMapId"></param>
        /// <param name="pNewName"></param>
        /// <returns></returns>
        public ToolkitGenericResponse RenameCombinationFavorite(int pPackageMapId, string pNewName)
        {
            _Log.DebugFormat("Starting RenameCombinationFavorite for packageMapId: {0} and name: {1}.", pPackageMapId, pNewName);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Favorites);
            var request = _communicationManager.RequestBuilder.FavoritesRequest;

            request.FavoriteActionType = Enums.FavoriteActionType.RenameComboFavorite;
            request.PackageMapId = pPackageMapId;
            request.CombinationFavoriteName = pNewName;

            ToolkitGenericResponse response = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                response = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to rename combination favorite.", e);
                throw;
            }

            _Log.Debug("RenameCombinationFavorite() completed successfully.");

            return response;
        }


        /// <summary>
        /// This method passes parameters to the communications manager for the
        /// creation of a combination favorite.
        /// </summary>
        /// <param name="pSpecialtyId"></param>
        /// <param name="pCategoryId"></param>
        /// <param name="pNewName"></param>
        /// <param name="pComboDocumentList"></param>
        /// <returns></returns>
        public ToolkitGenericResponse CreateCombinationFavorite(int pSpecialtyId, int pCategoryId, string pNewName, List<ToolkitRequest.IDocumentInfo> pComboDocumentList)
        {
            _Log.Debug("Starting CreateCombinationFavorite().");

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Favorites);
            var request = _communicationManager.RequestBuilder.FavoritesRequest;

            request.FavoriteActionType = Enums.FavoriteActionType.CreateComboFavorite;
            request.SpecialtyId = pSpecialtyId;
            request.CategoryId = pCategoryId;
            request.CombinationFavoriteName = pNewName;
            request.DocumentList = pComboDocumentList;

            ToolkitGenericResponse response = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                response = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to create combination favorite.", e);
                throw;
            }

            _Log.Debug("CreateCombinationFavorite() completed successfully.");

            return response;
        }


        /// <summary>
        /// This method passes parameters to the communications manager for the
        /// adding or removal of a favorite document.
        /// </summary>
        /// <param name="pSpecialtyId"></param>
        /// <param name="pPackageMapId"></param>
        /// <param name="pCategoryId"></param>
        /// <param name="pDocumentId"></param>
        /// <param name="pDocumentName"></param>
        /// <param name="pDocumentType"></param>
        /// <param name="pActionType"></param>
        /// <returns></returns>
        public ToolkitGenericResponse AddRemoveFavorite(int pSpecialtyId, int pPackageMapId, int pCategoryId, int pDocumentId, string pDocumentName, int pDocumentType, Enums.FavoriteActionType pActionType)
        {
            _Log.Debug("Starting AddRemoveFavorite().");

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Favorites);
            var request = _communicationManager.RequestBuilder.FavoritesRequest;
            request.Reset();

            request.FavoriteActionType = pActionType;
            request.SpecialtyId = pSpecialtyId;
            request.PackageId = -1;
            request.PackageMapId = pPackageMapId;
            request.CategoryId = pCategoryId;
            request.AddDocumentIdToRequest(pDocumentId, pDocumentName, string.Empty, pDocumentType, false, pCategoryId);

            ToolkitGenericResponse response = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                response = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to add or remove favorite.", e);
                throw;
            }

            _Log.Debug("AddRemoveFavorite completed successfully.");

            return response;
        }



        /// <summary>
        /// This calls the archive from the communcations manager
        /// </summary>
        /// <param name="pStoredDocumentId"></param>
        /// <returns></returns>
        public ToolkitGenericResponse ArchiveDocument(int pStoredDocumentId)
        {

            _Log.DebugFormat("Starting ArchiveDocument for stored document id: {0}.", pStoredDocumentId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.DocumentStatus);
            var request = _communicationManager.RequestBuilder.DocumentStatusRequest;
            request.StoredDocumentId = pStoredDocumentId;
            request.DocumentIsActive = false;

            ToolkitGenericResponse toolkitResponse = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                toolkitResponse = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying archive a document.", e);
                throw;
            }

            _Log.Debug("ArchiveDocument() completed successfully.");
            return toolkitResponse;
        }



        /// <summary>
        /// This method passes parameters to the communications manager for the
        /// setting of a document in a combination favorite to possible.
        /// </summary>
        /// <param name="pPackageMapId"></param>
        /// <param name="pDocumentId"></param>
        /// <param name="pDocumentName"></param>
        /// <param name="pDocumentType"></param>
        /// <param name="pPossibleStatus"></param>
        /// <param name="pCategoryId"></param>
        /// <returns></returns>
        public ToolkitGenericResponse SetFavoritePossibleStatus(int pPackageMapId, int pDocumentId, string pDocumentName, int pDocumentType, bool pPossibleStatus, int pCategoryId)
        {
            _Log.Debug("Starting SetFavoritePossibleStatus().");

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Favorites);
            var request = _communicationManager.RequestBuilder.FavoritesRequest;

            request.FavoriteActionType = Enums.FavoriteActionType.UpdateFavoriteStatus;
            request.PackageMapId = pPackageMapId;
            request.AddDocumentIdToRequest(pDocumentId, pDocumentName, "", pDocumentType, pPossibleStatus, pCategoryId);
            request.CategoryId = pCategoryId;

            ToolkitGenericResponse response = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                response = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (System.Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to combo favorites possible status.", e);
                throw;
            }

            _Log.Debug("SetFavoritePossibleStatus() completed successfully.");

            return response;
        }

        /// <summary>
        /// This method passes the parameters to the communications manager for the
        /// removal of a document from a combination favorite.
        /// </summary>
        /// <param name="pSpecialtyId"></param>
        /// <param name="pPackageMapId"></param>
        /// <param name="pCategoryId"></param>
        /// <param name="pDocumentId"></param>
        /// <param name="pDocumentName"></param>
        /// <param name="pDocumentType"></param>
        /// <returns></returns>
        public ToolkitGenericResponse RemoveDocumentFromCombinationFavorite(int pSpecialtyId, int pPackageMapId, int pCategoryId, int pDocumentId, string pDocumentName, int pDocumentType)
        {
            _Log.Debug("Starting RemoveDocumentFromCombinationFavorite().");

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Favorites);
            var request = _communicationManager.RequestBuilder.FavoritesRequest;

            request.FavoriteActionType = Enums.FavoriteActionType.RemoveFromComboFavorite;
            request.SpecialtyId = pSpecialtyId;
            request.PackageId = -1;
            request.PackageMapId = pPackageMapId;
            request.CategoryId = pCategoryId;
            request.AddDocumentIdToRequest(pDocumentId, pDocumentName, string.Empty, pDocumentType, false, pCategoryId);

            ToolkitGenericResponse response = null;

            try
            {
                XmlDocument responseDoc = _communicationManager.GetXmlResponse();
                response = CommunicationUtilities.GetGenericResponse(responseDoc);
            }
            catch (Exception e)
            {
                _Log.Error("Exception occurred in communications manager when trying to remove document from combination favorites.", e);
                throw;
            }

            _Log.Debug("RemoveDocumentFromCombinationFavorite completed successfully.");

            return response;
        }

        /// <summary>
        /// This will return a preview image of a document
        /// </summary>
        /// <param name="pStoredDocumentId"></param>
        /// <param name="pCategoryId"></param>
        /// <param name="pSpecialtyId"></param>
        /// <returns></returns>
        public MemoryStream GetPreviewDocument(int pStoredDocumentId, int pCategoryId, int pSpecialtyId)
        {
            _Log.DebugFormat("Starting GetPreviewDocument for stored document id: {0}.", pStoredDocumentId);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.GetStoredDocument);

            var request = _communicationManager.RequestBuilder.GetStoredDocumentRequest;
            request.StoredDocumentId = pStoredDocumentId;
            request.CategoryId = pCategoryId;
            request.SpecialtyId = pSpecialtyId;
            request.DapId = -1;
            request.OutputFormat = Enums.OutputFormat.PDF;

            MemoryStream mStream = null;
            try
            {
                mStream = CommunicationUtilities.GetResponseMemoryStream(_communicationManager.GetStreamResponse());
            }
            catch (System.Exception e)
            {
                _Log.Error("Error occurred in communications manager when trying to retrieve preview pdf document.", e);
                throw;
            }

            _Log.Debug("GetPreviewDocument() completed successfully.");

            return mStream;
        }

        /// <summary>
        /// This method calls the communications manager to log the signature as cleared
        /// </summary>
        /// <param name="fieldId"></param>
        /// <param name="clearTime"></param>
        /// <param name="docMetadata"></param>
        public void AuditSignatureCleared(string fieldId, DateTime clearTime, DocumentInstanceInfo docMetadata)
        {
            var requestMessage = "Sending audit information for clear signature on field Id: " + fieldId;
            _Log.Info(requestMessage);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Audit);


            var auditRequest = _communicationManager.RequestBuilder.AuditRequest;
            auditRequest.AuditActionRequestType = Enums.AuditActionRequestType.SignatureCleared;
            auditRequest.ActionTimestamp = clearTime;
            auditRequest.DocumentMetadataJson = docMetadata.ToJsonString();
            auditRequest.FieldId = fieldId;
            auditRequest.SignerName = string.Empty;

            // create our struct to send to the communications manager
            var requestState = new AsyncRequestState();
            // Set the request object message property to our request string
            requestState.RequestMessage = requestMessage;
            // Set the request object request type to Other
            requestState.RequestType = (int)Enums.RequestType.Other;
            // Set the request object request subtype to ClearSignature
            requestState.RequestSubType = (int)Enums.OtherSubType.ClearSignature;

            try
            {
                _communicationManager.FireAndForget(requestState);
            }
                //Log but do not throw
            catch (Exception ex)
            {
                _Log.Warn("Server reported an error.", ex);
            }

            _Log.Debug("AuditSignatureCleared completed successfully.");

        }


        /// <summary>
        /// This calls the communications manager to log the document signature compelted
        /// </summary>
        /// <param name="fieldId"></param>
        /// <param name="signerName"> </param>
        /// <param name="saveTime"></param>
        /// <param name="docMetadata"></param>
        public void AuditSignatureCompleted(string fieldId, string signerName, DateTime saveTime, DocumentInstanceInfo docMetadata)
        {
            var requestMessage = "Sending audit information for save signature on field Id: " + fieldId;
            _Log.Info(requestMessage);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.Audit);

            var auditRequest = _communicationManager.RequestBuilder.AuditRequest;
            auditRequest.AuditActionRequestType = Enums.AuditActionRequestType.SignatureSaved;
            auditRequest.ActionTimestamp = saveTime;
            auditRequest.DocumentMetadataJson = docMetadata.ToJsonString();
            auditRequest.FieldId = fieldId;
            auditRequest.SignerName = signerName;

            // create our struct to send to the communications manager
            var requestState = new AsyncRequestState();
            // Set the request object message property to our request string
            requestState.RequestMessage = requestMessage;
            // Set the request object request type to Other
            requestState.RequestType = (int)Enums.RequestType.Other;
            // Set the request object request subtype to CompleteSignature
            requestState.RequestSubType = (int)Enums.OtherSubType.CompleteSignature;

            try
            {
                _communicationManager.FireAndForget(requestState);
                _Log.Debug("AuditSignatureCompleted completed successfully.");
            }
            //Log but do not throw
            catch (Exception ex)
            {
                _Log.Warn("Server reported an error.", ex);
            }

        }



        /// <summary>
        /// This will ckeck with the server and see if it is online
        /// </summary>
        /// <returns></returns>
        public bool GetServerOnlineStatus()
        {
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.UploadOfflineRequest);
            _communicationManager.RequestBuilder.AddLocaleIdToRequest(1);
            var request = _communicationManager.RequestBuilder.UploadOfflineRequest;
            request.OfflineRequestType = Common.Enumerations.UploadOfflineRequestType.ServerStatus;
            request.OutputFormat = Enums.OutputFormat.Xml;

            var strResponse = _communicationManager.GetStringResponse();

            if (strResponse.Equals("200")) return true;

            return false;
        }




        /// <summary>
        /// This passes the offline document to the communications manager to be sent to the server.
        /// </summary>
        /// <param name="pDocToSaveString"></param>
        /// <param name="pHl7Id"></param>
        /// <returns></returns>
        public string SendOfflineDocumentToServer(string pDocToSaveString, int pHl7Id)
        {
            _Log.Debug("Starting SendOfflineDocumentToServer.");
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(pDocToSaveString);

            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.UploadOfflineRequest);
            var request = _communicationManager.RequestBuilder.UploadOfflineRequest;
            request.OutputFormat = Enums.OutputFormat.Xml;
            request.OfflineRequestType = Common.Enumerations.UploadOfflineRequestType.UploadOfflineDocument;
            request.DocumentToSave = xmlDoc;
            request.IsUpdateDocumentRequest = false;
            request.StoredDocumentId = -1;

            _communicationManager.Context.PatientId = System.Convert.ToString(pHl7Id);


            var responseDoc = _communicationManager.GetXmlResponse();
            var saveDocumentResponse = new ToolkitGenericResponse(responseDoc, "//iMedStoredDocument[@storedXmlDocumentId]");

            var saveDocResponse = string.Empty;
            if (!saveDocumentResponse.IsSuccess)
            {
                saveDocResponse = "Server Message: " + saveDocumentResponse.ErrorMessage;
            }

            _Log.Debug("SendOfflineDocumentToServer completed successfully.");
            return saveDocResponse;
        }

        /// <summary>
        /// This passes the list of offline patients to the communications manager to be sent to the server.
        /// </summary>
        /// <param name="pPatientList"></param>
        /// <returns></returns>
        public JavaScriptObject SendPatientListToServer(JavaScriptObject pPatientList)
        {
            _Log.Debug("Starting SendPatientListToServer.");
            _communicationManager.RequestBuilder.SetCurrentAction(Enums.RequestActionType.UploadOfflineRequest);
            var request = _communicationManager.RequestBuilder.UploadOfflineRequest;
            request.OutputFormat = Enums.OutputFormat.JSON;

            _communicationManager.Context.OutputFormat = "Xml";
            _communicationManager.Context.ProviderName = String.Empty;
            request.OfflinePatients = pPatientList;
            request.OfflineRequestType = Common.Enumerations.UploadOfflineRequestType.UploadPatientInfo;

            _Log.Debug("SendPatientListToServer() completed successfully.");
            return _communicationManager.GetJsonResponse();
        }


        public ICommunicationManager CommunicationManager
        {
            get { return _communicationManager; }
            set { _communicationManager = value; }
        }

       
        #endregion
    }
}
