// Part of the toolkit server stand-in (see Server.cs): its state, seeded from the data file and
// kept in memory, and the answer to each kind of toolkit request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace ToolkitServer
{
    public class Reply
    {
        public string ContentType;
        public byte[] Body;

        public static Reply Text(string pText, string pContentType)
        {
            return new Reply { ContentType = pContentType, Body = Encoding.UTF8.GetBytes(pText) };
        }

        public static Reply Xml(XNode pXml)
        {
            return Text(pXml.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
        }

        public string BodyText
        {
            get { return Encoding.UTF8.GetString(Body); }
        }
    }

    public class StoredDocument
    {
        public int Id;
        public string Xml;
        public string PatientId;
        public int CategoryId;
        public bool Archived;
        public DateTime LastModified;
        public string Name;
        public int DocumentId;
    }

    public class Combination
    {
        public int PackageMapId;
        public string Name;
        public int SpecialtyId;
        public int CategoryId;
        public readonly List<DocumentReference> Documents = new List<DocumentReference>();
    }

    public class UserFavorites
    {
        public readonly List<int> Categories = new List<int>();
        public readonly List<int> Documents = new List<int>();
        public readonly List<Combination> Combinations = new List<Combination>();
    }

    public class ToolkitState
    {
        // Request types, as Enums.RequestActionType numbers them.
        private const int GET_SPECIALTY_LIST = 0, GET_DOCUMENT_LIST = 2, GET_DOCUMENT = 3, STORE_DOCUMENT = 4, SAVE_DOCUMENT = 5,
            FAVORITES = 7, ELECTRONIC_SIGNATURE = 8, AUDIT = 9, DOCUMENT_STATUS = 10, PROVIDER_LIST = 11,
            SAVE_DOCUMENT_CUSTOMIZATIONS = 12, SEND_ERROR_INFO = 13, UPLOAD_OFFLINE_REQUEST = 21, GET_STORED_DOCUMENT = 23;

        // Category ids of a patient's stored documents, as PatientDocumentCategory numbers them.
        public const int COMPLETE_CATEGORY = 0, INCOMPLETE_CATEGORY = 1;

        // View type ids, as AdapterViewItem.AdapterViewItemType numbers them.
        public const int FAVORITES_VIEW = 0, SAVED_VIEW = 1, BROWSE_VIEW = 2;

        // Specialty list types, as Enums.SpecialtyListType numbers them.
        private const int PATIENT_DOCUMENTS_LIST = 1, FAVORITES_LIST = 2;

        // Offline request types, as UploadOfflineRequestType numbers them.
        private const int SERVER_STATUS = 0, UPLOAD_OFFLINE_DOCUMENT = 1, UPLOAD_PATIENT_INFO = 2;

        private const string LAST_MODIFIED_FORMAT = "yyyy/MM/dd HH:mm:ss";

        private readonly object _lock = new object();
        private readonly XmlDocument _data = new XmlDocument();
        private readonly Dictionary<int, StoredDocument> _stored = new Dictionary<int, StoredDocument>();
        private readonly Dictionary<string, UserFavorites> _favorites = new Dictionary<string, UserFavorites>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private readonly List<ToolkitCall> _records = new List<ToolkitCall>();
        private int _nextStoredId = 1;
        private int _nextPackageMapId = 1;

        public ToolkitState(string pDataFile)
        {
            _data.Load(pDataFile);
            foreach (XmlElement user in _data.SelectNodes("/toolkitData/favorites/user"))
            {
                UserFavorites favorites = FavoritesOf(user.GetAttribute("id"));
                foreach (XmlElement category in user.SelectNodes("category"))
                {
                    favorites.Categories.Add(int.Parse(category.GetAttribute("id")));
                }
                foreach (XmlElement document in user.SelectNodes("document"))
                {
                    favorites.Documents.Add(int.Parse(document.GetAttribute("id")));
                }
                foreach (XmlElement element in user.SelectNodes("combination"))
                {
                    Combination combination = new Combination
                    {
                        PackageMapId = int.Parse(element.GetAttribute("packageMapId")),
                        Name = element.GetAttribute("name"),
                        SpecialtyId = int.Parse(element.GetAttribute("specialtyId")),
                        CategoryId = int.Parse(element.GetAttribute("categoryId"))
                    };
                    foreach (XmlElement document in element.SelectNodes("document"))
                    {
                        combination.Documents.Add(new DocumentReference { Id = int.Parse(document.GetAttribute("id")), Possible = FieldJson.IsTrue(document.GetAttribute("possible")) });
                    }
                    favorites.Combinations.Add(combination);
                    _nextPackageMapId = Math.Max(_nextPackageMapId, combination.PackageMapId + 1);
                }
            }
        }

        /// <summary>
        /// The audits, error reports and customizations received, oldest first.
        /// </summary>
        public List<ToolkitCall> Records
        {
            get { lock (_lock) { return new List<ToolkitCall>(_records); } }
        }

        public Reply Handle(ToolkitCall pCall)
        {
            lock (_lock)
            {
                switch (pCall.Type)
                {
                    case GET_SPECIALTY_LIST: return SpecialtyList(pCall);
                    case GET_DOCUMENT_LIST: return DocumentList(pCall);
                    case GET_DOCUMENT: return GetDocument(pCall);
                    case STORE_DOCUMENT: return Store(pCall, COMPLETE_CATEGORY);
                    case SAVE_DOCUMENT: return Store(pCall, INCOMPLETE_CATEGORY);
                    case FAVORITES: return Favorites(pCall);
                    case ELECTRONIC_SIGNATURE: return ElectronicSignature(pCall);
                    case DOCUMENT_STATUS: return DocumentStatus(pCall);
                    case PROVIDER_LIST: return ProviderList(pCall);
                    case GET_STORED_DOCUMENT: return GetStoredDocument(pCall);
                    case UPLOAD_OFFLINE_REQUEST: return UploadOffline(pCall);
                    case AUDIT:
                        Console.WriteLine("Audit {0}: field {1}, signer \"{2}\", user {3}", pCall.Get("auditActionType"), pCall.Get("fieldId"), pCall.Get("signerName"), pCall.UserName);
                        _records.Add(pCall);
                        return Success(pCall, "Recorded.");
                    case SEND_ERROR_INFO:
                    case SAVE_DOCUMENT_CUSTOMIZATIONS:
                        _records.Add(pCall);
                        return Success(pCall, "Recorded.");
                    default:
                        return Error("Request", "UnknownRequestType", "Unknown request type " + pCall.Get("type") + ".");
                }
            }
        }

        #region Documents

        private Reply Store(ToolkitCall pCall, int pCategoryId)
        {
            string xml = Encoding.UTF8.GetString(Convert.FromBase64String(pCall.Get("iMedStoredDocument")));
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);

            int id = pCall.GetInt("storedXmlDocumentId", -1);
            if (!pCall.GetBool("isUpdateDocument") || id < 0)
            {
                id = _nextStoredId++;
            }
            XmlElement reference = (XmlElement)document.SelectSingleNode("//references/document");
            _stored[id] = new StoredDocument
            {
                Id = id,
                Xml = xml,
                PatientId = pCall.Get("PatientId"),
                CategoryId = pCategoryId,
                LastModified = DateTime.Now,
                Name = DocumentName(document),
                DocumentId = reference == null ? -1 : int.Parse(reference.GetAttribute("id"))
            };
            _nextStoredId = Math.Max(_nextStoredId, id + 1);
            return StoredDocumentReply(_stored[id]);
        }

        private static Reply StoredDocumentReply(StoredDocument pStored)
        {
            return Reply.Xml(new XElement("iMedStoredDocument", new XAttribute("storedXmlDocumentId", pStored.Id),
                Convert.ToBase64String(Encoding.UTF8.GetBytes(pStored.Xml))));
        }

        private Reply GetStoredDocument(ToolkitCall pCall)
        {
            StoredDocument stored;
            if (!_stored.TryGetValue(pCall.GetInt("storedDocumentId", -1), out stored))
            {
                return Error("GetStoredDocument", "DocumentNotFound", "There is no stored document " + pCall.Get("storedDocumentId") + ".");
            }
            if (pCall.OutputFormat == "PDF")
            {
                return Pdf(stored.Name, pCall, stored);
            }
            if (pCall.GetBool("isUpdateDocumentRequest"))
            {
                return Reply.Text(stored.Xml, "text/xml; charset=utf-8");
            }
            return StoredDocumentReply(stored);
        }

        private Reply GetDocument(ToolkitCall pCall)
        {
            XmlDocument document;
            StoredDocument stored;
            int storedId = pCall.GetInt("storedDocumentId", -1);
            if (_stored.TryGetValue(storedId, out stored))
            {
                document = new XmlDocument();
                document.LoadXml(stored.Xml);
            }
            else if (storedId > -1)
            {
                return Error("GetDocument", "DocumentNotFound", "There is no stored document " + storedId + ".");
            }
            else
            {
                Reply error;
                document = Compile(pCall, out error);
                if (document == null)
                {
                    return error;
                }
            }

            switch (pCall.OutputFormat)
            {
                case "PDF":
                    return Pdf(DocumentName(document), pCall, stored);
                case "JSON":
                    JArray locales = new JArray();
                    foreach (XmlElement locale in document.SelectNodes("//locales/locale"))
                    {
                        locales.Add(int.Parse(locale.GetAttribute("id")));
                    }
                    JArray fields = new JArray();
                    foreach (XmlElement field in document.SelectNodes("//fields/field"))
                    {
                        fields.Add(FieldJson.Convert(field));
                    }
                    JObject json = new JObject { { "name", DocumentName(document) }, { "locales", locales }, { "fields", fields } };
                    return Reply.Text(json.ToString(Newtonsoft.Json.Formatting.None), "application/json");
                default:
                    return Reply.Text(document.OuterXml, "text/xml; charset=utf-8");
            }
        }

        /// <summary>
        /// Compiles the templates of the referenced documents into one document. A reference that
        /// several templates of different activity profiles match, with no profile chosen, gives
        /// the multiple DAP error instead.
        /// </summary>
        private XmlDocument Compile(ToolkitCall pCall, out Reply pError)
        {
            pError = null;
            int dapId = pCall.GetInt("dapId", -1);
            List<XmlElement> chosen = new List<XmlElement>();
            List<XmlElement> conflicting = new List<XmlElement>();
            foreach (DocumentReference reference in pCall.Documents)
            {
                List<XmlElement> matches = Templates().Where(t => TemplateDocumentId(t) == reference.Id &&
                    (dapId <= 0 || Dap(t) == 0 || Dap(t) == dapId)).ToList();
                if (matches.Count == 0)
                {
                    pError = Error("GetDocument", "DocumentNotFound", "There is no template for document " + reference.Id + ".");
                    return null;
                }
                if (matches.Select(Dap).Distinct().Count() > 1)
                {
                    conflicting.AddRange(matches);
                }
                else
                {
                    chosen.Add(matches[0]);
                }
            }
            if (conflicting.Count > 0)
            {
                pError = MultipleDaps(conflicting);
                return null;
            }
            if (chosen.Count == 0)
            {
                pError = Error("GetDocument", "DocumentNotFound", "The request names no document.");
                return null;
            }

            XElement locales = new XElement("locales");
            foreach (int locale in chosen.SelectMany(t => t.SelectNodes("locales/locale").Cast<XmlElement>()).Select(l => int.Parse(l.GetAttribute("id"))).Distinct())
            {
                locales.Add(new XElement("locale", new XAttribute("id", locale)));
            }
            XElement references = new XElement("references", new XAttribute("categoryId", pCall.GetInt("categoryId", TemplateCategoryId(chosen[0]))));
            XElement fields = new XElement("fields");
            foreach (XmlElement template in chosen)
            {
                int categoryId = TemplateCategoryId(template);
                references.Add(new XElement("document",
                    new XAttribute("id", TemplateDocumentId(template)),
                    new XAttribute("type", template.GetAttribute("type")),
                    new XAttribute("possible", pCall.Documents.First(d => d.Id == TemplateDocumentId(template)).Possible),
                    new XAttribute("categoryId", categoryId),
                    new XAttribute("specialtyId", SpecialtyIdOf(categoryId)),
                    new XElement("name", template.GetAttribute("name"))));
                foreach (XmlElement field in template.SelectNodes("fields/field"))
                {
                    fields.Add(XElement.Parse(field.OuterXml));
                }
            }

            XmlDocument compiled = new XmlDocument();
            compiled.LoadXml(new XElement("compiledDocument", new XAttribute("version", "200809"), locales, references, fields).ToString());
            return compiled;
        }

        private Reply MultipleDaps(List<XmlElement> pTemplates)
        {
            XElement profiles = new XElement("documentActivityProfiles");
            foreach (XmlElement template in pTemplates)
            {
                XmlElement dap = (XmlElement)_data.SelectSingleNode("/toolkitData/daps/dap[@id='" + Dap(template) + "']");
                XmlElement category = Category(TemplateCategoryId(template));
                XmlElement specialty = (XmlElement)category.ParentNode;
                profiles.Add(new XElement("documentActivityProfile", new XAttribute("id", Dap(template)),
                    new XElement("category", new XAttribute("categoryId", category.GetAttribute("id")), category.GetAttribute("name")),
                    new XElement("specialty", new XAttribute("specialtyId", specialty.GetAttribute("id")), specialty.GetAttribute("name")),
                    new XElement("name", dap.GetAttribute("name")),
                    new XElement("description", dap.GetAttribute("description")),
                    new XElement("parent", dap.GetAttribute("parent"))));
            }
            return Reply.Xml(new XElement("request",
                new XAttribute("type", "GetDocument.MultipleDAPsApply"), new XAttribute("errorType", "MultipleDAPs"), new XAttribute("status", "error"),
                new XElement("message", new XElement("documentDAPList", new XAttribute("dapAssignmentLevel", "document"), profiles))));
        }

        /// <summary>
        /// A stand-in for rendering: a one-page PDF listing the document's name and the field
        /// values the request carried in jsonFieldData, else those of the stored document.
        /// </summary>
        private static Reply Pdf(string pName, ToolkitCall pCall, StoredDocument pStored)
        {
            List<string> lines = new List<string> { pName };
            string fieldData = pCall.Get("jsonFieldData");
            JArray fields = fieldData.Length > 0 ? JArray.Parse(fieldData) : null;
            if (fields == null && pStored != null)
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(pStored.Xml);
                fields = new JArray(document.SelectNodes("//fields/field").Cast<XmlElement>().Select(FieldJson.Convert));
            }
            if (fields != null)
            {
                foreach (JObject field in fields)
                {
                    IEnumerable<string> values = ((JArray)field["values"] ?? new JArray()).Select(v => (string)v["text"]).Where(v => !string.IsNullOrEmpty(v));
                    lines.Add(field["name"] + ": " + string.Join(" / ", values));
                }
            }
            return new Reply { ContentType = "application/pdf", Body = MinimalPdf.Create(lines) };
        }

        private Reply DocumentStatus(ToolkitCall pCall)
        {
            StoredDocument stored;
            if (!_stored.TryGetValue(pCall.GetInt("storedDocumentId", -1), out stored))
            {
                return Error("DocumentStatus", "DocumentNotFound", "There is no stored document " + pCall.Get("storedDocumentId") + ".");
            }
            stored.Archived = !pCall.GetBool("documentState");
            return Success(pCall, stored.Archived ? "Document archived." : "Document restored.");
        }

        private static string DocumentName(XmlDocument pDocument)
        {
            XmlNodeList names = pDocument.SelectNodes("//references/document/name");
            return names.Count == 0 ? pDocument.DocumentElement.Name : string.Join(", ", names.Cast<XmlNode>().Select(n => n.InnerText));
        }

        #endregion

        #region Lists

        private Reply SpecialtyList(ToolkitCall pCall)
        {
            int listType = pCall.GetInt("specialtyListType", 0);
            XElement list = new XElement("specialtyList", new XAttribute("specialtyListType", listType));
            if (listType == PATIENT_DOCUMENTS_LIST)
            {
                if (pCall.GetBool("addPatientNameToResponse"))
                {
                    list.Add(new XAttribute("patientName", pCall.Get("PatientName")));
                }
                list.Add(Node("PAT", string.Empty, "Patient Documents", SAVED_VIEW, -99, -99, false, 0));
                list.Add(Node("PAT0", "PAT", "Complete", SAVED_VIEW, -99, COMPLETE_CATEGORY, true, PatientDocuments(pCall, COMPLETE_CATEGORY).Count()));
                list.Add(Node("PAT1", "PAT", "Incomplete", SAVED_VIEW, -99, INCOMPLETE_CATEGORY, true, PatientDocuments(pCall, INCOMPLETE_CATEGORY).Count()));
            }
            else if (listType == FAVORITES_LIST)
            {
                UserFavorites favorites = FavoritesOf(pCall.UserName);
                list.Add(Node("FAV", string.Empty, "Favorites", FAVORITES_VIEW, -99, -99, false, 0));
                foreach (int categoryId in favorites.Categories.Union(favorites.Documents.Select(d => TemplateCategoryId(Template(d)))))
                {
                    list.Add(Node("FAVC" + categoryId, "FAV", Category(categoryId).GetAttribute("name"), FAVORITES_VIEW,
                        SpecialtyIdOf(categoryId), categoryId, true, FavoriteDocuments(favorites, categoryId).Count()));
                }
                foreach (Combination combination in favorites.Combinations)
                {
                    XElement node = Node("FAVP" + combination.PackageMapId, "FAV", combination.Name, FAVORITES_VIEW,
                        combination.SpecialtyId, combination.CategoryId, true, combination.Documents.Count);
                    SetNodeValue(node, "packageMapId", combination.PackageMapId);
                    SetNodeValue(node, "isComboFavorite", 1);
                    list.Add(node);
                }
            }
            else
            {
                list.Add(Node("ALL", string.Empty, "All Documents", BROWSE_VIEW, -99, -99, false, 0));
                foreach (XmlElement specialty in _data.SelectNodes("/toolkitData/specialties/specialty"))
                {
                    int specialtyId = int.Parse(specialty.GetAttribute("id"));
                    list.Add(Node("S" + specialtyId, "ALL", specialty.GetAttribute("name"), BROWSE_VIEW, specialtyId, -99, false, 0));
                    foreach (XmlElement category in specialty.SelectNodes("category"))
                    {
                        int categoryId = int.Parse(category.GetAttribute("id"));
                        XElement node = Node("S" + specialtyId + "C" + categoryId, "S" + specialtyId, category.GetAttribute("name"), BROWSE_VIEW,
                            specialtyId, categoryId, true, CategoryDocuments(categoryId).Count());
                        SetNodeValue(node, "isConsentCategory", FieldJson.IsTrue(category.GetAttribute("consent")) ? 1 : 0);
                        list.Add(node);
                    }
                }
            }
            return Reply.Xml(list);
        }

        /// <summary>
        /// A tree node: its values as attributes, and as the "key" attribute in the name=value^...
        /// form of the list item metadata. A child's parentKey is its parent's nodeKey.
        /// </summary>
        private static XElement Node(string pNodeKey, string pParentKey, string pName, int pViewTypeId, int pSpecialtyId, int pCategoryId, bool pAffectsDocumentList, int pDocumentCount)
        {
            XElement node = new XElement("node");
            SetNodeValue(node, "nodeKey", pNodeKey);
            SetNodeValue(node, "parentKey", pParentKey);
            SetNodeValue(node, "nodeName", pName);
            SetNodeValue(node, "viewTypeID", pViewTypeId);
            SetNodeValue(node, "specialtyId", pSpecialtyId);
            SetNodeValue(node, "categoryId", pCategoryId);
            SetNodeValue(node, "packageMapId", -1);
            SetNodeValue(node, "packageId", -1);
            SetNodeValue(node, "affectsDocList", pAffectsDocumentList ? 1 : 0);
            SetNodeValue(node, "docCount", pDocumentCount);
            SetNodeValue(node, "isConsentCategory", 0);
            SetNodeValue(node, "isComboFavorite", 0);
            return node;
        }

        private static void SetNodeValue(XElement pNode, string pName, object pValue)
        {
            pNode.SetAttributeValue(pName, pValue);
            pNode.SetAttributeValue("key", string.Join("^", pNode.Attributes().Where(a => a.Name != "key").Select(a => a.Name + "=" + a.Value)));
        }

        private Reply DocumentList(ToolkitCall pCall)
        {
            int categoryId = pCall.GetInt("categoryId", -1);
            int packageMapId = pCall.GetInt("packageMapId", -1);
            int viewTypeId = pCall.GetInt("viewTypeId", BROWSE_VIEW);
            XElement list = new XElement("documentList", new XAttribute("categoryId", categoryId), new XAttribute("viewTypeId", viewTypeId), new XAttribute("packageMapId", packageMapId));

            if (viewTypeId == SAVED_VIEW)
            {
                foreach (StoredDocument stored in PatientDocuments(pCall, categoryId))
                {
                    list.Add(DocumentNode(stored.DocumentId, stored.Id, stored.Name, false, categoryId, -99, -1, stored.LastModified));
                }
            }
            else if (viewTypeId == FAVORITES_VIEW && packageMapId > -1)
            {
                Combination combination = FavoritesOf(pCall.UserName).Combinations.FirstOrDefault(c => c.PackageMapId == packageMapId);
                if (combination == null)
                {
                    return Error("GetDocumentList", "TargetNotFound", "There is no combination favorite " + packageMapId + ".");
                }
                foreach (DocumentReference document in combination.Documents)
                {
                    XmlElement template = Template(document.Id);
                    list.Add(DocumentNode(document.Id, -1, template.GetAttribute("name"), document.Possible, combination.CategoryId, combination.SpecialtyId, packageMapId, DateTime.Today));
                }
            }
            else
            {
                IEnumerable<XmlElement> templates = viewTypeId == FAVORITES_VIEW ? FavoriteDocuments(FavoritesOf(pCall.UserName), categoryId) : CategoryDocuments(categoryId);
                foreach (XmlElement template in templates)
                {
                    list.Add(DocumentNode(TemplateDocumentId(template), -1, template.GetAttribute("name"), false, categoryId, SpecialtyIdOf(categoryId), -1, DateTime.Today));
                }
            }
            return Reply.Xml(list);
        }

        private static XElement DocumentNode(int pDocumentId, int pStoredId, string pName, bool pPossible, int pCategoryId, int pSpecialtyId, int pPackageMapId, DateTime pLastModified)
        {
            return new XElement("document",
                new XAttribute("documentId", pDocumentId),
                new XAttribute("storedXmlDocumentId", pStoredId),
                new XAttribute("documentType", 1),
                new XAttribute("possible", pPossible ? 1 : 0),
                new XAttribute("name", pName),
                new XAttribute("categoryId", pCategoryId),
                new XAttribute("specialtyId", pSpecialtyId),
                new XAttribute("packageMapId", pPackageMapId),
                new XAttribute("lastModified", pLastModified.ToString(LAST_MODIFIED_FORMAT, CultureInfo.InvariantCulture)));
        }

        private IEnumerable<StoredDocument> PatientDocuments(ToolkitCall pCall, int pCategoryId)
        {
            return _stored.Values.Where(s => !s.Archived && s.CategoryId == pCategoryId && s.PatientId == pCall.Get("PatientId")).OrderBy(s => s.Id);
        }

        /// <summary>
        /// One template per document of the category.
        /// </summary>
        private IEnumerable<XmlElement> CategoryDocuments(int pCategoryId)
        {
            return Templates().Where(t => TemplateCategoryId(t) == pCategoryId).GroupBy(TemplateDocumentId).Select(g => g.First());
        }

        /// <summary>
        /// All documents of a favourite category, else the single favourite documents of it.
        /// </summary>
        private IEnumerable<XmlElement> FavoriteDocuments(UserFavorites pFavorites, int pCategoryId)
        {
            return CategoryDocuments(pCategoryId).Where(t => pFavorites.Categories.Contains(pCategoryId) || pFavorites.Documents.Contains(TemplateDocumentId(t)));
        }

        private Reply ProviderList(ToolkitCall pCall)
        {
            string term = pCall.Get("searchTerm").ToLowerInvariant();
            XElement providers = new XElement("providers");
            foreach (XmlElement provider in _data.SelectNodes("/toolkitData/providers/provider"))
            {
                string search = provider.GetAttribute("search");
                string display = provider.GetAttribute("display");
                if (search.ToLowerInvariant().Contains(term) || display.ToLowerInvariant().Contains(term))
                {
                    XElement item = new XElement("provider",
                        new XAttribute("id", provider.GetAttribute("id")),
                        new XAttribute("eSigAuthority", provider.GetAttribute("eSigAuthority")),
                        new XAttribute("dictationId", provider.GetAttribute("dictationId")),
                        new XAttribute("externalId", provider.GetAttribute("externalId")),
                        new XElement("name", new XElement("search", search), new XElement("display", display)));
                    XmlNode properties = provider.SelectSingleNode("properties");
                    if (properties != null)
                    {
                        item.Add(new XElement("properties", properties.InnerText));
                    }
                    providers.Add(item);
                }
            }
            return Reply.Xml(new XElement("providerSearch", new XAttribute("searchTerm", pCall.Get("searchTerm")), providers));
        }

        #endregion

        #region Favourites

        private Reply Favorites(ToolkitCall pCall)
        {
            UserFavorites favorites = FavoritesOf(pCall.UserName);
            int packageMapId = pCall.GetInt("packageMapId", -1);
            Combination combination = favorites.Combinations.FirstOrDefault(c => c.PackageMapId == packageMapId);
            int categoryId = pCall.GetInt("categoryId", -1);

            foreach (DocumentReference reference in pCall.Documents)
            {
                if (Template(reference.Id) == null)
                {
                    return NotFound(pCall, "There is no document " + reference.Id + ".");
                }
            }

            switch (pCall.GetInt("favoritesActionTypeId", -1))
            {
                case 0: // AddToFavorites
                    favorites.Documents.AddRange(pCall.Documents.Select(d => d.Id).Where(id => !favorites.Documents.Contains(id)).ToList());
                    return Success(pCall, "Added to favorites.");
                case 1: // RemoveFromFavorites
                    if (!pCall.Documents.All(d => favorites.Documents.Contains(d.Id)))
                    {
                        return NotFound(pCall, "The document is not a favorite.");
                    }
                    favorites.Documents.RemoveAll(id => pCall.Documents.Any(d => d.Id == id));
                    return Success(pCall, "Removed from favorites.");
                case 2: // AddToComboFavorite
                    if (combination == null)
                    {
                        return NotFound(pCall, "There is no combination favorite " + packageMapId + ".");
                    }
                    combination.Documents.AddRange(pCall.Documents.Where(d => combination.Documents.All(c => c.Id != d.Id)).ToList());
                    return Success(pCall, "Added to the combination favorite.");
                case 3: // RemoveFromComboFavorite
                    if (combination == null || !pCall.Documents.All(d => combination.Documents.Any(c => c.Id == d.Id)))
                    {
                        return NotFound(pCall, "The document is not in combination favorite " + packageMapId + ".");
                    }
                    combination.Documents.RemoveAll(c => pCall.Documents.Any(d => d.Id == c.Id));
                    return Success(pCall, "Removed from the combination favorite.");
                case 4: // RemoveComboFavorite
                    if (combination == null)
                    {
                        return NotFound(pCall, "There is no combination favorite " + packageMapId + ".");
                    }
                    favorites.Combinations.Remove(combination);
                    return Success(pCall, "Combination favorite removed.");
                case 5: // GetFavoritesList
                    return Success(pCall, string.Join(", ", favorites.Combinations.Select(c => c.Name)));
                case 6: // RenameComboFavorite
                    if (combination == null)
                    {
                        return NotFound(pCall, "There is no combination favorite " + packageMapId + ".");
                    }
                    combination.Name = pCall.Get("favoriteName");
                    return Success(pCall, "Combination favorite renamed.");
                case 7: // AddCategoryToFavorites
                    if (Category(categoryId) == null)
                    {
                        return NotFound(pCall, "There is no category " + categoryId + ".");
                    }
                    if (!favorites.Categories.Contains(categoryId))
                    {
                        favorites.Categories.Add(categoryId);
                    }
                    return Success(pCall, "Category added to favorites.");
                case 8: // UpdateFavoriteStatus
                    DocumentReference status = pCall.Documents.FirstOrDefault();
                    DocumentReference member = combination == null || status == null ? null : combination.Documents.FirstOrDefault(c => c.Id == status.Id);
                    if (member == null)
                    {
                        return NotFound(pCall, "The document is not in combination favorite " + packageMapId + ".");
                    }
                    member.Possible = status.Possible;
                    return Success(pCall, "Possible status updated.");
                case 9: // CreateComboFavorite
                    Combination created = new Combination
                    {
                        PackageMapId = _nextPackageMapId++,
                        Name = pCall.Get("favoriteName"),
                        SpecialtyId = pCall.GetInt("specialtyId", -1),
                        CategoryId = categoryId
                    };
                    created.Documents.AddRange(pCall.Documents);
                    favorites.Combinations.Add(created);
                    return Success(pCall, "Combination favorite " + created.PackageMapId + " created.");
                default:
                    return Error("Favorites", "UnknownFavoriteAction", "Unknown favorite action " + pCall.Get("favoritesActionTypeId") + ".");
            }
        }

        private UserFavorites FavoritesOf(string pUserName)
        {
            UserFavorites favorites;
            if (!_favorites.TryGetValue(pUserName, out favorites))
            {
                favorites = new UserFavorites();
                _favorites[pUserName] = favorites;
            }
            return favorites;
        }

        #endregion

        #region Sign-in, e-signature, patients and offline

        private XmlElement User(string pUserId)
        {
            foreach (XmlElement user in _data.SelectNodes("/toolkitData/users/user"))
            {
                if (user.GetAttribute("id").Equals(pUserId, StringComparison.OrdinalIgnoreCase))
                {
                    return user;
                }
            }
            return null;
        }

        public bool CheckPassword(string pUserId, string pPassword)
        {
            XmlElement user = User(pUserId);
            return user != null && user.GetAttribute("password") == pPassword;
        }

        /// <summary>
        /// Starts a forms sign-in session and returns its cookie value.
        /// </summary>
        public string StartSession()
        {
            lock (_lock)
            {
                string token = Guid.NewGuid().ToString("N");
                _sessions.Add(token);
                return token;
            }
        }

        public bool IsSession(string pToken)
        {
            lock (_lock)
            {
                return pToken != null && _sessions.Contains(pToken);
            }
        }

        private Reply ElectronicSignature(ToolkitCall pCall)
        {
            string pin = pCall.Get("passCode");
            if (pCall.GetBool("encoded"))
            {
                pin = Encoding.UTF8.GetString(Convert.FromBase64String(pin));
            }
            XmlElement user = User(pCall.Get("userId"));
            bool verified = user != null && user.GetAttribute("pin") == pin;
            return Reply.Xml(new XElement("eSignature",
                new XElement("result", new XElement("code", verified ? 200 : 401), new XElement("message", verified ? "Signature verified." : "Signature not verified.")),
                new XElement("userMessage", verified ? "Signed by " + user.GetAttribute("name") + "." : "The user id or PIN is not correct.")));
        }

        /// <summary>
        /// The patients that match every criterion given, as a JSON array.
        /// </summary>
        public string LookupPatients(string pNameOrNumber, string pProviderName, string pAgeOrDob, string pGender, string pFacility, string pPractitioner)
        {
            JArray patients = new JArray();
            foreach (XmlElement patient in _data.SelectNodes("/toolkitData/patients/patient"))
            {
                DateTime dob = DateTime.ParseExact(patient.GetAttribute("dob"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                int age = DateTime.Today.Year - dob.Year - (DateTime.Today.DayOfYear < dob.DayOfYear ? 1 : 0);
                if ((Matches(patient, "name", pNameOrNumber) || Matches(patient, "id", pNameOrNumber)) &&
                    Matches(patient, "provider", pProviderName) &&
                    (Matches(patient, "dob", pAgeOrDob) || pAgeOrDob == age.ToString(CultureInfo.InvariantCulture)) &&
                    (string.IsNullOrEmpty(pGender) || patient.GetAttribute("gender").Equals(pGender, StringComparison.OrdinalIgnoreCase)) &&
                    Matches(patient, "facility", pFacility) &&
                    Matches(patient, "practitioner", pPractitioner))
                {
                    JObject item = new JObject();
                    foreach (XmlAttribute attribute in patient.Attributes)
                    {
                        item[attribute.Name] = attribute.Value;
                    }
                    item["age"] = age;
                    patients.Add(item);
                }
            }
            return patients.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static bool Matches(XmlElement pPatient, string pAttribute, string pCriterion)
        {
            return string.IsNullOrEmpty(pCriterion) || pPatient.GetAttribute(pAttribute).IndexOf(pCriterion, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private Reply UploadOffline(ToolkitCall pCall)
        {
            switch (pCall.GetInt("offlineRequestType", -1))
            {
                case SERVER_STATUS:
                    return Reply.Text("200", "text/plain");
                case UPLOAD_OFFLINE_DOCUMENT:
                    return Store(pCall, COMPLETE_CATEGORY);
                case UPLOAD_PATIENT_INFO:
                    JObject patients = JObject.Parse(pCall.Get("offlinePatientData"));
                    JObject received = new JObject { { "status", "success" }, { "patientCount", patients.Count } };
                    return Reply.Text(received.ToString(Newtonsoft.Json.Formatting.None), "application/json");
                default:
                    return Error("UploadOfflineRequest", "UnknownOfflineRequestType", "Unknown offline request type " + pCall.Get("offlineRequestType") + ".");
            }
        }

        #endregion

        #region Data and replies

        private IEnumerable<XmlElement> Templates()
        {
            return _data.SelectNodes("/toolkitData/templates/template").Cast<XmlElement>();
        }

        private XmlElement Template(int pDocumentId)
        {
            return Templates().FirstOrDefault(t => TemplateDocumentId(t) == pDocumentId);
        }

        private static int TemplateDocumentId(XmlElement pTemplate)
        {
            return int.Parse(pTemplate.GetAttribute("documentId"));
        }

        private static int TemplateCategoryId(XmlElement pTemplate)
        {
            return int.Parse(pTemplate.GetAttribute("categoryId"));
        }

        private static int Dap(XmlElement pTemplate)
        {
            return int.Parse(pTemplate.GetAttribute("dapId"));
        }

        private XmlElement Category(int pCategoryId)
        {
            return (XmlElement)_data.SelectSingleNode("/toolkitData/specialties/specialty/category[@id='" + pCategoryId + "']");
        }

        private int SpecialtyIdOf(int pCategoryId)
        {
            XmlElement category = Category(pCategoryId);
            return category == null ? -99 : int.Parse(((XmlElement)category.ParentNode).GetAttribute("id"));
        }

        /// <summary>
        /// A reply that ToolkitGenericResponse reads as success: it holds a status element.
        /// </summary>
        private static Reply Success(ToolkitCall pCall, string pMessage)
        {
            return Reply.Xml(new XElement("request", new XAttribute("type", pCall.Get("name")), new XAttribute("status", "success"),
                new XElement("status", "success"), new XElement("message", pMessage)));
        }

        private static Reply NotFound(ToolkitCall pCall, string pMessage)
        {
            return Error(pCall.Get("name"), "TargetNotFound", pMessage);
        }

        public static Reply Error(string pType, string pErrorType, string pMessage)
        {
            return Reply.Xml(new XElement("request", new XAttribute("type", pType), new XAttribute("errorType", pErrorType), new XAttribute("status", "error"),
                new XElement("message", pMessage)));
        }

        #endregion
    }
}
