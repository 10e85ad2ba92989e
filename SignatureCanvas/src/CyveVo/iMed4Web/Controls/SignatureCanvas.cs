using System;
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using log4net;
using log4net.Config;

using CyveVo.iMedDocument.SignatureControl.CaptureDevices;
using CyveVo.iMedDocument.SupportLibrary.UI;

namespace CyveVo.iMed4Web.Controls
{
    [Guid("dfa1b0f3-455b-43f1-86cd-96b12fabe6a0")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface SignatureCanvasEvents
    {
        [DispId(0)]
        void SignatureCompleted();

        [DispId(1)]
        void ErrorOccurred(string message);
    }

    #region ISignatureCanvas

    [Guid("80ebc522-1546-4aa9-82a5-41037df7d054")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISignatureCanvas
    {
        void StartCapture();

        void EndCapture();

        void ClearCanvas();

        string EncodedBmpImageString { get; }

        string CaptureDeviceType { get; }

        byte[] PngImageBytes { get; }

        string EncodedPngImageString { get; }

        bool ShowErrorsInActiveX { get; set; }

        bool HasSignatureData { get; }
    }

    #endregion

    #region Event Delegate Definition

    public delegate void SignatureCompletedHandler();

    public delegate void ErrorOccurredHandler(string message);

    #endregion

    [Guid("db1657d7-360d-4310-91e2-0cf587167f87")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISignatureCanvas))]
    [ComSourceInterfaces(typeof(SignatureCanvasEvents))]
    [ProgId("CyveVo.SignatureCanvas")]
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public class SignatureCanvas : UserControl, ISignatureCanvas, BrataRex.IObjectSafety
    {
        public enum ObjectSafetyOptions
        {
            // ReSharper disable InconsistentNaming
            INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001,
            INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002,
            INTERFACE_USES_DISPEX = 0x00000004,
            INTERFACE_USES_SECURITY_MANAGER = 0x00000008,
            // ReSharper restore InconsistentNaming
        }

        private const string EventLogName = "SignatureCanvas";
        private const string EventLogType = "Application";
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");
        private static readonly Guid IID_IDispatchEx = new Guid("A6EF9860-C720-11D0-9337-00A0C90DCAA9");
        private static readonly Guid IID_IPersistStorage = new Guid("0000010A-0000-0000-C000-000000000046");
        private static readonly Guid IID_IPersistStream = new Guid("00000109-0000-0000-C000-000000000046");
        private static readonly Guid IID_IPersistPropertyBag = new Guid("37D84F60-42CB-11CE-8135-00AA004BB851");
        /// <summary>
        /// Log section
        /// </summary>
        private static readonly ILog mLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private bool mWriteToEventLog;
        private int mEnabledSafetyOptions;
        private CaptureDeviceMetrics mDetectedCaptureDeviceMetrics;
        private ICaptureDevice mCaptureDevice;
        private System.ComponentModel.IContainer components;

        public event SignatureCompletedHandler SignatureCompleted;

        public event ErrorOccurredHandler ErrorOccurred;

        /// <summary>
        /// Constructor
        /// </summary>
        public SignatureCanvas()
        {
            WriteToEventLog("Starting initialization of SignatureCanvas COM object.", EventLogEntryType.Information, 0);
            ShowErrorsInActiveX = true;

            try
            {
                Font = new Font(@"Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);

                XmlConfigurator.Configure();
                mLog.Info("Starting load of test form.");

                InitializeComponent();

                mDetectedCaptureDeviceMetrics = CaptureDeviceUtilities.DetermineCaptureDeviceType(this);

                SetCaptureDevice(mDetectedCaptureDeviceMetrics);

                WriteToEventLog(@"Detected capture device type: " + mCaptureDevice.CaptureDeviceType, EventLogEntryType.Information, 0);
                mCaptureDevice.SignaturePad.Top = 10;

                WriteToEventLog(@"SignatureCanvas control initialization succeeded", EventLogEntryType.SuccessAudit, 0);
            }
            catch (Exception ex)
            {
                WriteToEventLog(ex.Message, EventLogEntryType.Error, 0);
                mLog.Error("Initialization failed.", ex);
            }
        }

        /// <summary>
        /// Initialize mCaptureDevice member per device type detected.
        /// </summary>
        /// <param name="pCaptureDeviceMetrics">CaptureDeviceMetrics tuple containing all metrics about detected signature device</param>
        private void SetCaptureDevice(CaptureDeviceMetrics pCaptureDeviceMetrics)
        {
            try
            {
                var dummySigField = new SignatureField { Name = @"Not Applicable for Signature Canvas." };
                switch (pCaptureDeviceMetrics.CaptureDeviceType)
                {
                    case CaptureDeviceTypeEnum.ePad:
                        // create an ePad class
                        mCaptureDevice = new ePadCaptureDevice(this, dummySigField, 0, CaptureDeviceUtilities.ePadProviderName,
                            pCaptureDeviceMetrics, true);
                        break;

                    case CaptureDeviceTypeEnum.Topaz:
                        // create a Topaz class
                        mCaptureDevice = new TopazCaptureDevice(this, dummySigField, 0, pCaptureDeviceMetrics, true);
                        break;

                    default:
                        mCaptureDevice = new WindowsDrawCaptureDevice(this, dummySigField, 0);
                        break;
                }

                mLog.DebugFormat("Detected device of type: {0}", mCaptureDevice.CaptureDeviceType);
            }
            catch (Exception ex)
            {
                mLog.Error("Error during SetCaptureDevice detection.", ex);
                ShowAndRaiseError("SetCaptureDevice", ex.Message, 1);
            }
        }

        /// <summary>
        /// Start capturing signature data
        /// </summary>
        [ComVisible(true)]
        public void StartCapture()
        {
            try
            {
                mCaptureDevice.Enabled = true;
                mCaptureDevice.StartCapture();

                WriteToEventLog("Start capture succeeded.", EventLogEntryType.SuccessAudit, 2);
                mLog.Info("StartCapture succeeded.");
            }
            catch (Exception ex)
            {
                mLog.Error("Error during StartCapture().", ex);
                ShowAndRaiseError("StartCapture", ex.Message, 2);
            }
        }

        /// <summary>
        /// End the current capture session.
        /// </summary>
        [ComVisible(true)]
        public void EndCapture()
        {
            try
            {
                mLog.Debug("Staring EndCapture()");

                WriteToEventLog(String.Format("Ending capture on device type: {0} ", mCaptureDevice.CaptureDeviceType), EventLogEntryType.Information, 3);
                mCaptureDevice.EndCapture();
                if (SignatureCompleted != null) { SignatureCompleted(); }

                mLog.Info("EndCapture complete.");
            }
            catch (Exception ex)
            {
                mLog.Error("Error during EndCapture().", ex);
                ShowAndRaiseError("EndCapture", ex.Message, 3);
            }
        }

        /// <summary>
        /// Clear signature captured from currently open canvas.
        /// </summary>
        [ComVisible(true)]
        public void ClearCanvas()
        {
            try
            {
                mCaptureDevice.Clear();
            }
            catch (Exception ex)
            {
                mLog.Error("Error during ClearCanvas.", ex);
                ShowAndRaiseError("ClearCanvas()", ex.Message, 4);
            }
        }

        /// <summary>
        /// Return BMP image string.
        /// </summary>
        [ComVisible(true)]
        public string EncodedBmpImageString
        {
            get
            {
                try
                {
                    return mCaptureDevice.GetCompressedEncodedImage(true);
                }
                catch (Exception ex)
                {
                    mLog.Error("Error creating BMP image string.", ex);
                    ShowAndRaiseError("Property: EncodedBmpImageString", ex.Message, 5);

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Return capture device type as string.
        /// </summary>
        [ComVisible(true)]
        public string CaptureDeviceType
        {
            get
            {
                try
                {
                    return mCaptureDevice.CaptureDeviceType.ToString();
                }
                catch (Exception ex)
                {
                    mLog.Error("Error retrieving capture device type name.", ex);
                    ShowAndRaiseError("Property: CaptureDeviceType", ex.Message, 6);

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Return the PNG image bytes of the captured signature.
        /// </summary>
        [ComVisible(true)]
        public byte[] PngImageBytes
        {
            get
            {
                try
                {
                    if (mCaptureDevice.DeviceBusy)  // end capture if device is busy! this way we at least get some sig data.
                    { mCaptureDevice.EndCapture(); }
                    var pngBytes = mCaptureDevice.PngImageBytes;
                    mLog.DebugFormat("Image array size: {0}", pngBytes.Length);
                    return pngBytes;
                }
                catch (Exception ex)
                {
                    mLog.Error("Error retrieving PNG image byte array.", ex);
                    ShowAndRaiseError("Property: PngImageBytes", ex.Message, 7);

                    return null;
                }
            }
        }

        /// <summary>
        /// Return the PNG image bytes as a 64based encoded string.
        /// </summary>
        [ComVisible(true)]
        public string EncodedPngImageString
        {
            get
            {
                try
                {
                    mLog.Debug("Retrieving the EncodedPngImageString property.");
                    // PngImageBytes has already reported its own failure when it returns null.
                    var pngBytes = PngImageBytes;
                    return pngBytes == null ? string.Empty : Convert.ToBase64String(pngBytes);
                }
                catch (Exception ex)
                {
                    mLog.Error("Error retrieving base64 encoded PNG image string.", ex);
                    ShowAndRaiseError("Property: EncodedPngImageString", ex.Message, 8);

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Model of error handling to use in this ActiveX control.
        /// 1. Inform the caller, thorugh event handling, that an error has occurred and also show a MessageBox if ShowErrorsInActiveX property.
        /// 2. Log the errors to event log.
        /// </summary>
        /// <param name="methodName">The name of the method in which the error took place.</param>
        /// <param name="message">The message involved in producing the error.</param>
        /// <param name="taskId">Task category to log event.</param>
        private void ShowAndRaiseError(string methodName, string message, Int32 taskId)
        {
            var errorMessage = string.Format(@"An error occurred in: {0} that caused error message: {1}", methodName, message);

            WriteToEventLog(message, EventLogEntryType.Error, taskId);

            if (ShowErrorsInActiveX)
            {
                var userMessage = string.Format(@"An error has occurred in {0} that likely has rendered the signature capture device temporarily inoperable." + 
                    "{1}Please alert your system administrator.", methodName, Environment.NewLine);

                MessageBox.Show(this, userMessage, "Signature Capture Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            if (ErrorOccurred != null) { ErrorOccurred(errorMessage); }
        }

        /// <summary>
        /// If true then any error from the ActiveX that we detect will be shown to the
        /// user in a standard Windows message box.
        /// </summary>
        [ComVisible(true)]
        public bool ShowErrorsInActiveX
        { get; set; }


        /// <summary>
        /// True if the capture device has data, false otherwise.
        /// </summary>
        [ComVisible(true)]
        public bool HasSignatureData
        {
            get { return mCaptureDevice.HasSignatureData; }
        }


        /// <summary>
        /// Write to system event log.
        /// </summary>
        /// <param name="message">Message to write into the event log.</param>
        /// <param name="messageType">Message type like information, error, or warning.</param>
        /// <param name="level">The task or group type of log message to write.</param>
        private void WriteToEventLog(string message, EventLogEntryType messageType, int level)
        {
            if (mWriteToEventLog) { EventLog.WriteEntry(EventLogName, message, messageType, level); }
        }

        #region IObjectSafety Implementation

        /// <summary>
        /// Calls through the scripting interfaces can be made safe for untrusted callers, and
        /// initialization through the persistence interfaces safe for untrusted data; no other
        /// interface is offered as safe.
        /// </summary>
        private static int SupportedSafetyOptions(Guid pInterfaceId)
        {
            if (pInterfaceId == IID_IDispatch || pInterfaceId == IID_IDispatchEx || pInterfaceId == typeof(ISignatureCanvas).GUID)
            {
                return (int)ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER;
            }
            if (pInterfaceId == IID_IPersistStorage || pInterfaceId == IID_IPersistStream || pInterfaceId == IID_IPersistPropertyBag)
            {
                return (int)ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;
            }
            return 0;
        }

        /// <summary>
        /// Reports the options the interface supports, and as enabled only those of them that the
        /// container has enabled through SetInterfaceSafetyOptions.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = SupportedSafetyOptions(riid);
            pdwEnabledOptions = mEnabledSafetyOptions & pdwSupportedOptions;

            return pdwSupportedOptions == 0 ? E_NOINTERFACE : 0;
        }

        /// <summary>
        /// Enables or disables the options in the mask; a mask with an option the interface does
        /// not support fails with E_FAIL and changes nothing.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int supportedOptions = SupportedSafetyOptions(riid);

            if (supportedOptions == 0)
            {
                return E_NOINTERFACE;
            }
            if ((dwOptionSetMask & ~supportedOptions) != 0)
            {
                return E_FAIL;
            }
            mEnabledSafetyOptions = (mEnabledSafetyOptions & ~dwOptionSetMask) | (dwEnabledOptions & dwOptionSetMask);
            return 0;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            WriteToEventLog("Disposing", EventLogEntryType.Information, 0);

            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            // 
            // SignatureCanvas
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "SignatureCanvas";
            Size = new Size(389, 147);
            ResumeLayout(false);
        }
    }
}
