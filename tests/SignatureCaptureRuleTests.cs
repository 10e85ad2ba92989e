/*
 * Each test sets the device settings through StandInDevices, lets CaptureDeviceUtilities detect a
 * device against one shared Panel, builds a capture device on that panel and drives it with
 * MousePen strokes. Values are read into locals while the scenario runs and asserted only at the
 * end, so each assertion sees the state of its own step. The panel and the attached settings are
 * released after every test by Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxGIIEPADLib;
using CyveVo.iMedDocument.SignatureControl.CaptureDevices;
using CyveVo.iMedDocument.SupportLibrary.UI;
using Xunit;

namespace CyveVo.Tests
{
    /// <summary>
    /// The rules that signature capture rests on: the shared busy flag, the ePad guards and the
    /// device detection.
    /// </summary>
    public sealed class SignatureCaptureRuleTests : IDisposable
    {
        private readonly Panel _panel = new Panel();
        private readonly StandInDevices _devices = new StandInDevices();

        /// <summary>
        /// Disposing StandInDevices clears both device settings, deletes the ePad registry key and
        /// resets CaptureDeviceUtilities.hasLCD, so no test sees a device attached by the one
        /// before.
        /// </summary>
        public void Dispose()
        {
            _panel.Dispose();
            _devices.Dispose();
        }

        private static SignatureField Field(string pId)
        {
            return new SignatureField { Name = "Signature " + pId, Id = pId };
        }

        [Fact]
        public void EveryDeviceSharesOneBusyFlag()
        {
            // Both devices sit on the same panel with indexes 0 and 1; only the first is ever
            // started.
            WindowsDrawCaptureDevice first = new WindowsDrawCaptureDevice(_panel, Field("1"), 0);
            WindowsDrawCaptureDevice second = new WindowsDrawCaptureDevice(_panel, Field("2"), 1);

            first.StartCapture();
            bool busyWhileFirstCaptures = second.DeviceBusy;
            // Cancelling on the second device clears the busy flag raised by the first, while the
            // first still reports InUse: the busy flag is shared, InUse belongs to each device.
            second.CancelCapture();
            bool busyAfterSecondCancels = first.DeviceBusy;

            Assert.True(busyWhileFirstCaptures);
            Assert.False(busyAfterSecondCancels);
            Assert.True(first.InUse);
        }

        [Fact]
        public void EPadIgnoresASecondStartAndLateData()
        {
            // Detection needs both the provider setting and the registry entry that AttachEPad
            // writes; the metrics it returns are handed to the device.
            _devices.AttachEPad("{3C1A-01},ePad,1");
            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);
            ePadCaptureDevice device = new ePadCaptureDevice(_panel, Field("1"), 0, CaptureDeviceUtilities.ePadProviderName, metrics, true);
            int penLifts = 0;
            device.HasCaptureData += () => penLifts++;
            device.Enabled = true;

            device.StartCapture();
            // Single() below throws if the repeated start had added a second pad control, so this
            // also checks that only one pad exists.
            device.StartCapture();
            AxGIIEPad pad = _panel.Controls.OfType<AxGIIEPad>().Single();
            // A line from x 40 to 200 at y 60 is 17 points, (200 - 40) / 10 + 1, ending in one
            // mouse-up, so exactly one HasCaptureData event is expected.
            MousePen.Line(pad, 40, 200, 60);
            int liftsOfOneStroke = penLifts;
            // With Enabled false the stroke at y 100 must neither raise the event nor draw; HasInk
            // at (120, 100) looks at the 5 x 5 pixels around that point.
            device.Enabled = false;
            MousePen.Line(pad, 40, 200, 100);
            device.EndCapture();

            Assert.Equal(1, liftsOfOneStroke);
            Assert.Equal(1, penLifts);
            Assert.False(MousePen.HasInk(device.SignaturePad.Image, 120, 100));
        }

        [Fact]
        public void EPadThatDoesNotOpenFailsTheStartAndCanStartAgain()
        {
            _devices.AttachEPad("{3C1A-01},ePad,1");
            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);
            ePadCaptureDevice device = new ePadCaptureDevice(_panel, Field("1"), 0, CaptureDeviceUtilities.ePadProviderName, metrics, true);
            device.Enabled = true;
            // Changing the last field of the provider string from 1 to 0 after detection makes the
            // next StartCapture throw.
            _devices.AttachEPad("{3C1A-01},ePad,0");

            Assert.Throws<InvalidOperationException>(() => device.StartCapture());
            bool inUseAfterFailure = device.InUse;
            // A failed start must leave the device not in use and no pad control on the panel, so
            // that once the provider is set back a later start succeeds.
            bool padLeft = _panel.Controls.OfType<AxGIIEPad>().Any();
            _devices.AttachEPad("{3C1A-01},ePad,1");
            device.StartCapture();
            MousePen.Line(_panel.Controls.OfType<AxGIIEPad>().Single(), 40, 200, 60);
            device.EndCapture();

            Assert.False(inUseAfterFailure);
            Assert.False(padLeft);
            Assert.True(MousePen.HasInk(device.SignaturePad.Image, 120, 60));
        }

        [Theory]
        [InlineData("{3C1A-01},ePad-ink LCD,1", true)]
        [InlineData("INK-0001,Signature pad,1", false)]
        public void EPadProviderHasAnLcdWhenInkFollowsTheStartOfItsName(string pProvider, bool pHasLcd)
        {
            // The first provider has ink after ePad- in its name field and is expected to have an
            // LCD; the second has INK only in its first field and is expected not to.
            _devices.AttachEPad(pProvider);

            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);

            Assert.Equal(CaptureDeviceTypeEnum.ePad, metrics.CaptureDeviceType);
            Assert.Equal(pHasLcd, metrics.HasLcd);
        }

        [Fact]
        public void EPadWithoutDevicesOrRegistrationIsNotDetected()
        {
            // With this provider string ending in 0, detection falls back to Draw and no pad
            // control is expected on the panel afterwards.
            _devices.AttachEPad("{77AA-10},Empty pad,0");
            CaptureDeviceMetrics withoutDevices = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);
            bool probeLeft = _panel.Controls.OfType<AxGIIEPad>().Any();
            // This Dispose deletes the registry key; the provider setting is then restored by
            // hand, so only the registration is missing. The class's own Dispose clears that
            // setting again at the end.
            _devices.Dispose();
            Environment.SetEnvironmentVariable(AxGIIEPad.PROVIDERS_SETTING, "{3C1A-01},ePad,1");
            CaptureDeviceMetrics unregistered = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);

            Assert.Equal(CaptureDeviceTypeEnum.Draw, withoutDevices.CaptureDeviceType);
            Assert.False(probeLeft);
            Assert.Equal(CaptureDeviceTypeEnum.Draw, unregistered.CaptureDeviceType);
        }

        [Theory]
        [InlineData("11,701", true, true)]
        [InlineData("11,700", true, false)]
        [InlineData("0,2000", false, false)]
        public void TopazLcdModelIs4X3WhenItsLogicalHeightPasses700(string pTablet, bool pHasLcd, bool pIs4X3)
        {
            // The tablet setting is two comma-separated numbers and the first comes back as
            // ModelNumber: 11,701 gives an LCD and 4x3, 11,700 an LCD without 4x3, 0,2000 neither.
            _devices.AttachTopaz(pTablet);

            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);

            Assert.Equal(CaptureDeviceTypeEnum.Topaz, metrics.CaptureDeviceType);
            Assert.Equal(pTablet.Split(',')[0], metrics.ModelNumber);
            Assert.Equal(pHasLcd, metrics.HasLcd);
            Assert.Equal(pIs4X3, metrics.Is4X3Device);
        }

        [Fact]
        public void TopazSavesTheCapturedSignatureAfterEnd()
        {
            _devices.AttachTopaz("0,2000");
            TopazCaptureDevice device = new TopazCaptureDevice(_panel, Field("1"), 0, CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel), true);
            // GetTempFileName creates an empty file, which the save then writes into.
            string file = Path.GetTempFileName();

            device.StartCapture();
            MousePen.Line(device.TopazCapture, 40, 200, 30);
            device.EndCapture();
            device.SaveSignatureToFile(file);
            bool saved = MousePen.HasInk(MousePen.Decode(File.ReadAllBytes(file)), 120, 30);
            // The file is deleted before the assertion so a failing check does not leave it
            // behind.
            File.Delete(file);

            Assert.True(saved);
        }

        [Fact]
        public void TopazIsPreferredWhenBothDevicesArePresent()
        {
            _devices.AttachEPad("{3C1A-01},ePad,1");
            // With both devices attached, detection must choose Topaz and leave no AxGIIEPad or
            // SigPlusNET control on the panel.
            _devices.AttachTopaz("11,2000");

            CaptureDeviceMetrics metrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(_panel);

            Assert.Equal(CaptureDeviceTypeEnum.Topaz, metrics.CaptureDeviceType);
            Assert.DoesNotContain(_panel.Controls.OfType<Control>(), c => c is AxGIIEPad || c is Topaz.SigPlusNET);
        }
    }
}
