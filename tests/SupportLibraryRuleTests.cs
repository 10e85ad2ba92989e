/*
 * Checks how the support library reads and builds key strings, request parameters and server
 * replies, how it works out field completion and multi-select values, and how a few sizing and
 * format types behave. Each test builds its inputs in memory, most of them XML through the Xml
 * helper. Values that later steps change are captured into locals first, and all assertions run at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;
using CyveVo.iMedDocument.SupportLibrary.Common.Settings;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using CyveVo.iMedDocument.SupportLibrary.UI;
using Xunit;

namespace CyveVo.Tests
{
    /// <summary>
    /// The rules that the support library's requests and readers rest on.
    /// </summary>
    public class SupportLibraryRuleTests
    {
        /// <summary>
        /// LoadXml throws on malformed markup, so a typo in a test's XML fails that test before any
        /// assertion.
        /// </summary>
        private static XmlDocument Xml(string pXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(pXml);
            return document;
        }

        [Fact]
        public void AdhReadsAndBuildsKeyStrings()
        {
            // The key string uses ^ between pairs and = between name and value; the doubled ^
            // leaves an empty pair, name=a=b has a second =, and empty= has no value.
            Adh adh = new Adh("categoryId=5^^isComboFavorite=1^possible=0^name=a=b^empty=");
            string key = string.Empty;
            adh.Put(ref key, "documentId", 12);
            adh.Put(ref key, "possible", true);

            // Lookup ignores case, so categoryid finds categoryId and gives 5, while a name not
            // present returns the default given, -99.
            Assert.Equal(5, adh.GetInt("categoryid", -99));
            Assert.Equal(-99, adh.GetInt("packageMapId", -99));
            Assert.True(adh.GetBool("isComboFavorite", false));
            // Values 1 and 0 read as true and false; a missing name and a name with an empty value
            // both fall back to the default.
            Assert.False(adh.GetBool("possible", true));
            Assert.True(adh.GetBool("missing", true));
            Assert.True(adh.GetBool("empty", true));
            // For name=a=b only the text up to the next = comes back, so the value is a.
            Assert.Equal("a", adh.Get("name"));
            Assert.Null(adh.Get("empty"));
            // GetInt without a default throws on the empty value, and the exception names the key.
            Assert.Equal("empty", Assert.Throws<InvalidParameterException>(() => adh.GetInt("empty")).InvalidParameterName);
            // Put appends ^name=value to the string it is given, writing true as 1: from an empty
            // key this gives ^documentId=12^possible=1, and parsing that back and calling ToString
            // drops the leading ^.
            Assert.Equal("^documentId=12^possible=1", key);
            Assert.Equal("documentId=12^possible=1", new Adh(key).ToString());
            // This constructor takes the pair separator and the name-value separator, here | and
            // :.
            Assert.Equal("a:1|b:2", new Adh("a:1|b:2", '|', ":").ToString());
        }

        [Fact]
        public void ContextParametersPutTheContextFirstAndTheLastRepeatLast()
        {
            // PatientId and LoggedInUser are set on the context itself, and ParameterDelimiter ;
            // splits AdditionalParameters.
            Context context = new Context { ParameterDelimiter = ';', PatientId = "1001", LoggedInUser = "clinic\\jane" };

            context.AdditionalParameters = "PatientId=999;site=north;site=south;flag";
            Dictionary<string, string> parameters = context.GetAllRequestParameters();
            context.UserName = "jdoe";
            string resolved = context.ResolvedUserName;
            context.AdditionalParameters = "room=4";

            // The context's PatientId 1001 wins over PatientId=999 in the additional parameters;
            // site given twice keeps its last value, south; flag, which has no =, is left out.
            Assert.Equal("1001", parameters["PatientId"]);
            Assert.Equal("south", parameters["site"]);
            Assert.False(parameters.ContainsKey("flag"));
            // UserName was not set when the parameters were built, so the UserName parameter came
            // from LoggedInUser; once UserName is set, ResolvedUserName returns it instead.
            Assert.Equal("clinic\\jane", parameters["UserName"]);
            Assert.Equal("jdoe", resolved);
            // ExternalParameters follows the latest AdditionalParameters, so only room remains.
            Assert.Equal(new[] { "room" }, context.ExternalParameters.Keys);
        }

        [Fact]
        public void RequestDetailKeepsEveryParameterNameAndOnlyKnownFormats()
        {
            RequestDetail detail = new RequestDetail((int)Enums.RequestActionType.GetStoredDocument);
            detail.AddParameter("categoryId", "5");
            detail.AddParameter("categoryId", "6");
            detail.AddRequestContentParameter("iMedStoredDocument", "one", true);
            detail.AddRequestContentParameter("iMedStoredDocument", "two", true);
            detail.ParseOutputFormat("Pdf");

            // A name added twice keeps both values, which the collection returns as 5,6; a content
            // parameter added twice keeps only the last, two.
            Assert.Equal("5,6", detail.Parameters["categoryId"]);
            Assert.Equal("two", detail.ContentParametersCData["iMedStoredDocument"]);
            Assert.True(detail.HasParameter("iMedStoredDocument"));
            // RequestTypeString is the name of the action passed to the constructor; without one
            // it is null.
            Assert.Equal("GetStoredDocument", detail.RequestTypeString);
            // ParseOutputFormat accepts Pdf for OutputFormat.PDF; tif throws a plain Exception and
            // leaves the earlier PDF in place.
            Assert.Throws<Exception>(() => detail.ParseOutputFormat("tif"));
            Assert.Equal(Enums.OutputFormat.PDF, detail.OutputFormat);
            Assert.Null(new RequestDetail().RequestTypeString);

            // Replacing Parameters with a new collection also makes HasParameter stop reporting
            // the content parameter name; only the new storedDocumentId is found.
            detail.Parameters = new NameValueCollection { { "storedDocumentId", "3" } };
            Assert.False(detail.HasParameter("iMedStoredDocument"));
            Assert.True(detail.HasParameter("storedDocumentId"));
        }

        [Fact]
        public void HttpParametersReachEveryActionFromTheDefaults()
        {
            HttpParamsContainer defaults = new HttpParamsContainer(true);
            HttpParamsContainer action = new HttpParamsContainer(false);
            HttpParamsContainer nested = new HttpParamsContainer(false);
            // Containers are linked before ServerName is set: action is a direct constituent of
            // the defaults, nested only of action, and late is linked after the set.
            defaults.AddConstituentContainer(action);
            action.AddConstituentContainer(nested);
            defaults.ServerName = "http://first";
            HttpParamsContainer late = new HttpParamsContainer(false);
            defaults.AddConstituentContainer(late);
            defaults.HttpMethod = Enums.HttpMethod.Get;

            // A set on the defaults reaches only the containers linked to it at that moment, one
            // level down: action gets the server name, nested and late do not, yet late gets
            // HttpMethod, which was set after it was linked.
            Assert.Equal("http://first", action.ServerName);
            Assert.Null(nested.ServerName);
            Assert.Null(late.ServerName);
            Assert.Equal(Enums.HttpMethod.Get, late.HttpMethod);

            HttpCommunicationManager manager = new HttpCommunicationManager();
            // The manager's DefaultHttpParameters reach the request builder's requests, so
            // GetDocumentRequest sees the server name set here.
            manager.DefaultHttpParameters.ServerName = "http://toolkit";
            manager.RequestBuilder.StoreRequest.IsUpdateDocumentRequest = true;
            Assert.Equal("http://toolkit", manager.RequestBuilder.GetDocumentRequest.HttpParameters.ServerName);
            // A store request marked as an update is expected to use Post without Base64 encoding.
            Assert.False(manager.RequestBuilder.StoreRequest.HttpParameters.Base64Encoded);
            Assert.Equal(Enums.HttpMethod.Post, manager.RequestBuilder.StoreRequest.HttpParameters.HttpMethod);
        }

        private static ToolkitFieldListItem Item(int pId, string pText, bool pSelected)
        {
            // Each list item carries its text under locale 1.
            ToolkitFieldListItem item = new ToolkitFieldListItem { Id = pId, Selected = pSelected };
            item.AddValue(1, pText);
            return item;
        }

        [Fact]
        public void FieldCompletionFollowsTheFieldKind()
        {
            ToolkitField radio = new ToolkitField { Type = (int)ToolkitField.FieldTypes.RADIO };
            radio.AddFieldListItem(Item(1, "Yes", false));
            radio.SetValue(1, "Yes");
            radio.CheckForComplete();
            // A radio field with a value but no selected item is not complete, and selecting the
            // item completes it; a checkbox, by contrast, is complete with the value alone.
            bool radioWithValueOnly = radio.Complete;
            radio.ListItems[0].Selected = true;
            radio.CheckForComplete();

            ToolkitField checkbox = new ToolkitField { Type = (int)ToolkitField.FieldTypes.CHECKBOX };
            checkbox.AddFieldListItem(Item(1, "Yes", false));
            checkbox.SetValue(1, "Yes");
            checkbox.CheckForComplete();

            ToolkitField text = new ToolkitField { Type = (int)ToolkitField.FieldTypes.TEXTBOX };
            // Locale 1 gets a and locale 2 an empty string, so the field is not complete until
            // SetValue without a locale gives every locale a value.
            text.SetValue(1, "a");
            text.SetValue(2, "");
            text.CheckForComplete();
            bool withOneLocaleEmpty = text.Complete;
            text.SetValue("b");
            text.CheckForComplete();
            bool withEveryLocale = text.Complete;
            // Clear keeps both locale entries but empties them, and Complete reads false
            // afterwards without another CheckForComplete call.
            text.Clear();

            SignatureField signature = new SignatureField { Type = (int)ToolkitField.FieldTypes.SIGNATURE, SignatureMethod = SignatureField.SignatureMethodType.Electronic };
            signature.CheckForComplete();
            // An electronic signature is complete only once SignatureTimestamp is set; Clear makes
            // it incomplete again and sets SignatureMethodString to none.
            bool unsigned = signature.Complete;
            signature.SignatureTimestamp = "2026-12-14 10:00";
            signature.CheckForComplete();
            bool signed = signature.Complete;
            signature.Clear();

            Assert.False(radioWithValueOnly);
            Assert.True(radio.Complete);
            Assert.True(checkbox.Complete);
            Assert.False(withOneLocaleEmpty);
            Assert.True(withEveryLocale);
            Assert.False(text.Complete);
            Assert.Equal(new[] { "", "" }, text.Values.Values);
            Assert.False(unsigned);
            Assert.True(signed);
            Assert.False(signature.Complete);
            Assert.Equal("none", signature.SignatureMethodString);
        }

        [Fact]
        public void MultiSelectValuesJoinTheSelectedItemsWithTheDelimiter()
        {
            // Items 1 and 3 are selected, and item 3's text starts with a space.
            List<ToolkitFieldListItem> items = new List<ToolkitFieldListItem> { Item(1, "Bleeding", true), Item(2, "Infection", false), Item(3, " Scarring", true) };
            ListItemDelimiterProperties after = new ListItemDelimiterProperties(",");
            ListItemDelimiterProperties before = new ListItemDelimiterProperties("- ");
            ListItemDelimiterProperties lone = new ListItemDelimiterProperties("-");

            // With a comma after each value, the selected texts are joined without spaces, so the
            // leading space of Scarring is trimmed; with a dash and space the delimiter comes
            // before each value and each value gets its own line, joined by a carriage return and
            // line feed.
            Assert.Equal("Bleeding,Scarring", ToolkitFieldHelper.ConstructMultiSelectValue(1, items, after));
            Assert.True(before.DelimiterBeforeValue);
            Assert.Equal("- Bleeding\r\n- Scarring", ToolkitFieldHelper.ConstructMultiSelectValue(1, items, before));
            // A lone dash is kept as the delimiter but not placed before values; the two
            // delimiters differ only by the trailing space.
            Assert.False(lone.DelimiterBeforeValue);
            Assert.Equal("-", lone.MultiSelectDelimiter);
            // No selected item gives an empty string, and an empty delimiter is rejected by the
            // constructor.
            Assert.Equal(string.Empty, ToolkitFieldHelper.ConstructMultiSelectValue(1, new List<ToolkitFieldListItem> { Item(1, "No", false) }, after));
            Assert.Throws<ArgumentOutOfRangeException>(() => new ListItemDelimiterProperties(string.Empty));
        }

        [Fact]
        public void SchemaVersionPicksTheFieldLayout()
        {
            // This document has no version attribute and keeps prompt, value, value token and
            // display names as children of one field element; its display names cover locales 1
            // and 2.
            XmlDocument flat = Xml("<compiledDocument><fields><field id='7' type='2'><name>Allergy|2</name>" +
                "<prompt localeId='1'>Allergies</prompt><value localeId='1'>None</value><valueToken localeId='1'>&lt;%=allergy%&gt;</valueToken>" +
                "<displayNames><displayName localeId='1' type='long'>Allergy|2</displayName><displayName localeId='2' type='long'>Alergia</displayName></displayNames>" +
                "</field></fields></compiledDocument>");
            // A manager made from a document with version 201101 still reads the locales of the
            // flat document, and finds only locale 1.
            DocumentSchemaXPathManager unknown = new DocumentSchemaXPathManager(Xml("<compiledDocument version='201101'/>"));

            ToolkitField field = ToolkitFieldHelper.GetToolkitFieldsFromDocument(flat, false)[0];

            Assert.Equal(new List<int> { 1 }, unknown.GetDocumentLocales(flat));
            Assert.Equal("Allergies", field.GetPrompt());
            Assert.Equal("None", field.GetValue(1));
            // The escaped token in the XML comes back unescaped, as <%=allergy%>.
            Assert.Equal("<%=allergy%>", field.GetValueToken(1));
            // Only locale 1 keeps a long display name, with its |2 suffix cut off; the Alergia
            // entry for locale 2 is dropped.
            Assert.Equal(new Dictionary<int, string> { { 1, "Allergy" } }, field.LongDisplayNames);
            // Values absent from the XML take defaults: parent field none, multi-select delimiter
            // comma, enabled and complete.
            Assert.Equal("none", field.ParentFieldName);
            Assert.Equal(",", field.MultiSelectDelimiter);
            Assert.True(field.Enabled);
            Assert.True(field.Complete);
        }

        [Fact]
        public void RepliesAreReadAsSuccessOrError()
        {
            // Success can come from a status element of ok, a status attribute of success, or a
            // node matching the XPath given as the second argument.
            ToolkitGenericResponse status = new ToolkitGenericResponse(Xml("<reply><status>ok</status></reply>"));
            ToolkitGenericResponse successAttribute = new ToolkitGenericResponse(Xml("<request type='Favorites' status='success'><message>done</message></request>"));
            ToolkitGenericResponse stored = new ToolkitGenericResponse(Xml("<iMedStoredDocument storedXmlDocumentId='3'/>"), "//iMedStoredDocument[@storedXmlDocumentId]");
            ToolkitExceptionWrapper noDap = new ToolkitExceptionWrapper(Xml("<request type='DAP Selection' errorType='NoDAP'><message>Choose a profile.</message></request>"));

            Assert.True(status.IsSuccess);
            Assert.True(successAttribute.IsSuccess);
            Assert.True(stored.IsSuccess);
            // A null reply is read as a failure rather than throwing.
            Assert.False(CommunicationUtilities.GetGenericResponse(null).IsSuccess);
            // A result code that is not a number makes the confirmation's constructor throw
            // FormatException.
            Assert.Throws<FormatException>(() => new ElectronicSignatureConfirmation(Xml("<r><result><code>x</code><message/></result><userMessage/></r>")));
            // errorType NoDAP maps to NoDAPException, the message element becomes Message, and
            // with no list in the reply DapList stays null.
            Assert.Equal(ToolkitExceptionType.NoDAPException, noDap.ExceptionType);
            Assert.Equal("Choose a profile.", noDap.Message);
            Assert.Null(noDap.DapList);
        }

        [Fact]
        public void ListMetadataFlagsFollowTheirIdsAndKeys()
        {
            int favorites = (int)AdapterViewItem.AdapterViewItemType.Favorites;
            BaseListItemMetadata single = new BaseListItemMetadata("categoryId=5^specialtyId=3^isComboFavorite=0", favorites, false);
            BaseListItemMetadata saved = new BaseListItemMetadata("categoryId=0", (int)AdapterViewItem.AdapterViewItemType.Saved, false);
            // Setting IsCombinationFavorite rewrites the key to isComboFavorite=1 and the item
            // stops being a single favourite; an item built from that new key equals it.
            single.IsCombinationFavorite = true;
            DocumentRequestEventArgs fromFirstDocument = new DocumentRequestEventArgs(
                new List<ToolkitRequest.IDocumentInfo> { new ToolkitRequest.DocumentInfo(12, false, 1, "", "General Consent", 5) }, -1, -1, false, -1, 3, false);
            DocumentRequestEventArgs complete = new DocumentRequestEventArgs((int)PatientDocumentCategory.Complete, 4, 3, false, true);

            Assert.Contains("isComboFavorite=1", single.DomKey);
            Assert.False(single.IsSingleFavorite);
            Assert.True(single.Equals(new BaseListItemMetadata(single.DomKey, favorites, false)));
            // In the Saved view, categoryId 0 makes the item a stored or saved document that
            // counts as complete, not incomplete.
            Assert.True(saved.IsStoredOrSavedDocument);
            Assert.True(saved.IsCompleteDocument);
            Assert.False(saved.IsIncompleteDocument);
            // The event built from a document list reports CategoryId 5, the last value given to
            // its DocumentInfo, and counts as incomplete; the one built with
            // PatientDocumentCategory.Complete counts as complete.
            Assert.Equal(5, fromFirstDocument.CategoryId);
            Assert.True(fromFirstDocument.IsIncompleteDocument);
            Assert.True(complete.IsCompleteDocument);
        }

        [Fact]
        public void DocumentListItemComesBackFromItsDomKey()
        {
            XmlElement node = Xml("<document documentId='42' storedXmlDocumentId='1' documentType='1' possible='1' name='Wound Care' packageMapId='-1'/>").DocumentElement;
            // The node gives the document id, stored document id 1 and possible 1; the Saved view,
            // category 21 and specialty 3 are passed alongside it.
            DocumentListItemMetadata item = new DocumentListItemMetadata(node, (int)AdapterViewItem.AdapterViewItemType.Saved, 21, 3, false, "2026/12/14 10:00:00");

            // Rebuilding from DomKey and Name must restore stored id, category, specialty and the
            // possible flag, so DomKey has to carry all of them.
            DocumentListItemMetadata rebuilt = new DocumentListItemMetadata(item.DomKey, item.Name);
            BaseListItemMetadata fromKey = new BaseListItemMetadata(item.DomKey, item.ViewTypeId, false);
            DocumentListItemMetadata clone = item.Clone();

            Assert.Equal(1, rebuilt.StoredDocumentId);
            Assert.Equal(21, rebuilt.CategoryId);
            Assert.Equal(3, rebuilt.SpecialtyId);
            Assert.True(rebuilt.IsPossible);
            Assert.True(rebuilt.IsStoredOrSavedDocument);
            // Passing the key through BaseListItemMetadata leaves it unchanged, and a second pass
            // still yields specialty 3.
            Assert.Equal(item.DomKey, fromKey.DomKey);
            Assert.Equal(3, new BaseListItemMetadata(fromKey.DomKey, item.ViewTypeId, false).SpecialtyId);
            // Clone keeps the possible flag, which shows as the status string Possible.
            Assert.True(clone.IsPossible);
            Assert.Equal("Possible", clone.PossibleStatusString);
        }

        [Fact]
        public void AutoresizeLabelGrowsWhenItsTextWrapsAtTheWidthMeasured()
        {
            using (Form form = new Form())
            {
                AutoresizeLabel label = new AutoresizeLabel { Width = 120 };
                form.Controls.Add(label);
                form.Show();

                label.Text = "Consent";
                // One line of short text at width 120 gives the baseline height for the wrapped
                // text below.
                int oneLine = label.Height;
                label.Text = "I consent to the procedure explained to me, with its risks and benefits.";
                ControlSize narrow = new ControlSize(label.Text, label.Font, label, 60);
                ControlSize empty = new ControlSize(null, label.Font, label, 120);

                // The long text must wrap to more than two lines at width 120, and measured at 60
                // it must need more height than the label has at 120; null text measures as a
                // single line.
                Assert.True(label.Height > 2 * oneLine);
                Assert.True(narrow.CalculatedHeight > label.Height);
                Assert.Equal(empty.SingleLineHeight, empty.CalculatedHeight);
            }
        }

        [Fact]
        public void DisplayFormatKeepsItsBackColourAndPositioningWhenCopied()
        {
            // The colours are passed as Red then Blue and BackColor must be Red; the relative
            // positioning values are set afterwards through properties.
            DisplayFormat format = new DisplayFormat(SystemDefaults.Fonts.Text, 200, 10, DisplayFormat.Alignment.Left, 20, 5, Color.Red, Color.Blue)
            {
                UseRelativePositioning = true,
                RelativeXOffset = 7,
                RelativeYOffset = 9,
                OverrideParentPosition = true
            };

            // The copy constructor must carry the back colour and all four positioning values.
            DisplayFormat copy = new DisplayFormat(format);

            Assert.Equal(Color.Red, format.BackColor);
            Assert.Equal(Color.Red, copy.BackColor);
            Assert.True(copy.UseRelativePositioning);
            Assert.Equal(7, copy.RelativeXOffset);
            Assert.Equal(9, copy.RelativeYOffset);
            Assert.True(copy.OverrideParentPosition);
        }

        [Fact]
        public void HttpTransportAcceptsSoundCertificatesAndOutlivesAnUnansweredRequest()
        {
            // AsyncTimeoutCallback is private, so it is reached by reflection; called with a
            // request that was never sent and true, it must return without throwing, since an
            // exception would surface as TargetInvocationException and fail the test.
            MethodInfo timeout = typeof(HttpCommunicationManager).GetMethod("AsyncTimeoutCallback", BindingFlags.NonPublic | BindingFlags.Static);
            AsyncRequestState state = new AsyncRequestState { Request = WebRequest.Create("http://localhost/"), RequestMessage = "audit" };

            timeout.Invoke(null, new object[] { state, true });

            // ValidateServerCertificate accepts a certificate reported with SslPolicyErrors.None
            // and rejects one with a chain error.
            Assert.True(BaseWebCommunicationManager.ValidateServerCertificate(null, null, null, SslPolicyErrors.None));
            Assert.False(BaseWebCommunicationManager.ValidateServerCertificate(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
        }
    }
}
