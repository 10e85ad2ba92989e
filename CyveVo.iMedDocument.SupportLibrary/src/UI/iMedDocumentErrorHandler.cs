/*
 * Exposes a static method that takes an error XmlDocument; its body is empty, so calls return at
 * once.
 */
using System.Xml;
using System.Windows.Forms;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class iMedDocumentErrorHandler
    {
        public iMedDocumentErrorHandler()
        {

        }

        public static void DisplayServerErrorMessage(XmlDocument pErrorDOM)
        {
        }
    }
}
