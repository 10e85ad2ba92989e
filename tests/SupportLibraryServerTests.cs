/*
 * Exercises the support library's requests and replies end to end, through ToolkitHelper, the
 * communication managers and the metadata classes, against a local toolkit server that each test
 * instance starts and disposes. Most tests take a fresh HttpCommunicationManager from the server,
 * make one or more toolkit calls, and then assert on the parsed XML, JSON or PDF text that comes
 * back. Some tests depend on state the server keeps between calls: stored and saved documents,
 * favorites, and recorded audit calls. Later calls in those tests read back what earlier calls
 * wrote, so the order of calls within a test matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;
using CyveVo.iMedDocument.SupportLibrary.Common.Settings;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using CyveVo.iMedDocument.SupportLibrary.UI;
using Newtonsoft.Json;
using Xunit;

namespace CyveVo.Tests
{
    /// <summary>
    /// The support library's requests and replies, through ToolkitHelper and the managers, against
    /// the toolkit server stand-in.
    /// </summary>
    public sealed class SupportLibraryServerTests : IDisposable
    {
        /// <summary>
        /// The view arguments of the list requests take plain ints, so the enum members are cast
        /// once here.
        /// </summary>
        private const int SAVED_VIEW = (int)AdapterViewItem.AdapterViewItemType.Saved;
        private const int FAVORITES_VIEW = (int)AdapterViewItem.AdapterViewItemType.Favorites;
        private const int BROWSE_VIEW = (int)AdapterViewItem.AdapterViewItemType.BrowseView;

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own server and
        /// its own stored documents, favorites and audit records.
        /// </summary>
        private readonly ToolkitTestServer _server = new ToolkitTestServer();

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// Fetches the consent document and writes the locale 1 value of field 1201. If the XPath
        /// matches nothing, SelectSingleNode returns null and the assignment throws a
        /// NullReferenceException.
        /// </summary>
        private static XmlDocument ConsentWithPatientName(IToolkitHelper pToolkit, string pPatientName)
        {
            XmlDocument document = pToolkit.GetDocumentDOM(ToolkitTestServer.ConsentArgs());
            document.SelectSingleNode("//field[@id='1201']/values/value[@localeId='1']").InnerText = pPatientName;
            return document;
        }

        /// <summary>
        /// Reads back the same node that ConsentWithPatientName writes, so the two helpers must
        /// keep the same XPath.
        /// </summary>
        private static string PatientName(XmlDocument pDocument)
        {
            return pDocument.SelectSingleNode("//field[@id='1201']/values/value[@localeId='1']").InnerText;
        }

        [Fact]
        public void StoredDocumentComesBackByItsId()
        {
            IToolkitHelper toolkit = _server.HttpManager().ToolkitHelper;
            // StoredId pulls the new id out of the store reply. Two stores must produce two
            // different ids, which the first assert checks.
            int firstId = ToolkitTestServer.StoredId(toolkit.StoreDocument(ConsentWithPatientName(toolkit, "John Doe"), -1, false));
            int secondId = ToolkitTestServer.StoredId(toolkit.StoreDocument(ConsentWithPatientName(toolkit, "Mary Doe"), -1, false));

            // The stored value has to come back through both GetStoredDocumentDOM and
            // GetDocumentDOM when they are given the same kind of request arguments.
            XmlDocument first = toolkit.GetStoredDocumentDOM(new DocumentRequestEventArgs(5, firstId, 3, false, true));
            XmlDocument second = toolkit.GetDocumentDOM(new DocumentRequestEventArgs(5, secondId, 3, false, true));
            // This request differs from the first only in its fourth argument, which is set to
            // true, and it must still return the stored field value.
            XmlDocument forUpdate = toolkit.GetStoredDocumentDOM(new DocumentRequestEventArgs(5, firstId, 3, true, true));

            Assert.NotEqual(firstId, secondId);
            Assert.Equal("John Doe", PatientName(first));
            Assert.Equal("Mary Doe", PatientName(second));
            Assert.Equal("John Doe", PatientName(forUpdate));
            // The three-argument GetDocumentJson overload is expected to fail while parsing the
            // reply, so that reply is not readable JSON.
            Assert.ThrowsAny<JsonReaderException>(() => toolkit.GetDocumentJson(12, 5, 3));
        }

        [Fact]
        public void SavedDocumentIsListedUntilArchived()
        {
            HttpCommunicationManager manager = _server.HttpManager();
            IToolkitHelper toolkit = manager.ToolkitHelper;
            // A saved document, as opposed to a stored one, is expected under the Incomplete
            // category in the Saved view.
            int savedId = ToolkitTestServer.StoredId(toolkit.SaveDocument(ConsentWithPatientName(toolkit, "John Doe"), -1, false));
            int incomplete = (int)PatientDocumentCategory.Incomplete;

            // The lookup matches on the storedXmlDocumentId attribute, so the id parsed from the
            // save reply has to agree with the one in the list.
            XmlNode listed = toolkit.GetDocumentListDOM(incomplete, SAVED_VIEW, -1).SelectSingleNode("//document[@storedXmlDocumentId='" + savedId + "']");
            ToolkitGenericResponse archived = toolkit.ArchiveDocument(savedId);
            // After archiving, the list must be empty, not just missing this one document.
            XmlNodeList afterArchive = toolkit.GetDocumentListDOM(incomplete, SAVED_VIEW, -1).SelectNodes("//document");
            // An id 100 past the saved one does not exist on this server, so the reply carries an
            // error code and a message that names the requested id.
            ToolkitGenericResponse missing = toolkit.ArchiveDocument(savedId + 100);

            Assert.NotNull(listed);
            Assert.True(archived.IsSuccess);
            Assert.Empty(afterArchive);
            Assert.False(missing.IsSuccess);
            Assert.Equal("DocumentNotFound", missing.ErrorCode);
            Assert.Contains(Convert.ToString(savedId + 100), missing.ErrorMessage);
        }

        [Fact]
        public void DocumentPdfCarriesTheFieldValuesAndPreviewTheStoredDocument()
        {
            IToolkitHelper toolkit = _server.HttpManager().ToolkitHelper;
            XmlDocument document = ConsentWithPatientName(toolkit, "John Doe");
            // The fields are read before the store so that the PDF request below is built from the
            // same values.
            List<ToolkitField> fields = ToolkitFieldHelper.GetToolkitFieldsFromDocument(document, false);
            int storedId = ToolkitTestServer.StoredId(toolkit.StoreDocument(document, -1, false));

            // GetDocumentPDF returns a Stream that is cast to MemoryStream. ASCII decoding lets
            // the asserts search the PDF's literal text strings, which appear in parentheses.
            string pdf = Encoding.ASCII.GetString(((MemoryStream)toolkit.GetDocumentPDF(ToolkitTestServer.ConsentArgs(), fields)).ToArray());
            string preview = Encoding.ASCII.GetString(toolkit.GetPreviewDocument(storedId, 5, 3).ToArray());

            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains("(Patient Name|12: John Doe)", pdf);
            Assert.StartsWith("%PDF-", preview);
            Assert.Contains("(General Consent)", preview);
            Assert.Contains("(Patient Name|12: John Doe)", preview);
        }

        [Fact]
        public void DocumentJsonBecomesFieldsAndSerializesBack()
        {
            IToolkitHelper toolkit = _server.HttpManager().ToolkitHelper;
            // Requests the compiled document as JSON with -1 in the same position the store calls
            // use.
            JavaScriptObject document = toolkit.GetDocumentJson(ToolkitTestServer.ConsentArgs().DocumentList, -1, 5, 3, false);

            // Each element of the "fields" array is turned into a typed field, and signature
            // entries come out as SignatureField.
            List<ToolkitField> fields = ((JavaScriptArray)document["fields"]).Select(f => ToolkitFieldHelper.GetToolkitField((JavaScriptObject)f)).ToList();
            ToolkitField consent = fields.Single(f => f.Id == "1202");
            SignatureField signature = (SignatureField)fields.Single(f => f.Id == "1204");
            JavaScriptObject serialized = new JsonFieldSerialization().SerializeField(consent);

            // The document declares locales 1 and 2, and prompts are keyed by locale id, so
            // Prompts[2] holds the second locale's text.
            Assert.Equal(new List<int> { 1, 2 }, JSONHelper.GetDocumentLocales(document));
            Assert.Equal("Nombre del paciente", fields[0].Prompts[2]);
            Assert.Equal(new[] { "Yes", "No" }, consent.ListItems.Select(i => i.GetValue(1)));
            Assert.Equal("^Y", consent.Rules.Single().Regex);
            Assert.Equal(SignatureField.SignatureMethodType.SignatureCapture, signature.SignatureMethod);
            Assert.Equal(SignatureField.SignatureFieldType.Patient, signature.SignatureType);
            Assert.Equal("Consent Given", serialized["name"]);
            Assert.Equal(2, ((JavaScriptArray)serialized["listOptions"]).Count);
            // The serialized rule keeps its target as the number 1203, not a string, so the assert
            // compares against an int.
            Assert.Equal(1203, ((JavaScriptObject)((JavaScriptArray)serialized["rules"])[0])["targetFieldID"]);
        }

        [Fact]
        public void CompiledDocumentXmlBecomesFields()
        {
            XmlDocument document = _server.HttpManager().ToolkitHelper.GetDocumentDOM(ToolkitTestServer.ConsentArgs());

            List<ToolkitField> fields = ToolkitFieldHelper.GetToolkitFieldsFromDocument(document, false);
            // Passing true builds the print form, in which the signature field's slot holds null
            // rather than being removed, so the indexes still line up with the full list.
            List<ToolkitField> printFields = ToolkitFieldHelper.GetToolkitFieldsFromDocument(document, true);
            DocumentSchemaXPathManager schema = new DocumentSchemaXPathManager(document);
            // The anonymous object supplies a PatientName value, which shows up as the locale 1
            // value of the first field in the print list.
            List<ToolkitField> printWithValues = ToolkitFieldHelper.GetToolkitFieldList(document.SelectNodes(schema.FieldNodeXPath), schema, true, new { PatientName = "Mary Doe" });

            ToolkitField name = fields[0];
            Assert.Equal(new[] { "1201", "1202", "1203", "1204" }, fields.Select(f => f.Id));
            Assert.True(name.Required);
            Assert.Equal("Nombre del paciente", name.Prompts[2]);
            Assert.Equal("Patient Name", name.GetDisplayName(ToolkitField.DisplayNameType.Long));
            Assert.Equal("Patient", name.GetDisplayName(ToolkitField.DisplayNameType.Short));
            Assert.False(name.Complete);

            ToolkitField risks = fields[2];
            Assert.Equal("Consent Given", risks.ParentFieldName);
            // Selected list items of a multi-select field are joined with this delimiter.
            Assert.Equal("- ", risks.MultiSelectDelimiter);
            Assert.False(risks.DisplayInAlphabeticalOrder);
            Assert.Equal(new[] { "Bleeding", "Scarring" }, risks.ListItems.Where(i => i.Selected).Select(i => i.NamePrompt));
            Assert.True(risks.Complete);
            // A field with no prompt returns this fixed maintenance message instead of an empty
            // string.
            Assert.Equal("Prompt not specified - please use field maintenance to correct.", risks.GetPrompt());

            Assert.Equal(31, fields[1].Rules.Single().Id);
            Assert.Equal(2, fields[1].Rules.Single().RuleTypeId);
            Assert.IsType<SignatureField>(fields[3]);
            // Index 3 is the signature field, which the print form leaves as null.
            Assert.Null(printFields[3]);
            Assert.Equal("Mary Doe", printWithValues[0].GetValue(1));
            Assert.Null(printWithValues[3]);
        }

        [Fact]
        public void ProviderSearchFindsProvidersByName()
        {
            HttpCommunicationManager manager = _server.HttpManager();
            IToolkitHelper toolkit = manager.ToolkitHelper;

            List<IProviderItem> smiths = toolkit.GetMatchingProviders("smith");
            List<IProviderItem> nobody = toolkit.GetMatchingProviders("nobody");
            // ClearLocales removes the locale from later requests on this manager, and the search
            // is still expected to find exactly one provider.
            manager.RequestBuilder.ClearLocales();
            List<IProviderItem> withoutLocale = toolkit.GetMatchingProviders("garcia");

            Assert.Equal(new[] { "Smith, John MD", "Smithson, Anna RN" }, smiths.Select(p => p.DisplayName));
            Assert.Equal("P100", smiths[0].Id);
            Assert.True(smiths[0].AllowESign);
            Assert.False(smiths[1].AllowESign);
            Assert.Equal("npi=1234567890", smiths[0].MetadataString);
            // A provider without metadata yields an empty string, not null.
            Assert.Equal("", smiths[1].MetadataString);
            Assert.Equal("EXT-100", smiths[0].ExternalId);
            Assert.Empty(nobody);
            Assert.Single(withoutLocale);
        }

        [Fact]
        public void ElectronicSignatureIsVerifiedOnlyWithTheRightPin()
        {
            IToolkitHelper toolkit = _server.HttpManager().ToolkitHelper;

            // Only the matching PIN for the field and user verifies. Any other PIN returns a
            // confirmation whose VerificationSucceeded is false.
            ElectronicSignatureConfirmation right = toolkit.VerifyElectronicSignature(1402, "jdoe", "4321");
            ElectronicSignatureConfirmation wrong = toolkit.VerifyElectronicSignature(1402, "jdoe", "1234");

            Assert.True(right.VerificationSucceeded);
            Assert.Contains("Jane Doe", right.UserMessage);
            Assert.False(wrong.VerificationSucceeded);
        }

        /// <summary>
        /// Reads the favorites list and turns each node's key attribute into metadata.
        /// </summary>
        private static List<SpecialtyListItemMetadata> FavoritesList(HttpCommunicationManager pManager)
        {
            // The list type is set on the manager's shared request builder, so it stays in force
            // for later specialty list requests on the same manager.
            pManager.RequestBuilder.SpecialtyListRequest.SpecialtyListType = Enums.SpecialtyListType.Favorites;
            return pManager.ToolkitHelper.GetSpecialtyListDOM(1).SelectNodes("//node").Cast<XmlElement>()
                .Select(n => new SpecialtyListItemMetadata(n.GetAttribute("key"))).ToList();
        }

        [Fact]
        public void FavoritesAreCreatedChangedAndRefusedForMissingTargets()
        {
            HttpCommunicationManager manager = _server.HttpManager();
            IToolkitHelper toolkit = manager.ToolkitHelper;
            List<ToolkitRequest.IDocumentInfo> documents = new List<ToolkitRequest.IDocumentInfo>
            {
                new ToolkitRequest.DocumentInfo(12, false, 1, "", "General Consent", 5),
                new ToolkitRequest.DocumentInfo(14, false, 1, "", "Procedure Note", 6)
            };

            // Creates a combination favorite of two documents. The reply only reports success, so
            // the new PackageMapId is found afterwards by the favorite's name.
            Assert.True(toolkit.CreateCombinationFavorite(3, 5, "Pre-op", documents).IsSuccess);
            int packageMapId = FavoritesList(manager).Single(f => f.Name == "Pre-op").PackageMapId;
            Assert.True(toolkit.RenameCombinationFavorite(packageMapId, "Pre-op set").IsSuccess);
            // Marks document 14 as possible within the combination. The document list is read
            // right after, before any removal, so the attribute can be checked.
            Assert.True(toolkit.SetFavoritePossibleStatus(packageMapId, 14, "Procedure Note", 1, true, 5).IsSuccess);
            XmlElement possible = (XmlElement)toolkit.GetDocumentListDOM(5, FAVORITES_VIEW, packageMapId).SelectSingleNode("//document[@documentId='14']");
            // Removing document 12 leaves one document in the combination, and the later
            // DocumentCount assert of 1 depends on that.
            Assert.True(toolkit.RemoveDocumentFromCombinationFavorite(3, packageMapId, 5, 12, "General Consent", 1).IsSuccess);
            Assert.True(toolkit.AddCategoryToFavorites(7).IsSuccess);
            // Adds a single document to favorites through the generic add or remove call. The
            // asserts below check only the category favorite added just before it.
            Assert.True(toolkit.AddRemoveFavorite(4, -1, 7, 30, "Discharge Summary", 1, Enums.FavoriteActionType.AddToFavorites).IsSuccess);

            List<SpecialtyListItemMetadata> favorites = FavoritesList(manager);
            SpecialtyListItemMetadata combination = favorites.Single(f => f.PackageMapId == packageMapId);
            Assert.Equal("Pre-op set", combination.Name);
            Assert.True(combination.IsCombinationFavorite);
            Assert.Equal(1, combination.DocumentCount);
            Assert.Equal("1", possible.GetAttribute("possible"));
            Assert.Contains(favorites, f => f.CategoryId == 7 && f.AffectsDocumentList);

            // Category 99 does not exist, so the reply carries both an error code and an error
            // type.
            ToolkitGenericResponse missingCategory = toolkit.AddCategoryToFavorites(99);
            ToolkitGenericResponse missingCombination = toolkit.RenameCombinationFavorite(99, "None");
            // Document 12 was already removed above, so repeating the same removal must fail.
            ToolkitGenericResponse missingDocument = toolkit.RemoveDocumentFromCombinationFavorite(3, packageMapId, 5, 12, "General Consent", 1);
            Assert.False(missingCategory.IsSuccess);
            Assert.Equal("TargetNotFound", missingCategory.ErrorCode);
            Assert.Equal("FavoritesCommand", missingCategory.ErrorType);
            Assert.False(missingCombination.IsSuccess);
            Assert.False(missingDocument.IsSuccess);
        }

        [Fact]
        public void SpecialtyAndDocumentListsFillTheirMetadata()
        {
            HttpCommunicationManager manager = _server.HttpManager();
            // Sets the all-documents list type before reading the tree. The key of each node
            // encodes its metadata.
            manager.RequestBuilder.SpecialtyListRequest.SpecialtyListType = Enums.SpecialtyListType.AllDocuments;
            XmlDocument specialties = manager.ToolkitHelper.GetSpecialtyListDOM(1);
            XmlElement consentsNode = (XmlElement)specialties.SelectSingleNode("//node[@nodeName='Consents']");
            XmlDocument documents = manager.ToolkitHelper.GetDocumentListDOM(5, BROWSE_VIEW, -1);
            XmlDocument combination = manager.ToolkitHelper.GetDocumentListDOM(5, FAVORITES_VIEW, 1);

            List<SpecialtyListItemMetadata> items = specialties.SelectNodes("//node").Cast<XmlElement>().Select(n => new SpecialtyListItemMetadata(n.GetAttribute("key"))).ToList();
            SpecialtyListItemMetadata consents = items.Single(i => i.Name == "Consents");
            // Builds metadata from the XML node instead of the key, with the browse view, category
            // 5 and specialty 3 passed in. The document count must match the key-based result.
            SpecialtyListItemMetadata fromNode = new SpecialtyListItemMetadata(consentsNode, BROWSE_VIEW, 5, 3, false);
            Assert.True(items[0].IsRootElement);
            Assert.True(items.Single(i => i.Name == "Cardiology").IsSpecialty);
            Assert.False(consents.IsSpecialty);
            Assert.True(consents.AffectsDocumentList);
            Assert.True(consents.IsConsentCategory);
            Assert.Equal(2, consents.DocumentCount);
            Assert.Equal(5, consents.CategoryId);
            Assert.Equal(3, consents.SpecialtyId);
            Assert.Equal(2, fromNode.DocumentCount);
            Assert.True(fromNode.IsBrowseDocument);

            // Each document node's lastModified attribute is passed into the metadata constructor.
            List<DocumentListItemMetadata> listed = documents.SelectNodes("//document").Cast<XmlElement>()
                .Select(n => new DocumentListItemMetadata(n, BROWSE_VIEW, 5, 3, false, n.GetAttribute("lastModified"))).ToList();
            // Category 5 in the browse view holds documents 12 and 20, in that order.
            Assert.Equal(new[] { 12, 20 }, listed.Select(d => d.DocumentId));
            Assert.Equal("General Consent", listed[0].Name);
            Assert.False(listed[0].PossibleStatus);

            XmlElement possible = (XmlElement)combination.SelectSingleNode("//document[@documentId='14']");
            // The possible flag is read from the combination favorite with id 1 in the favorites
            // view, with the fifth argument set to true.
            Assert.True(new DocumentListItemMetadata(possible, FAVORITES_VIEW, 5, 3, true, possible.GetAttribute("lastModified")).IsPossible);
        }

        [Fact]
        public void RequestsInTheNameValueFormCarryTheUser()
        {
            HttpCommunicationManager manager = _server.HttpManager();
            // With the output format set to json, the ampersand in the favorite's name must
            // survive request encoding and come back intact in the list.
            manager.Context.OutputFormat = "json";
            List<ToolkitRequest.IDocumentInfo> documents = new List<ToolkitRequest.IDocumentInfo> { new ToolkitRequest.DocumentInfo(12, false, 1, "", "General Consent", 5) };

            bool created = manager.ToolkitHelper.CreateCombinationFavorite(3, 5, "Risks & Benefits", documents).IsSuccess;
            List<SpecialtyListItemMetadata> favorites = FavoritesList(manager);

            Assert.True(created);
            // The server's preset combination favorite must still appear, which is only the case
            // when the request carries the user.
            Assert.Contains(favorites, f => f.Name == "Cardiac Workup" && f.IsCombinationFavorite);
            Assert.Contains(favorites, f => f.Name == "Risks & Benefits");
        }

        /// <summary>
        /// Each call creates a new instance Guid, so two audits from one test refer to different
        /// document instances.
        /// </summary>
        private static DocumentInstanceInfo ConsentInstance()
        {
            return new DocumentInstanceInfo
            {
                DocumentInstanceGuid = Guid.NewGuid(),
                CategoryId = 5,
                Locales = new List<int> { 1 },
                DocumentReferences = new List<ToolkitRequest.DocumentInfo> { new ToolkitRequest.DocumentInfo(12, false, 1, "", "General Consent", 5) }
            };
        }

        /// <summary>
        /// Polls the server's recorded calls until at least pCount have arrived.
        /// </summary>
        private List<ToolkitServer.ToolkitCall> WaitForAudits(int pCount)
        {
            // The loop runs at most 100 times at 50 ms each, about five seconds. On timeout it
            // returns the shorter list, and the caller's asserts report the shortfall.
            for (int i = 0; i < 100 && _server.Server.State.Records.Count < pCount; i++)
            {
                Thread.Sleep(50);
            }
            return _server.Server.State.Records;
        }

        [Fact]
        public void SignatureAuditsReachTheServer()
        {
            IToolkitHelper toolkit = _server.HttpManager().ToolkitHelper;
            // The culture is captured so it can be restored after the German culture is used for
            // the completed audit.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;

            toolkit.AuditSignatureCleared("1204", DateTime.Now, ConsentInstance());
            // Under a German culture the default date format differs, so the timestamp assert
            // shows that the audit formats dates independently of the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            toolkit.AuditSignatureCompleted("1204", "Jane Doe", new DateTime(2026, 12, 14, 10, 5, 0), ConsentInstance());
            // Restores the culture so the code that follows on this thread runs under the original
            // setting.
            Thread.CurrentThread.CurrentCulture = culture;
            List<ToolkitServer.ToolkitCall> audits = WaitForAudits(2);
            List<IProviderItem> providersAfter = toolkit.GetMatchingProviders("garcia");

            // Sorting the action types makes the check independent of the order in which the two
            // audits arrive.
            Assert.Equal(new[] { "328", "327" }, audits.Select(a => a.Get("auditActionType")).OrderByDescending(t => t));
            Assert.Equal("Jane Doe", audits.Single(a => a.Get("auditActionType") == "327").Get("signerName"));
            // The timestamp arrives in month/day/year form with a 24-hour time, even though the
            // call was made under the German culture.
            Assert.Equal("12/14/2026 10:05:00", audits.Single(a => a.Get("auditActionType") == "327").Get("actionTimestamp"));
            Assert.All(audits, a => Assert.Equal("1204", a.Get("fieldId")));
            Assert.Contains("General Consent", audits[0].Get("referencesJson"));
            // A provider search after the audits must still return its single match.
            Assert.Single(providersAfter);
        }

        [Fact]
        public void OfflineStatusDocumentAndPatientsReachTheServer()
        {
            HttpCommunicationManager manager = _server.HttpManager();
            // The cast throws an InvalidCastException if the manager hands back a different
            // IToolkitHelper implementation.
            ToolkitHelper toolkit = (ToolkitHelper)manager.ToolkitHelper;
            string offlineDocument = ConsentWithPatientName(toolkit, "Mary Doe").OuterXml;
            JavaScriptObject patients = new JavaScriptObject { { "1002", "Doe, Mary" }, { "1003", "Brown, Alex" } };

            bool online = toolkit.GetServerOnlineStatus();
            // An empty string from the upload means no error. The upload also sets the context's
            // PatientId to 1002, so the next list request is scoped to that patient.
            string uploaded = toolkit.SendOfflineDocumentToServer(offlineDocument, 1002);
            XmlNodeList completeForMary = toolkit.GetDocumentListDOM((int)PatientDocumentCategory.Complete, SAVED_VIEW, -1).SelectNodes("//document");
            // The server echoes back a status and the number of patients it received, 2 here.
            JavaScriptObject received = toolkit.SendPatientListToServer(patients);

            Assert.True(online);
            Assert.Equal(string.Empty, uploaded);
            Assert.Equal("1002", manager.Context.PatientId);
            Assert.Single(completeForMary);
            Assert.Equal("success", received["status"]);
            Assert.Equal(2, received["patientCount"]);
        }

        [Fact]
        public void PatientSearchSignsInWithFormsOrWindowsCredentials()
        {
            // The same search request is sent through two managers, one signed in with Windows
            // credentials and one with forms credentials.
            PatientSearchRequestManager request = new PatientSearchRequestManager();
            request.PatientSearchAction.PatientNameOrNumber = "doe";
            request.PatientSearchAction.Facility = "North";
            PatientSearchWSCommManager windows = new PatientSearchWSCommManager { ServerName = _server.Url };
            PatientSearchWSCommManager forms = new PatientSearchWSCommManager { ServerName = _server.Url };

            // Before any login, the lookup is refused with a WebException whose response carries
            // 401.
            WebException refused = Assert.Throws<WebException>(() => windows.LookupPatients(request));
            // Mono words this WebException "The request failed with HTTP status {0}: {1}.", so the
            // status is read from the response rather than through Is401Unauthorized.
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
            // The trailing true selects Windows sign-in with a domain. After it, the same lookup
            // succeeds.
            windows.ValidateLogin("jdoe", "secret", "CLINIC", true);
            JavaScriptArray found = windows.LookupPatients(request);
            // A forms login with the wrong password still leaves the lookup failing. Only the
            // correct login afterwards lets it through.
            forms.ValidateLogin("jdoe", "wrong", "", false);
            Assert.Throws<WebException>(() => forms.LookupPatients(request));
            forms.ValidateLogin("jdoe", "secret", "", false);
            JavaScriptArray foundWithCookie = forms.LookupPatients(request);

            Assert.Equal("Doe, John", ((JavaScriptObject)found.Single())["name"]);
            Assert.Equal("1001", ((JavaScriptObject)foundWithCookie.Single())["id"]);
        }

        [Fact]
        public void WebServiceTransportCarriesEveryKindOfReply()
        {
            // Repeats one of each kind of call over the web service transport: a status check,
            // JSON, a provider list, a store, binary PDF data and an audit.
            WebServiceCommunicationManager manager = _server.WebServiceManager();
            ToolkitHelper toolkit = (ToolkitHelper)manager.ToolkitHelper;

            bool online = toolkit.GetServerOnlineStatus();
            JavaScriptObject document = toolkit.GetDocumentJson(ToolkitTestServer.ConsentArgs().DocumentList, -1, 5, 3, false);
            List<IProviderItem> providers = toolkit.GetMatchingProviders("garcia");
            int storedId = ToolkitTestServer.StoredId(toolkit.StoreDocument(ConsentWithPatientName(toolkit, "John Doe"), -1, false));
            string preview = Encoding.ASCII.GetString(toolkit.GetPreviewDocument(storedId, 5, 3).ToArray());
            // The audit reaches the server on its own, so it is fetched through WaitForAudits and
            // is expected to be the only recorded call.
            toolkit.AuditSignatureCleared("1204", DateTime.Now, ConsentInstance());

            Assert.True(online);
            Assert.Equal(4, ((JavaScriptArray)document["fields"]).Count);
            Assert.Equal("Garcia, Maria DO", providers.Single().DisplayName);
            Assert.StartsWith("%PDF-", preview);
            Assert.Equal("328", WaitForAudits(1).Single().Get("auditActionType"));
        }

        [Fact]
        public void DocumentOfSeveralActivityProfilesAsksForOne()
        {
            IToolkitHelper toolkit = _server.HttpManager().ToolkitHelper;

            // With -1 as the last argument, the server cannot pick among the document's several
            // profiles and replies with an exception document. Passing 2 picks one, and the normal
            // document with field 2002 comes back.
            XmlDocument ambiguous = toolkit.GetDocumentDOM(ToolkitTestServer.DocumentArgs(20, "Cardiac Consent", 5, -1));
            XmlDocument chosen = toolkit.GetDocumentDOM(ToolkitTestServer.DocumentArgs(20, "Cardiac Consent", 5, 2));

            Assert.True(DocumentSchemaXPathManager.IsToolkitException(ambiguous));
            // GetDapMessage parses the exception document into a typed wrapper that lists each
            // candidate with its parent, category and specialty.
            ToolkitExceptionWrapper error = new DocumentSchemaXPathManager().GetDapMessage(ambiguous);
            Assert.Equal(ToolkitExceptionType.MultipleDAPException, error.ExceptionType);
            Assert.Equal("document", error.DapAssignmentLevel);
            Assert.Equal(new[] { "Cardiac Surgery", "Cardiac Imaging" }, error.DapList.Select(d => d.Name));
            Assert.Equal("Imaging Services", error.DapList[1].ParentName);
            Assert.Equal(5, error.DapList[1].CategoryId);
            Assert.Equal("Cardiology", error.DapList[1].SpecialtyName);
            Assert.False(DocumentSchemaXPathManager.IsToolkitException(chosen));
            Assert.NotNull(chosen.SelectSingleNode("//field[@id='2002']"));
        }
    }
}
