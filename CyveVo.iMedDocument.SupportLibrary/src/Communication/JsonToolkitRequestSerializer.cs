/*
 * Turns a ToolkitRequest into one name=value string. Serialize appends, in order, the entries of
 * Detail.Parameters, four environment values, locale, patientId, patientName and userName, then a
 * documentKey built from the document references. Each pair ends in '&', and the last one is cut
 * off before returning.
 */
using System;
using System.Text;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    /// <summary>
    /// Builds a query string of the form name=value&amp;name=value. Values are URL-encoded, so a
    /// value containing '&amp;' or '=' stays one value.
    /// </summary>
    public class JsonToolkitRequestSerializer
    {
        public JsonToolkitRequestSerializer()
        {
        }

        #region Methods

        /// <summary>
        /// The environment, locale, patient and user pairs are appended without any condition. The
        /// builder therefore always holds at least eight pairs, so the final trim always removes an
        /// '&amp;' and never touches a value.
        /// </summary>
        public string Serialize(ToolkitRequest pToolkitRequest)
        {
            StringBuilder builder = new StringBuilder();
            AddParameters(pToolkitRequest, builder);
            AddEnvironmentParameters(pToolkitRequest, builder);
            AddParameterToRequest(builder, "locale", pToolkitRequest.RequestLocale);
            AddParameterToRequest(builder, "patientId", pToolkitRequest.PatientId);
            AddParameterToRequest(builder, "patientName", pToolkitRequest.PatientName);
            AddParameterToRequest(builder, "userName", pToolkitRequest.UserName);
            AddDocumentKey(pToolkitRequest, builder);
            //There is always an extra '&' at the end, need to remove it
            builder.Length -= 1;                        
          
            return builder.ToString();
        }

        private void AddParameters(ToolkitRequest pToolkitRequest, StringBuilder pRequestBuilder)
        {
            // NameValueCollection's indexer returns every value stored under a key joined by
            // commas. A key added twice with "1" and "2" is therefore sent once as "1,2", with the
            // comma URL-encoded.
            System.Collections.Specialized.NameValueCollection paramList = pToolkitRequest.Detail.Parameters;
            foreach (string key in paramList.Keys)
            {
                AddParameterToRequest(pRequestBuilder, key, paramList[key]);
            }
        }

        private void AddEnvironmentParameters(ToolkitRequest pToolkitRequest, StringBuilder pRequestBuilder)
        {
            AddParameterToRequest(pRequestBuilder, "activeXVersion", pToolkitRequest.Environment.ActiveXVersion);
            AddParameterToRequest(pRequestBuilder, "computerName", pToolkitRequest.Environment.ComputerName);
            AddParameterToRequest(pRequestBuilder, "domain", pToolkitRequest.Environment.Domain);
            AddParameterToRequest(pRequestBuilder, "loggedInUser", pToolkitRequest.Environment.LoggedInUser);
        }

        private void AddParameterToRequest(StringBuilder pRequestBuilder, string pParameterName, string pParameterValue)
        {
            // Only the value is URL-encoded; the name is appended as given. UrlEncode returns null
            // for a null value, and concatenation turns that into nothing, so a null value yields
            // "name=&".
            pRequestBuilder.Append(pParameterName + "=" + System.Web.HttpUtility.UrlEncode(pParameterValue) + "&");
        }

        /// <summary>
        /// Joins each reference's DocumentId with a status letter: 'P' when PossibleStatus is true,
        /// else 'D'. For example, references 12 (possible) and 7 (not possible) give "12P7D".
        /// </summary>
        private void AddDocumentKey(ToolkitRequest pToolkitRequest, StringBuilder pRequestBuilder)
        {

            StringBuilder builder = new StringBuilder();

            foreach (ToolkitRequest.DocumentInfo info in pToolkitRequest.DocumentReferences)
            {
                builder.Append(info.DocumentId);

                if (info.PossibleStatus)
                {
                    builder.Append("P");
                }
                else
                {
                    builder.Append("D");
                }
            }

            string documentKey = builder.ToString();
            // With no references the key is empty and the documentKey pair is left out entirely.
            if (!string.IsNullOrEmpty(documentKey))
            {
                AddParameterToRequest(pRequestBuilder, "documentKey", documentKey);
            }
        }

        #endregion
    }
}
