/*
 * Declares what a toolkit helper must provide: audit entries for signature fields, storing and
 * saving XML documents, and fetching documents as an XML DOM, a JSON object, a PDF stream or a
 * preview stream. It also covers provider search, electronic signature checks, and favorites and
 * combination favorites. Favorite and archive operations return a ToolkitGenericResponse.
 * Implementations expose a settable CommunicationManager.
 */
using CyveVo.iMedDocument.SupportLibrary.Communication.ToolkitRequestActions;
using System.Xml;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public interface IToolkitHelper
    {         

        void AuditSignatureCleared(string fieldId, System.DateTime clearTime, CyveVo.iMedDocument.SupportLibrary.UI.DocumentInstanceInfo docMetadata);
        void AuditSignatureCompleted(string fieldId, string signerName, System.DateTime saveTime, CyveVo.iMedDocument.SupportLibrary.UI.DocumentInstanceInfo docMetadata);
        /// <summary>
        /// Store and save share one signature: the XML document, a stored document id and a flag
        /// saying whether an existing document is updated; each returns an XmlDocument.
        /// </summary>
        XmlDocument StoreDocument(XmlDocument pDocToStore, int pStoredDocumentId, bool pIsUpdateDocument);
        XmlDocument SaveDocument(XmlDocument pDocToSave, int pStoredDocumentId, bool pIsUpdateDocument);        
        XmlDocument GetDocumentDOM(DocumentRequestEventArgs args);
        XmlDocument GetStoredDocumentDOM(DocumentRequestEventArgs args);
        /// <summary>
        /// This overload builds JSON from a list of document descriptors plus a DAP id; the next
        /// one builds it from a single stored document id.
        /// </summary>
        JavaScriptObject GetDocumentJson(List<ToolkitRequest.IDocumentInfo> pDocList, int pDapId, int pCategoryId, int pSpecialtyId, bool pIsUpdateDocument);
        JavaScriptObject GetDocumentJson(int pStoredDocumentId, int pCategoryId, int pSpecialtyId);
        List<IProviderItem> GetMatchingProviders(string pSearchCriteria);
        /// <summary>
        /// This overload takes field data already serialized as a JSON string; the next one takes
        /// typed ToolkitField objects.
        /// </summary>
        Stream GetDocumentPDF(DocumentRequestEventArgs pArgs, string pJsonFieldData, bool pIsUpdateDocument);
        Stream GetDocumentPDF(DocumentRequestEventArgs pArgs, System.Collections.Generic.List<CyveVo.iMedDocument.SupportLibrary.UI.ToolkitField> pFields);
        /// <summary>
        /// Returns the same IProviderItem list type as GetMatchingProviders, built from an XML
        /// provider DOM.
        /// </summary>
        List<IProviderItem> DeserializeXmlProviderList(XmlDocument pMatchedProviderDOM);

        // Support for electronic signature
        ElectronicSignatureConfirmation VerifyElectronicSignature(int pFieldId, string pUserId, string pUserPin);

        ToolkitGenericResponse AddCategoryToFavorites(int pCategoryId);
        /// <summary>
        /// A single entry point for both adding and removing a favorite; pActionType decides which.
        /// </summary>
        ToolkitGenericResponse AddRemoveFavorite(int pSpecialtyId, int pPackageMapId, int pCategoryId, int pDocumentId, string pDocumentName, int pDocumentType, Enums.FavoriteActionType pActionType);
        ToolkitGenericResponse ArchiveDocument(int pStoredDocumentId);
        ToolkitGenericResponse CreateCombinationFavorite(int pSpecialtyId, int pCategoryId, string pNewName, List<ToolkitRequest.IDocumentInfo> pComboDocumentList);
        XmlDocument GetDocumentListDOM(int pCategoryId, int pViewTypeId, int pPackageMapId);
        MemoryStream GetPreviewDocument(int pStoredDocumentId, int pCategoryId, int pSpecialtyId);
        XmlDocument GetSpecialtyListDOM(int pLocaleId);
        ToolkitGenericResponse RemoveDocumentFromCombinationFavorite(int pSpecialtyId, int pPackageMapId, int pCategoryId, int pDocumentId, string pDocumentName, int pDocumentType);
        ToolkitGenericResponse RenameCombinationFavorite(int pPackageMapId, string pNewName);
        ToolkitGenericResponse SetFavoritePossibleStatus(int pPackageMapId, int pDocumentId, string pDocumentName, int pDocumentType, bool pPossibleStatus, int pCategoryId);

        ICommunicationManager CommunicationManager { get; set; }

    }
}
