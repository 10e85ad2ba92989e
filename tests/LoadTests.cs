using System.Windows.Forms;
using Canvas = CyveVo.iMed4Web.Controls.SignatureCanvas;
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
        public void SignatureCanvasInAFormUsesMouseDrawingWithoutADevice()
        {
            using (var form = new Form())
            {
                var canvas = new Canvas();
                form.Controls.Add(canvas);
                // Showing the form makes the canvas live before its device type is read.
                form.Show();

                // With no pad attached, the canvas is expected to fall back to mouse drawing.
                Assert.Equal("Draw", canvas.CaptureDeviceType);
            }
        }
    }
}
