/*
 * Capture here is a session switch on the signature pad control. StartCapture marks the device
 * busy, initialized and enabled, then shows, enables and focuses the pad. EndCapture clears those
 * flags and disables the pad. Saving writes the base-class pad bitmap, and loading hands the file
 * to the base class for display.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
  /// <summary>
  /// Mouse-drawn signature device with no hardware. Drawing happens in the base class on the
  /// signature pad.
  /// </summary>
  public class WindowsDrawCaptureDevice : BaseCaptureDevice
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public WindowsDrawCaptureDevice(Control pContainer, SupportLibrary.UI.SignatureField pSourceField, int pTabIndex)
      : base(pContainer, pSourceField, pTabIndex)
    {
      _log.Info("Initializing Windows Draw capture device on panel " + pContainer.Name);
      _captureDeviceType = CaptureDeviceTypeEnum.Draw;
    }

    public override void StartCapture()
    {
      _log.Debug("Starting capture on Windows Draw device for field: " + _sourceField.Name);
      DeviceBusy = true;
      InitializeCaptureDevice();
      _captureDeviceEnabled = true;
      _signaturePad.Visible = true;
      _signaturePad.Enabled = true;
      SetFocus();
      _inUse = true;
      _captureDeviceType = CaptureDeviceTypeEnum.Draw;
    }

    public override void EndCapture()
    {
      _log.Debug("Ending capture on Windows Draw device for field: " + _sourceField.Name);
      DeviceBusy = false;
      _captureDeviceEnabled = false;
      _signaturePad.Enabled = false;
      _captureDeviceInitialized = false;
      // Resetting _firstDraw puts the drawing state back where a new device starts, ready for the
      // next StartCapture.
      _firstDraw = true;
      _inUse = false;
    }

    /// <summary>
    /// No device to prepare, so it only marks the device initialized. StartCapture calls this to
    /// keep the same order as the other devices.
    /// </summary>
    public override void InitializeCaptureDevice()
    {
      _captureDeviceInitialized = true;
    }

    public override void LoadSignatureFromFile(string pFilePath)
    {
      ShowImageFromFile(pFilePath);
    }

    public override void SaveSignatureToFile(string pFilePath)
    {
      // This saves the base-class bitmap, not the image the pad control is showing.
      _padBitmap.Save(pFilePath);
    }

    public override void SetFocus()
    {
      // Focus is skipped unless the pad exists and is enabled and visible, so this does nothing
      // after EndCapture has disabled the pad.
      if ((_signaturePad != null) && (_signaturePad.Enabled) && (_signaturePad.Visible))
      {
        _signaturePad.Focus();
      }
    }

    public override bool Enabled
    {
      get
      {
        return _enabled;
      }
      set
      {
        // Only the flag and the pad control change here; _captureDeviceEnabled and _inUse stay as
        // they are.
        _enabled = value;
        _signaturePad.Enabled = value;
      }
    }

    /// <summary>
    /// With no LCD, nothing in this class reads this value; it is only stored.
    /// </summary>
    public override int LCDResetMilliseconds { get; set; }
  }
}
