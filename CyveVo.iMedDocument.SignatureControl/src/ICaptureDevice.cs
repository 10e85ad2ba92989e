using System.Windows.Forms;
using CyveVo.iMedDocument.SupportLibrary.UI;


namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
  /// <summary>
  /// Capture device types supported within the iMedDocument UI framework today.
  /// </summary>
  public enum CaptureDeviceTypeEnum
  {
    None,
    Draw,
    ePad,
    Topaz
  }

  /// <summary>
  /// Common contract for every signature device. The expected order is StartCapture, then
  /// EndCapture or CancelCapture, with Shutdown last. After Shutdown the device must not be used
  /// again.
  /// </summary>
  public interface ICaptureDevice
  {
    event HasCaptureDataEventHandler HasCaptureData;
    void StartCapture();
    void EndCapture();
    void CancelCapture();
    void InitializeCaptureDevice();
    void LoadSignatureFromFile(string pFilePath);
    void LoadSignatureFromByteArray(byte[] pSignatureBytes);
    void LoadSignatureFromBase64String(string pBase64EncodedByteString, long pUncompressedSize);
    void SaveSignatureToFile(string pFilePath);
    /// <summary>
    /// The flag may be ignored. The Topaz device returns what it stored at EndCapture, or an empty
    /// string if nothing was stored.
    /// </summary>
    string GetCompressedEncodedImage(bool pIsCompressed);
    int Height { get; set; }
    int Left { get; set; }
    int Width { get; set; }
    int Top { get; set; }
    CaptureDeviceTypeEnum CaptureDeviceType { get;}
    void Clear();
    /// <summary>
    /// Needed to decompress a stored signature, so save it together with the Base64 string.
    /// </summary>
    long UncompressedSize { get; set; }
    void Shutdown();
    bool HasSignatureData { get; }
    bool IsCaptureDeviceEnabled { get; }
    void SetFocus(); 
    int LineThickness { get; set; }
    /// <summary>
    /// True between StartCapture and EndCapture, or the Topaz reset. The devices use it to refuse
    /// re-entry or to ignore late pen events.
    /// </summary>
    bool InUse { get; }
    bool Enabled { get; set; }
    /// <summary>
    /// Indicates that Capture Device in use and capturing.
    /// </summary>
    bool DeviceBusy { get; }
    /// <summary>
    /// Returns the actual signature picture box used by the device.  Required for external routines that want to
    /// replicate signature in different sizes and formats.
    /// </summary>
    PictureBox SignaturePad { get; }
    /// <summary>
    /// Number of milliseconds that the LCD will be non-responsive to touch input after reset.
    /// </summary>
    int LCDResetMilliseconds { get; set; }
    /// <summary>
    /// Returns the bytes of the underlying signature in PNG format.  Used primarily by 
    /// Java-based applications and readers in DMP that need a more universal signature format across platforms.
    /// </summary>
    /// <returns>A byte array containing the PNG image.</returns>
    byte[] PngImageBytes { get; }
  }
}
