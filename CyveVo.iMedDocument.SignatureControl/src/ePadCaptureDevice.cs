using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CyveVo.iMedDocument.SupportLibrary.UI;
using log4net;

namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
  /// <summary>
  /// Capture device for an ePad pen pad hosted as an ActiveX wrapper. The wrapper is created lazily
  /// by InitializeCaptureDevice and torn down by EndCapture, so each capture session gets a fresh
  /// instance.
  /// </summary>
  public class ePadCaptureDevice : BaseCaptureDevice
  {
    /// <summary>
    /// Null before StartCapture and after EndCapture or Shutdown. Callers must check it before
    /// touching the device.
    /// </summary>
    private AxGIIEPADLib.AxGIIEPad _ePad;
    private readonly CaptureDeviceMetrics _captureDeviceMetrics;
    private string _ePadProviderName = string.Empty;
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly object _lockObject = new object();

    public ePadCaptureDevice(Control pContainer, 
      SignatureField pSourceField, 
      int pTabIndex, 
      string pePadProviderName, 
      CaptureDeviceMetrics pCaptureDeviceMetrics, 
      bool pShowSignatureTemplate)
      : base(pContainer, pSourceField, pTabIndex)
    {
      // Passed by ref to OpenProvider, so the device may overwrite this value.
      _ePadProviderName = pePadProviderName;
      _captureDeviceType = CaptureDeviceTypeEnum.ePad;
      _captureDeviceMetrics = pCaptureDeviceMetrics;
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
        _signaturePad.Enabled = value;
      }
    }

    public override int LCDResetMilliseconds { get; set; }

    public override void StartCapture()
    {
      // A second StartCapture while a session is active is ignored, so it cannot add a second
      // PadData handler.
      if (_inUse)
      {
        return;
      }

      _log.Info("Starting capture on ePad for field: " + _sourceField.Name);
      try
      {
        // Repeats the check inside the try. Because the lock covers only the assignment, two
        // threads can still both pass this check.
        if (_inUse)
        {
          return;
        }
              
        lock (_lockObject)
        {
          _inUse = true;
        }
        // The wrapper must exist before OpenDevice and before the PadData subscription, which both
        // dereference _ePad.
        InitializeCaptureDevice();
        DeviceBusy = true;
        _signaturePad.Visible = true;
        _signaturePad.Enabled = true;
        SetFocus();
        // Subscribed after OpenDevice, so events can only arrive once the data ranges used for
        // scaling are set. A device that did not open fails the start.
        if (!OpenDevice())
        {
          throw new InvalidOperationException("The ePad device could not be opened: " + _ePadProviderName);
        }
        _ePad.PadData += _ePad_PadData;
      }
      catch (Exception ex)
      {
        _log.Error("Error during initialization of ePad Capture device.", ex);
        // A failed start releases the wrapper and frees the device, so a later StartCapture
        // begins again with a fresh wrapper.
        if (_ePad != null)
        {
          _ePad.Dispose();
          _ePad = null;
        }
        _captureDeviceInitialized = false;
        lock (_lockObject)
        {
          _inUse = false;
        }
        DeviceBusy = false;
        throw;
      }
      _log.DebugFormat("Capturing started for field: {0}.", _sourceField.Name);
    }

    /// <summary>
    /// Returns false when opening throws or the connection does not open; the connection and
    /// provider are then closed again.
    /// </summary>
    private bool OpenDevice()
    {
      _log.DebugFormat("Starting OpenDevice() for field: {0}.", _sourceField.Name);
      bool returnValue = true;
      try
      {
        _log.DebugFormat("Opening ePad provider: {0} for field name: {1}.", _ePadProviderName, _sourceField.Name);
        _ePad.OpenProvider(ref _ePadProviderName);
        _log.DebugFormat("ePad provider opened: {0} for field name: {1}.", _ePadProviderName, _sourceField.Name);
        _log.DebugFormat("Opening ePad connection: {0} for field name: {1}.", 0, _sourceField.Name);
        if (_ePad.OpenConnection(0))
        {
          _log.DebugFormat("Opening ePad connection successfully for field name: {0}.", _sourceField.Name);
          // These bounds become the divisors in the PadData scaling. If a max equals its min, that
          // scaling divides by zero.
          _xMin = _ePad.ConnGetDataRangeMinX();
          _xMax = _ePad.ConnGetDataRangeMaxX();
          _yMin = _ePad.ConnGetDataRangeMinY();
          _yMax = _ePad.ConnGetDataRangeMaxY(); 
        }
        else
        {
          throw new InvalidOperationException("The ePad connection did not open.");
        }
      }
      catch (Exception)
      {
        returnValue = false;
        _log.DebugFormat("Closing connection and provider: {0} for field name: {1}.", _ePadProviderName, _sourceField.Name);
        _ePad.CloseConnection();
        _ePad.CloseProvider();
        _log.DebugFormat("Provider and connection closed successfully for ePad provider: {0} for field name: {1}.", _ePadProviderName, _sourceField.Name);
        // Pauses after closing so the LCD can reset before anything reopens it.
        Thread.Sleep(LCDResetMilliseconds);
        _log.Debug("Open device failed.");
      }
      _log.DebugFormat("OpenDevice() for field: {0} succeeded.", _sourceField.Name);
      return returnValue;
    }

    /// <summary>
    /// The cancel of the signature collection process is detected when the user press the backspace ("<--") key.<br />
    /// This cancel procedure is performed:<br />
    /// 1) Clean the image box where the signature pixel are shown.<br />
    /// 2) Clean the drawing area where the signature pixels has been recorded while the capture process has been on.<br />
    /// 3) Delete the signature.<br />
    /// </summary>
    public override void CancelCapture()
    {
      _log.Info("Cancel capture for field: " + _sourceField.Name);
      // Clears before EndCapture, because EndCapture releases the wrapper.
      Clear();
      if (_ePad != null)
      {
        EndCapture();
      }
      _log.Info("Capture cancelled.");
    }

    /// <summary>
    /// End of the signature capture process.<br />
    /// The end capture procedure is performed on:<br />
    /// 1) At the end of the capture process there is a routine to clean the ePad screen.<br />
    /// 2) Disable Pen Data events.<br />
    /// </summary>
    public override void EndCapture()
    {
      _log.Info("Capture complete for field: " + _sourceField.Name);
      try
      {
        // LCD models pause after each close step to give the display time to reset. Models without
        // an LCD close straight away.
        if (_captureDeviceMetrics.HasLcd)
        {
          _log.DebugFormat("Closing connection and provider: {0} for field name: {1}.", _ePadProviderName, _sourceField.Name);
          Cursor.Current = Cursors.WaitCursor;
          _ePad.CloseConnection();
          Thread.Sleep(LCDResetMilliseconds);
          _ePad.CloseProvider();
          Thread.Sleep(LCDResetMilliseconds);
          _log.DebugFormat("Connection and provider: {0} for field name: {1} closed successfully.", _ePadProviderName, _sourceField.Name);
        }
        else
        {
          _log.DebugFormat("Closing connection and provider: {0} for field name: {1}.", _ePadProviderName, _sourceField.Name);
          _ePad.CloseConnection();
          _ePad.CloseProvider();
          _log.DebugFormat("Connection and provider: {0} for field name: {1} closed successfully.", _ePadProviderName, _sourceField.Name);
        }
      }
      catch (Exception ex)
      {
        _log.Error("Error closing ePad device connections.", ex);
        throw;
      }
      finally
      {
        // Runs even when closing throws, so the handler is always detached, the wrapper is always
        // released and _inUse is always reset, and a later StartCapture can begin again.
        _ePad.PadData -= _ePad_PadData;
        _log.Debug("About to call the Dispose() method on the ePad device wrapper for field: " + _sourceField.Name);
        _ePad.Dispose();
        _log.Debug("ePad dispose complete for field: " + _sourceField.Name);
        // Destroy ePad object.
        _ePad = null;
        _captureDeviceEnabled = false;
        _signaturePad.Enabled = false;
        _captureDeviceInitialized = false;
        _firstDraw = true;
        _log.Info("End capture complete.");
        lock (_lockObject)
        {
          _inUse = false;
        }
        DeviceBusy = false;
      }
    }

    public override void InitializeCaptureDevice()
    {
      _log.Debug("Initializing ePad capture device for field: " + _sourceField.Name);

      try
      {
        // A wrapper that is still allocated is reused as is, with no new init or container add.
        if (_ePad == null)
        {
          _log.DebugFormat("_ePad is null - Creating new instance of ePad ActiveX wrapper using provider: {0} and field {1}.", _ePadProviderName, _sourceField.Name);
          _ePad = new AxGIIEPADLib.AxGIIEPad();
          _log.DebugFormat("New instance of ActiveX wrapper using provider: {0} and field {1} created successfully.", _ePadProviderName, _sourceField.Name);
          _log.DebugFormat("Beginning initialization of ActiveX wrapper for provider: {0} and field {1} created successfully.", _ePadProviderName, _sourceField.Name);
          // BeginInit/EndInit wrap adding the control to the container, so the ActiveX control is
          // created inside the form's control tree.
          _ePad.BeginInit();
          _container.Controls.Add(_ePad);
          _ePad.EndInit();
          _log.DebugFormat("Initialization completed successfully for ActiveX wrapper for provider: {0} and field {1} created successfully.", _ePadProviderName, _sourceField.Name);
        }
        else
        {
          _log.DebugFormat("ePad ActiveX wrapper already allocated using provider: {0} and field {1}.", _ePadProviderName, _sourceField.Name);
        }
        _captureDeviceInitialized = true;
      }
      catch (Exception ex)
      {
        _log.Error("Error initializing connection to ePad ActiveX.", ex);
        throw;
      }
    }

    public override void LoadSignatureFromFile(string pFilePath)
    {
      _log.Debug("Loading signature image from file for field: " + _sourceField.Name);
      try
      {
        ShowImageFromFile(pFilePath);
      }
      catch (Exception ex)
      {
        _log.Error("Error loading signature from file: " + pFilePath, ex);
        throw;
      }
    }

    public override void SaveSignatureToFile(string pFilePath)
    {
      _log.Debug("Saving signature image to file " + pFilePath + " for field: " + _sourceField.Name);
      try
      {
        // Saves the bitmap that PadData draws into, not the PictureBox image set by
        // LoadSignatureFromFile.
        _padBitmap.Save(pFilePath);
      }
      catch (Exception ex)
      {
        _log.Error("Error when saving signature to file: " + pFilePath, ex);
        throw;
      }
    }

    public override void Shutdown()
    {
      _log.Debug("Shutting down ePad capture device for field: " + _sourceField.Name);
      try
      {
        _log.Info("Calling Dispose() on ePad ActiveX wrapper for field: " + _sourceField.Name);
        if (_ePad != null)
        {
          _ePad.Dispose();
          _log.Info("Dispose completed successfully for field: " + _sourceField.Name);

          _ePad = null;
        }
        base.Shutdown();
      }
      catch (Exception ex)
      {
        _log.Error("Error during shutdown of ePad capture device.", ex);
        throw;
      }
    }

    public override void SetFocus()
    {
      _log.Debug("Setting focus on capture device for field: " + _sourceField.Name);
      if ((_signaturePad != null) && (_signaturePad.Enabled) && (_signaturePad.Visible))
      {
        _signaturePad.Focus();
      }
    }

    private void _ePad_PadData(object sender, AxGIIEPADLib._DGIIEPadEvents_PadDataEvent e)
    {
      // Guard against instance where signature folio is captured after user closes screens.
      if (!_enabled | !_inUse)
      {
        _log.Debug("Capture device is not enabled - ignoring scribble.");
        return;
      }

      // Scale the raw signature pixels to the size of the signature pad.
      int currentX = _signaturePad.Width * 15 * (e.abs_x - _xMin) / (_xMax - _xMin) / 15;
      int currentY = _signaturePad.Height * 15 * (e.abs_y - _yMin) / (_yMax - _yMin) / 15;

      // Check if the pen has been lifted from the ePad device
      if (!e.fTouch)
      {
        // A pen lift marks the next touch as a new stroke, so no line joins separate strokes.
        _firstTouch = true;
        RaiseHasCaptureDataEvent();
      }
      else
      {
        // Check if last signature pixel was a pen up - disconnect (this avoids scaling pixels
        if (_firstTouch)
        {
          // The first point of a stroke only sets the anchor. Nothing is drawn until a second
          // point arrives.
          _yLast = currentY;
          _xLast = currentX;
          _firstTouch = false;
        }
        else // Draw the signature data on the canvas.
        {
          _graphics.DrawLine(_drawingPen, _xLast, _yLast, currentX, currentY);
          _hasSignatureData = true;
        }
      }
      _xLast = currentX;
      _yLast = currentY;
      _signaturePad.Refresh();
      // Set on every accepted event, including pen-up events with no new line.
      _dirty = true;
    }
  }
}
