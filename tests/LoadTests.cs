using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Canvas = CyveVo.iMed4Web.Controls.SignatureCanvas;
using CyveVo.iMedDocument.SignatureControl.CaptureDevices;
using CyveVo.iMedDocument.SupportLibrary.Communication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyveVo.Tests
{
    /// <summary>
    /// Each part loads and runs under Mono and Xvfb.
    /// </summary>
    public class LoadTests
    {
        [Fact]
        public void SignatureImageComesBackEqualThroughCompression()
        {
            var image = new Bitmap(382, 132);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                g.DrawLine(Pens.Black, 10, 10, 300, 100);
            }
            var bmp = new MemoryStream();
            image.Save(bmp, ImageFormat.Bmp);
            byte[] original = bmp.ToArray();

            byte[] compressed = CompressionUtilities.CompressSignatureBytes(bmp);
            byte[] uncompressed = CompressionUtilities.UncompressSignatureBytes(compressed, original.Length);

            Assert.True(compressed.Length < original.Length / 4);
            Assert.Equal(original, uncompressed.Take(original.Length));
        }

        [Fact]
        public void SignatureCanvasInAFormUsesMouseDrawingWithoutADevice()
        {
            using (var form = new Form())
            {
                var canvas = new Canvas();
                form.Controls.Add(canvas);
                form.Show();

                Assert.Equal("Draw", canvas.CaptureDeviceType);
            }
        }

        [Fact]
        public void RequestForOneActionSerializesToXmlNamingTheAction()
        {
            var builder = new ToolkitRequestBuilder(new HttpParamsContainer(true));
            builder.SetCurrentAction(Enums.RequestActionType.ProviderList);
            builder.ProviderListRequest.SearchTerm = "smith";
            builder.AddLocaleIdToRequest(1);

            var request = new XmlDocument();
            request.LoadXml(builder.GetToolkitRequest(false));

            XmlElement node = (XmlElement)request.SelectSingleNode("/iMedToolkitRequest/request");
            Assert.Equal("11", node.GetAttribute("type"));
            Assert.Equal("ProviderCommand", node.GetAttribute("name"));
            Assert.Equal("smith", node.GetAttribute("searchTerm"));
        }
    }
}
