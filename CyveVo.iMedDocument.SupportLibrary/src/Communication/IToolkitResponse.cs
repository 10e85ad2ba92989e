using System.Collections.Specialized;
using System.Xml;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public interface IToolkitResponse
    {
        IToolkitResponse Copy();

        XmlDocument AuditableResponse { get; }
        string ResponseMimeType { get; set; } //will end up being the client response content type.
        string ClientResponse { get; set; }//the result as a string!		       
        XmlDocument ClientResponseDOM { get; }//server doms
        XmlDocument ErrorDOM { get; }//an error dom...
        bool IsErrorResponse { get; }
        NameValueCollection Headers { get; }
        /// <summary>
        /// A response may carry bytes as well as, or in place of, the ClientResponse text, so check
        /// HasBinaryResponse first.
        /// </summary>
        byte[] BinaryResponse { get; set; }
        bool HasBinaryResponse { get; }
        /// <summary>
        /// SessionKey is typed object, so any key type can be used.
        /// </summary>
        bool SaveToSession { get; set; }
        object SessionKey { get; set; }
    }
}
