using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CyveVo.iMedDocument.SupportLibrary.UI;
using log4net;
using Topaz;

namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
  /// <summary>
  /// Capture device for a Topaz SigPlusNET tablet. The control is created in the constructor, and
  /// EndCapture stores the signature as Base64 text, zlib-compressed by default.
  /// </summary>
  public class TopazCaptureDevice : BaseCaptureDevice
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private const int LCD_AUTO_CLEAR = 1;
    private const int LCD_RETAIN_DATA = 2;
    private SigPlusNET _capture;
    private readonly CaptureDeviceMetrics _captureDeviceMetrics;

    /// <summary>
    /// This is the compressed signature image encoded to base 64 for Topaz capture devices.<br/>
    /// When pulled back from the database, this value is deserialized from a byte[] to a string.<br/>
    /// Once in a string, we can convert this to a byte[] and decompress and write to memory stream for display in the signature pad.<br/>
    /// <br/>
    /// While this property is specific to Topaz capture devices only, it is required to be delcared globally so that when the capture<br/>
    /// device is shutdown, the image is still accessible for processing by the save routine.
    /// </summary>
    private string _compressedEncodedSigImage = string.Empty;
    private readonly object _syncLock = new object();
    private bool _showSignatureTemplate = true;

    /// <summary>
    /// Creates a Topaz signature capture device using the passed container control.
    /// </summary>
    /// <param name="pContainer">Indicates the control to place the Capture Device into as a child.</param>
    /// <param name="pSourceField">The source field on which the Capture Device will be placed.</param>
    /// <param name="pTabIndex">The tab index at which to locate the device.</param>
    /// <param name="pCaptureDeviceMetrics">The <see cref="CaptureDeviceMetrics"/> structure that defines the Topaz device signature capture capabilities.</param>
    /// <param name="pShowSignatureTemplate">Determines if the Signature image should be loaded into pad with corresponding hotspots, <b>true</b> if so, <b>false</b> otherwise.</param>
    public TopazCaptureDevice(Control pContainer, SignatureField pSourceField, int pTabIndex, CaptureDeviceMetrics pCaptureDeviceMetrics, bool pShowSignatureTemplate)
      : base(pContainer, pSourceField, pTabIndex)
    {
      _log.Info("Creating Topaz capture device for field " + pSourceField.Name);
      _captureDeviceMetrics = pCaptureDeviceMetrics;
      _showSignatureTemplate = pShowSignatureTemplate;
      InitializeCaptureDevice();
    }

    public override int LCDResetMilliseconds { get; set; }
    /// <summary>
    /// Static, so the LCD capture mode is set only once per process, across all Topaz instances.
    /// </summary>
    private static bool _lcdInitializationComplete = false;

    public SigPlusNET TopazCapture
    {
      get
      {
        return _capture;
      }
    }

    public override void InitializeCaptureDevice()
    {
      try
      {
        _log.Debug("Starting Initialization on TopazCaptureDevice for source field: " + _sourceField.Name);
        _capture = new SigPlusNET();
        _capture.PenUp += _capture_PenUp;
        _captureDeviceType = CaptureDeviceTypeEnum.Topaz;
        // The control's height must match the Y image size and the sig window height set below.
        _capture.Height = SIGNATURE_BOX_HEIGHT;
        _capture.Width = SIGNATURE_BOX_WIDTH;
        _capture.SetImageXSize(SIGNATURE_BOX_WIDTH);
        _capture.SetImageYSize(SIGNATURE_BOX_HEIGHT);
        _capture.Location = new Point(0, 0);
        _capture.SetJustifyMode(5);
        _capture.ClearTablet();
        _capture.ClearSigWindow(0);

        // DMP - 553
        if (_lcdInitializationComplete == false &&
            _captureDeviceMetrics.HasLcd)
        {
          lock (_syncLock)
          {
            _capture.SetLCDCaptureMode(LCD_AUTO_CLEAR);
            _lcdInitializationComplete = true;
          }
        }
        // Sig window 1 covers the full box. The clear button's PenUp handler later clears this
        // window.
        _capture.SetSigWindow(1, 0, 0, Convert.ToInt16(SIGNATURE_BOX_WIDTH), Convert.ToInt16(SIGNATURE_BOX_HEIGHT));

        // !!NOTE!!: This causes it to work on the 1X1, but not the 4X3 - check DMP-433. - commenting out will break the UAT.
        _signaturePad.Controls.Add(_capture);
        _captureDeviceInitialized = true;
        _log.Info("Topaz capture device initialization complete.");
      }
      catch (Exception ex)
      {
        _log.Error("Topaz capture device initialization failed.", ex);
        throw;
      }
    }

    private void _capture_PenUp(object sender, EventArgs e)
    {
      // hot spot 0 is the clear pen data button.
      if (_capture.KeyPadQueryHotSpot(0) > 0)
      {
        _capture.ClearSigWindow(1);
        _capture.ClearTablet();
        _capture.LCDRefresh(1, 106, 52, 40, 16);
        _capture.LCDRefresh(2, 0, 0, 240, 128);

        // DMP-346 - this block is required to allow signing on 4X3 devices after semi-colon pressed.
        if (_captureDeviceMetrics.HasLcd &&
            _captureDeviceMetrics.Is4X3Device)
        {
          // Restarting capture re-sends the template and re-adds the hotspot, so 4X3 LCD units
          // accept signing again after a clear.
          StartCapture();
        }
      }
    }

    private void LoadImageTemplate()
    {
      Assembly tAssembly = Assembly.GetExecutingAssembly();
      Stream tImageStream = tAssembly.GetManifestResourceStream("CyveVo.iMedDocument.SignatureControl.CaptureDevices.SignImageTemplate.bmp");
      // If the embedded bitmap resource is absent, no template is sent and capture still goes
      // ahead.
      if (tImageStream != null)
      {
        Bitmap tClearButtonImage = (Bitmap)Image.FromStream(tImageStream);
        _capture.LCDSendGraphic(0, LCD_RETAIN_DATA, 0, 0, tClearButtonImage);
        tClearButtonImage.Dispose();
        tImageStream.Dispose();
      }
    }

    public override void StartCapture()
    {
      _log.Info("Starting signature capture on Topaz device for field: " + _sourceField.Name);
      try
      {
        DeviceBusy = true;
        Cursor.Current = Cursors.WaitCursor;
        _capture.SetTabletState(1);
        if (_captureDeviceMetrics.HasLcd)
        {
          _capture.SetLCDCaptureMode(LCD_AUTO_CLEAR);
          if (_captureDeviceMetrics.Is4X3Device &&
              _showSignatureTemplate)
          {
            LoadImageTemplate();
            // LCD_RETAIN_DATA keeps the template graphic on screen while signing. ResetDevice sets
            // it back to auto clear.
            _capture.SetLCDCaptureMode(LCD_RETAIN_DATA);
            // The hotspot rectangle sits over the clear button drawn by the template and should
            // match its location on the LCD.
            _capture.KeyPadAddHotSpot(0, 1, 106, 51, 36, 16);
          }
        }
        _capture.Visible = true;
        SetFocus();
        _inUse = true;
        _log.Info("Capture started");
      }
      catch (Exception ex)
      {
        _log.Error("Start capture on Topaz device failed.", ex);
        throw;
      }
    }

    /// <summary>
    /// The cancel of the signature collection process is detected when the user press the backspace ("<--") key.<br />
    /// This cancel procedure is performed:<br />
    /// 1) Clean the image box where the signature pixel are shown.<br />
    /// 2) Clean the drawing area where the signature pixels has been recorded while the capture process has been on.<br />
    /// 3) Delete the signature.<br />
    /// </summary>
    /// <remarks>IMPORTANT NOTE:  This is required when working
    /// with SigPlusNET control on 3X4 LCD independent of using 3rd party control SigPlus Pro.</remarks>
    public override void CancelCapture()
    {
      try
      {
        _log.Debug("Cancelling capture on source field " + _sourceField.Name);
        // Unlike EndCapture, this never encodes the image, and it swallows failures instead of
        // rethrowing them.
        ResetDevice();
        _log.Info("Signature capture cancelled.");
      }
      catch (Exception ex)
      {
        _log.Error("Cancel capture on Topaz capture device failed.", ex);
      }
    }

    public override void EndCapture()
    {
      try
      {
        _log.Debug("Ending capture on source field " + _sourceField.Name);
        // The image is encoded only once per session. Clear empties the string so the next
        // EndCapture encodes again.
        if (string.IsNullOrEmpty(_compressedEncodedSigImage))
        {
          // Always compressed, so GetCompressedEncodedImage returns compressed data whatever flag
          // it is given.
          CompressAndEncodeImage(true);
        }
        _log.DebugFormat("Topaz reports {0} tablet points.", _capture.NumberOfTabletPoints());
        ResetDevice();
        _log.Info("Signature capture complete.");
      }
      catch (Exception ex)
      {
        _log.Error("End capture on Topaz capture device failed.", ex);
        throw;
      }
    }

    private void ResetDevice()
    {
      _signaturePad.Visible = true;
      _log.Debug("Made picture box " + _signaturePad.Name + " visible.");
      _signaturePad.BringToFront();
      _signaturePad.Refresh();
      _capture.Visible = false;
      _captureDeviceEnabled = false;
      _captureDeviceInitialized = false;
      _firstDraw = true;
      if (_captureDeviceMetrics.HasLcd && 
          _captureDeviceMetrics.Is4X3Device &&
          _showSignatureTemplate)
      {
        _capture.KeyPadClearHotSpotList();
        // DMP-346 - just set back to LCD_AUTO_CLEAR as LCD_RETAIN was causing issues on subsequent Capture device instances.
        _capture.SetLCDCaptureMode(LCD_AUTO_CLEAR);
      }
      // Turns off the tablet before clearing, so no further ink lands after the reset.
      _capture.SetTabletState(0); //disengage the ink engine
      _capture.ClearSigWindow(0);
      _capture.ClearTablet();
      DeviceBusy = false;
      _inUse = false;
    }

    /// <summary>
    /// Loads the signature image stored under the passed file path.<br />
    /// This routine is used to load a previously saved signature so that the end user can view it and/or edit it for whatever reason.
    /// </summary>
    /// <param name="pFilePath">A string representing the full file path (including the actual file name).  This function assumes the
    /// caller has confirmed the validity of this file.</param>
    /// <exception cref="Exception">Thrown if any problem are encountered.</exception>
    public override void LoadSignatureFromFile(string pFilePath)
    {
      _log.Debug("Loading signature image from file: " + pFilePath);
      try
      {
        _signaturePad.Load(pFilePath);
        _signaturePad.Enabled = false;
      }
      catch (Exception ex)
      {
        _log.Error("Error loading signature from file: " + pFilePath, ex);
        throw;
      }
    }

    public override void LoadSignatureFromBase64String(string pBase64EncodedByteString, long pUncompressedSize)
    {
      base.LoadSignatureFromBase64String(pBase64EncodedByteString, pUncompressedSize);
      _capture.Visible = false;
    }

    /// <summary>
    /// Saves the signature image into the passed file path.<br />
    /// This routine does not impact any instance, it is merely used to store the current signature off on long-term storage.
    /// </summary>
    /// <param name="pFilePath">A string representing the full file path (including the actual file name) where you want to
    /// save the file.</param>
    /// <exception cref="Exception">Thrown if any problem are encountered.</exception>
    public override void SaveSignatureToFile(string pFilePath)
    {
      _log.Debug("Saving signature image to file: " + pFilePath);
      try
      {
        // Once capture has ended, the tablet is cleared and the picture box holds the signature.
        Image tSignatureImage = _inUse ? _capture.GetSigImage() : _signaturePad.Image;
        tSignatureImage.Save(pFilePath);
        // Only the image made for this save is released; the picture box keeps its own.
        if (_inUse)
        {
          tSignatureImage.Dispose();
        }
      }
      catch (Exception ex)
      {
        _log.Error("Error saving signature to file: " + pFilePath, ex);
        throw;
      }
    }

    private void CompressAndEncodeImage(bool pIsCompressed)
    {
      _log.Info("Base64 encoding signature image.  Compressed setting: " + pIsCompressed);
      byte[] tImageBytes;
      try
      {
        // Sets the output image format before GetSigImage is called.
        _capture.SetImageFileFormat(0);
        Image tSignatureImage = _capture.GetSigImage();

        _signaturePad.Image = tSignatureImage;
        _log.Debug("Updated picture box " + _signaturePad.Name + " with updated signature image.");
        MemoryStream ms = new MemoryStream();
        tSignatureImage.Save(ms, ImageFormat.Bmp);
        tImageBytes = new Byte[ms.Length];
        // The size before compression is kept, because decompression in PngImageBytes needs it.
        _uncompressedSize = ms.Length;
        ms.Read(tImageBytes, 0, Convert.ToInt32(ms.Length));
        if (pIsCompressed)
        {
          // Compression reads from the stream, which the Read above has already advanced to the
          // end. The bytes just read are replaced with the compressed result.
          tImageBytes = CompressionUtilities.CompressSignatureBytes(ms);
        }
      }
      catch (Exception ex)
      {
        _log.Error("Error getting base 64 encoded image.", ex);
        throw;
      }
      // Now taking the raw bytes of the Zlib compressed image and performing a Base64 encode.
      _compressedEncodedSigImage = Convert.ToBase64String(tImageBytes);
    }

    public override string GetCompressedEncodedImage(bool pIsCompressed)
    {
      return _compressedEncodedSigImage;
    }

    /// <summary>
    /// clean both the signature image box and the drawing area.
    /// </summary>
    public override void Clear()
    {
      _log.Debug("About to clear Topaz signature device tablet.");
      try
      {
        base.Clear();
        // Dropping the cached encoding makes the next EndCapture recapture the image.
        _compressedEncodedSigImage = string.Empty;
        if (_capture != null)
        {
          // DMP - 831 - only clear if able to.
          if (_capture.NumberOfTabletPoints() > 10)
          {
            _capture.LCDClear();
          }
          _capture.ClearTablet();
          _capture.ClearSigWindow(0);
        }
      }
      catch (Exception ex)
      {
        // DMP - 831 - log and move on.
        _log.Info("Unable to clear tablet.", ex);
      }
    }

    public override void Shutdown()
    {
      _log.Debug("Shutting down Topaz capture device for field: " + _sourceField.Name);
      try
      {
        _capture.PenUp -= _capture_PenUp;
        _capture.Dispose();
        _capture = null;

        base.Shutdown();
      }
      catch (Exception ex)
      {
        _log.Error("Error during shutdown of Topaz capture device.", ex);
        throw;
      }
    }

    public override void SetFocus()
    {
      if (_capture.Visible && _capture.Enabled)
      {
        _capture.Focus();
      }
    }

    public override byte[] PngImageBytes
    {
      get
      {
        _log.Info("Getting PNG image byte array.");
        try
        {
          // An empty result means nothing has been encoded yet, either because EndCapture was not
          // called or Clear ran afterwards.
          if (string.Empty.Equals(_compressedEncodedSigImage))
          {
            return new Byte[0];
          }
          else
          {
            // We must first get the raw bytes of the string - this is the string replaced from the value of the BLOB in the DB field.
            byte[] tEncodedBytes = Convert.FromBase64String(_compressedEncodedSigImage);
            // Now we can uncompress the pulled out bytes.
            byte[] tRawBytes = CompressionUtilities.UncompressSignatureBytes(tEncodedBytes, _uncompressedSize);
            MemoryStream tBmpStream = new MemoryStream(tRawBytes);
            using (Image tImage = Image.FromStream(tBmpStream))
            {
              MemoryStream tPngStream = new MemoryStream();
              tImage.Save(tPngStream, ImageFormat.Png);
              return tPngStream.ToArray();
            }
          }
        }
        catch (Exception ex)
        {
          _log.Error("Error getting PNG image byte array.", ex);
          throw;
        }
      }
    }

    public override bool HasSignatureData
    {
      get
      {
        // 831 - just looking at the number of tablet points does not work.
        if (_capture == null || !this.DeviceBusy)
          return false;
        else
          return (_capture.NumberOfTabletPoints() > 10);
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
        _enabled = value;
        // Tablet state changes only during capture. Otherwise only the flags and the control are
        // updated.
        if (_inUse)
        {
          if (value)
          {
            _capture.SetTabletState(1);
          }
          else
          {
            _capture.SetTabletState(0);
          }
        }
        _captureDeviceEnabled = value;
        _capture.Enabled = value;
      }
    }
  }
}
