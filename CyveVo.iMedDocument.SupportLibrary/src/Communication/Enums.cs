/*
 * Defines the fixed numeric codes that request objects store and send to the server: action types,
 * audit events, list kinds, favorites actions and output formats, plus groups of proxy, cipher,
 * hash and HTTP method codes. Each enum is nested in Enums, so callers write
 * Enums.RequestActionType.Audit and so on. AuditRequest, for one, sends its audit type as an
 * integer, so the numbers, not the names, are what must stay stable.
 */
namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// Enums has no members of its own. It only groups the nested enum types under one name.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// These numbers are what the server receives, so renumbering a member changes the meaning
        /// of every request that uses it.
        /// </summary>
        public enum AuditActionRequestType
        {
            /// <summary>
            /// A new AuditRequest holds 0, which names neither member, until AuditActionRequestType
            /// is set or Reset puts SignatureCleared in place.
            /// </summary>
            SignatureSaved                              = 327,
            SignatureCleared                            = 328
        }

        /// <summary>
        /// Kind of fire-and-forget request, carried in AsyncRequestState.RequestType.
        /// </summary>
        public enum RequestType
        {
            /// <summary>
            /// Other is the only member and is 0, so an unset RequestType field already reads as
            /// Other.
            /// </summary>
            Other                                       = 0
        }

        /// <summary>
        /// Subtype of an Other request, carried in AsyncRequestState.RequestSubType.
        /// </summary>
        public enum OtherSubType
        {
            /// <summary>
            /// ClearSignature is 0, so an unassigned subtype reads as ClearSignature rather than
            /// CompleteSignature.
            /// </summary>
            ClearSignature                              = 0,
            CompleteSignature                           = 1
        }

        public enum ProxyServerType
        {
            /// <summary>
            /// None is 0, the value an unassigned field of this type holds.
            /// </summary>
            None                                        = 0,
            CERN                                        = 1,
            Tunnel                                      = 2
        }

        public enum CipherType
        {
            /// <summary>
            /// No member is 0, so the default value of a field of this type matches no named
            /// cipher.
            /// </summary>
            TypeRC4                                     = 1,
            TypeRC2                                     = 2,
            TypeDES                                     = 3,
            Type3DES                                    = 4,
            Type3DES112                                 = 5,
            TypeBasicEncoding                           = 6
        }

        /// <summary>
        /// Sent as favoritesActionTypeId by integer value. AddToFavorites is 0, which is also what
        /// an unassigned field holds.
        /// </summary>
        public enum FavoriteActionType
        {
            AddToFavorites                              = 0,
            RemoveFromFavorites                         = 1,
            AddToComboFavorite                          = 2,
            RemoveFromComboFavorite                     = 3,
            RemoveComboFavorite                         = 4,
            GetFavoritesList                            = 5,
            RenameComboFavorite                         = 6,
            AddCategoryToFavorites                      = 7,
            UpdateFavoriteStatus                        = 8,
            CreateComboFavorite                         = 9
        }

        public enum HashType
        {
            /// <summary>
            /// As with CipherType, numbering starts at 1, and 0 matches no member.
            /// </summary>
            MD5                                         = 1,
            MD4                                         = 2,
            MD2                                         = 3,
            SHA                                         = 4
        }

        public enum HttpMethod
        {
            None                                        = 0,
            Get                                         = 1,
            Head                                        = 2,
            Post                                        = 3,
            Put                                         = 4,
            Delete                                      = 5,
            Options                                     = 6
        }

        public enum OutputFormat
        {
            /// <summary>
            /// Xml is 0, so it is the format of any unassigned field of this type.
            /// </summary>
            Xml                                         = 0,
            Html                                        = 1,
            PDF                                         = 2,
            TIF                                         = 3,
            JSON                                        = 4
        }

        public enum ProviderListType
        {
            /// <summary>
            /// ProviderListRequest sets ProviderList (3) in its constructor rather than relying on
            /// the default of 0, which is OrganizationUnitList. Its Reset leaves the value
            /// unchanged.
            /// </summary>
            OrganizationUnitList                        = 0,
            OrganizationUnitForProvider                 = 1,
            ProviderByOrganizationUnit                  = 2,
            ProviderList                                = 3,
            FilteredProviderList                        = 4
        }

        /// <summary>
        /// The numbers have gaps (15 to 20, and 22) and are fixed rather than positional. A new
        /// member must not reuse a number already taken.
        /// </summary>
        public enum RequestActionType
        {
            /// <summary>
            /// Each request class assigns one member to _actionType in its constructor, for example
            /// Audit in AuditRequest, GetDocument in GetDocumentRequest and ProviderList in
            /// ProviderListRequest.
            /// </summary>
            GetSpecialtyList                            = 0,
            GetCategoryList                             = 1,
            GetDocumentList                             = 2,
            GetDocument                                 = 3,
            StoreDocument                               = 4,
            SaveDocument                                = 5,
            CompileDocument                             = 6,
            Favorites                                   = 7,
            ElectronicSignature                         = 8,
            Audit                                       = 9,
            DocumentStatus                              = 10,
            ProviderList                                = 11,
            SaveDocumentCustomizations                  = 12,
            SendErrorInfo                               = 13,
            PatientSearch                               = 14,
            UploadOfflineRequest                        = 21,
            GetStoredDocument                           = 23
        }

        /// <summary>
        /// SpecialtyListRequest sends these as integers, so the numbers must match the server's
        /// list types.
        /// </summary>
        public enum SpecialtyListType
        {
            /// <summary>
            /// AllDocuments is 0, the value of an unset field of this type.
            /// </summary>
            AllDocuments                                = 0,
            PatientDocuments                            = 1,
            Favorites                                   = 2,
            DocumentLibrary                             = 3
        }        
    }
}
