/*
 * Runs whole capture sessions two ways: through the SignatureCanvas control placed on a Form, and
 * through capture devices built directly on a Panel that the constructor puts on the same form.
 * Strokes come from MousePen and devices from StandInDevices, and results are checked by decoding
 * the produced image bytes and testing pixels for ink. Each test collects values as the session
 * runs and asserts at the end; Dispose releases the form with its panel and canvases, then the
 * device settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxGIIEPADLib;
using CyveVo.iMedDocument.SignatureControl.CaptureDevices;
using CyveVo.iMedDocument.SupportLibrary.UI;
using Topaz;
using Xunit;
using Canvas = CyveVo.iMed4Web.Controls.SignatureCanvas;

namespace CyveVo.Tests
{
    /// <summary>
    /// Signature capture from start to end, through SignatureCanvas as a page hosts it or through
    /// the capture devices as the canvas makes them, on the mouse or the stand-in devices.
    /// </summary>
    public sealed class SignatureCaptureTests : IDisposable
    {
        private readonly Form _form = new Form();
        private readonly Panel _panel = new Panel();
        private readonly StandInDevices _devices = new StandInDevices();

        public SignatureCaptureTests()
        {
            // The panel is a child of the form, so disposing the form also disposes the panel and
            // the controls the devices put on it.
            _form.Controls.Add(_panel);
        }

        public void Dispose()
        {
            _form.Dispose();
            _devices.Dispose();
        }

        private Canvas NewCanvas()
        {
            // ShowErrorsInActiveX is turned off for every canvas, and each canvas joins the form
            // so Dispose releases it.
            Canvas canvas = new Canvas { ShowErrorsInActiveX = false };
            _form.Controls.Add(canvas);
            return canvas;
        }

        private static SignatureField Field()
        {
            return new SignatureField { Name = "Patient Signature", Id = "1204" };
        }

        [Fact]
        public void MouseSignatureIsCompletedEncodedAndCleared()
        {
            // With no device attached the canvas is expected to use Draw and to capture on its one
            // PictureBox.
            Canvas canvas = NewCanvas();
            bool completed = false;
            canvas.SignatureCompleted += () => completed = true;

            canvas.StartCapture();
            MousePen.Line(canvas.Controls.OfType<PictureBox>().Single(), 40, 200, 60);
            // EndCapture is expected to raise SignatureCompleted; the PNG then carries ink on the
            // y 60 stroke and none at y 100.
            canvas.EndCapture();
            Image png = MousePen.Decode(canvas.PngImageBytes);
            string bmp = canvas.EncodedBmpImageString;
            bool hadData = canvas.HasSignatureData;
            // ClearCanvas empties the signature: HasSignatureData turns false and PngImageBytes is
            // empty, so EncodedPngImageString must be the Base64 of an empty array, an empty
            // string.
            canvas.ClearCanvas();

            Assert.Equal("Draw", canvas.CaptureDeviceType);
            Assert.True(completed);
            Assert.True(hadData);
            Assert.True(MousePen.HasInk(png, 120, 60));
            Assert.False(MousePen.HasInk(png, 120, 100));
            Assert.NotEmpty(bmp);
            Assert.False(canvas.HasSignatureData);
            Assert.Empty(canvas.PngImageBytes);
            Assert.Equal(Convert.ToBase64String(canvas.PngImageBytes), canvas.EncodedPngImageString);
        }

        [Fact]
        public void SignatureLoadsBackFromFileBytesAndBase64()
        {
            WindowsDrawCaptureDevice device = new WindowsDrawCaptureDevice(_panel, Field(), 0);
            // The viewer is a second device on the same panel, index 1, that only loads images;
            // each load replaces its picture, so ink is checked right after each one.
            WindowsDrawCaptureDevice viewer = new WindowsDrawCaptureDevice(_panel, new SignatureField { Name = "Viewer", Id = "2" }, 1);
            string file = Path.GetTempFileName();
            device.StartCapture();
            MousePen.Line(device.SignaturePad, 40, 200, 60);
            device.EndCapture();

            device.SaveSignatureToFile(file);
            viewer.LoadSignatureFromFile(file);
            bool fromFile = MousePen.HasInk(viewer.SignaturePad.Image, 120, 60);
            viewer.LoadSignatureFromByteArray(device.PngImageBytes);
            bool fromBytes = MousePen.HasInk(viewer.SignaturePad.Image, 120, 60);
            // The compressed Base64 form needs the device's UncompressedSize to load; restoring it
            // by hand through CompressionUtilities must give exactly that many bytes.
            viewer.LoadSignatureFromBase64String(device.GetCompressedEncodedImage(true), device.UncompressedSize);
            bool fromCompressed = MousePen.HasInk(viewer.SignaturePad.Image, 120, 60);
            long restoredLength = CompressionUtilities.UncompressSignatureBytes(Convert.FromBase64String(device.GetCompressedEncodedImage(true)), device.UncompressedSize).Length;
            // The uncompressed Base64 form is passed with a size of 0 and must still load.
            viewer.LoadSignatureFromBase64String(device.GetCompressedEncodedImage(false), 0);
            bool fromUncompressed = MousePen.HasInk(viewer.SignaturePad.Image, 120, 60);
            File.Delete(file);

            Assert.True(fromFile);
            Assert.True(fromBytes);
            Assert.True(fromCompressed);
            Assert.Equal(device.UncompressedSize, restoredLength);
            Assert.True(fromUncompressed);
            // Every image loaded came from the y 60 stroke, so the last one has no ink at y 100.
            Assert.False(MousePen.HasInk(viewer.SignaturePad.Image, 120, 100));
        }

        [Fact]
        public void TopazTabletCapturesClearsFromItsHotspotAndCancels()
        {
            // Tablet setting 11,2000 gives an LCD 4x3 model, as the metrics assertions below
            // check.
            _devices.AttachTopaz("11,2000");
            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);
            TopazCaptureDevice device = new TopazCaptureDevice(_panel, Field(), 0, metrics, true);
            SigPlusNET tablet = device.TopazCapture;

            // The 4x3 LCD's clear button is a hotspot at (106, 51) sized 36 x 16; a signature keeps
            // clear of it.
            device.StartCapture();
            // At y 30 the stroke stays above the hotspot, which spans y 51 to 67, even where x
            // passes through 106 to 142.
            MousePen.Line(tablet, 40, 200, 30);
            bool hasData = device.HasSignatureData;
            device.EndCapture();
            string encoded = device.GetCompressedEncodedImage(true);
            Image png = MousePen.Decode(device.PngImageBytes);

            device.StartCapture();
            // This stroke runs from x 110 to 130 at y 56, inside the hotspot (x 106 to 142, y 51
            // to 67); the tablet is expected to drop its points to 0 while the capture stays in
            // use.
            MousePen.Line(tablet, 110, 130, 56);
            int pointsAfterClear = tablet.NumberOfTabletPoints();
            bool capturingAfterClear = device.InUse;
            // After Clear and one more stroke, CancelCapture must discard everything: an empty
            // encoded string, empty PNG bytes and the device no longer in use.
            device.Clear();
            MousePen.Line(tablet, 40, 200, 30);
            device.CancelCapture();

            Assert.Equal(CaptureDeviceTypeEnum.Topaz, metrics.CaptureDeviceType);
            Assert.True(metrics.HasLcd);
            Assert.True(metrics.Is4X3Device);
            // A canvas made while the tablet is attached reports Topaz as its device type.
            Assert.Equal("Topaz", NewCanvas().CaptureDeviceType);
            Assert.True(hasData);
            Assert.NotEmpty(encoded);
            Assert.True(MousePen.HasInk(png, 120, 30));
            Assert.False(MousePen.HasInk(png, 120, 100));
            Assert.Equal(0, pointsAfterClear);
            Assert.True(capturingAfterClear);
            Assert.Equal(string.Empty, device.GetCompressedEncodedImage(true));
            Assert.Empty(device.PngImageBytes);
            Assert.False(device.InUse);
        }

        [Fact]
        public void EPadDataIsDrawnAndEachCaptureGetsAFreshPad()
        {
            _devices.AttachEPad("{3C1A-01},ePad-ink LCD,1");
            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);
            // ePadProviderName is read after detection; the assertion below expects the provider
            // string's first two fields joined by " - ".
            ePadCaptureDevice device = new ePadCaptureDevice(_panel, Field(), 0, CaptureDeviceUtilities.ePadProviderName, metrics, true);
            device.Enabled = true;

            device.StartCapture();
            // Each StartCapture places one AxGIIEPad on the panel; Single() fails if more than one
            // is there.
            AxGIIEPad firstPad = _panel.Controls.OfType<AxGIIEPad>().Single();
            MousePen.Line(firstPad, 40, 200, 60);
            device.EndCapture();
            Image png = MousePen.Decode(device.PngImageBytes);
            // EndCapture is expected to dispose the pad it used, and the next StartCapture to
            // place a new one.
            bool firstPadReleased = firstPad.IsDisposed;

            device.Enabled = true;
            device.StartCapture();
            AxGIIEPad secondPad = _panel.Controls.OfType<AxGIIEPad>().Single();
            MousePen.Line(secondPad, 40, 200, 100);
            // The pad's strokes are drawn into SignaturePad.Image while the capture runs, before
            // any end or cancel.
            bool drawnOnSecondPad = MousePen.HasInk(device.SignaturePad.Image, 120, 100);
            // Cancelling must drop the second stroke's data, release the device and remove the pad
            // from the panel.
            device.CancelCapture();

            Assert.Equal(CaptureDeviceTypeEnum.ePad, metrics.CaptureDeviceType);
            Assert.Equal("{3C1A-01} - ePad-ink LCD", CaptureDeviceUtilities.ePadProviderName);
            Assert.True(MousePen.HasInk(png, 120, 60));
            Assert.False(MousePen.HasInk(png, 120, 100));
            Assert.True(firstPadReleased);
            Assert.NotSame(firstPad, secondPad);
            Assert.True(drawnOnSecondPad);
            Assert.False(device.HasSignatureData);
            Assert.False(device.InUse);
            Assert.Empty(_panel.Controls.OfType<AxGIIEPad>());
        }

        [Fact]
        public void ErrorsReachThePageAndTheControlIsSafeForScripting()
        {
            _devices.AttachEPad("{3C1A-01},ePad,1");
            Canvas canvas = NewCanvas();
            string error = null;
            canvas.ErrorOccurred += message => error = message;

            // With an ePad attached the canvas is expected to choose it, and the first EndCapture
            // after a start raises no error.
            canvas.StartCapture();
            canvas.EndCapture();
            string afterOneEnd = error;
            // A second EndCapture with no capture running is expected to reach the page as an
            // ErrorOccurred message naming EndCapture.
            canvas.EndCapture();
            // A page's container asks for IDispatch to be made safe for untrusted callers.
            Guid iid = new Guid("00020400-0000-0000-C000-000000000046");
            int supported, enabledBefore, enabled;
            // Before any set call, no option is enabled for IDispatch.
            canvas.GetInterfaceSafetyOptions(ref iid, out supported, out enabledBefore);
            // Setting option 1 under mask 1 returns 0, after which option 1 is both the supported
            // and the enabled option; setting option 2 returns non-zero, and asking about any
            // interface other than IDispatch returns non-zero with nothing enabled.
            int setResult = canvas.SetInterfaceSafetyOptions(ref iid, 1, 1);
            int getResult = canvas.GetInterfaceSafetyOptions(ref iid, out supported, out enabled);
            int unsupportedResult = canvas.SetInterfaceSafetyOptions(ref iid, 2, 2);
            Guid otherIid = Guid.Empty;
            int otherResult = canvas.GetInterfaceSafetyOptions(ref otherIid, out _, out int otherEnabled);

            Assert.Equal("ePad", canvas.CaptureDeviceType);
            Assert.Null(afterOneEnd);
            Assert.StartsWith("An error occurred in: EndCapture that caused error message: ", error);
            Assert.Equal(0, enabledBefore);
            Assert.Equal(0, setResult);
            Assert.Equal(0, getResult);
            Assert.Equal(1, supported);
            Assert.Equal(1, enabled);
            Assert.NotEqual(0, unsupportedResult);
            Assert.NotEqual(0, otherResult);
            Assert.Equal(0, otherEnabled);
        }
    }
}
