using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CyveVo.iMedDocument.SupportLibrary.UI;
using log4net;

namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
    /// <summary>
    /// BaseCaptureDevice provides the have base functionality for all capture devices.
    /// </summary>
    public abstract class BaseCaptureDevice : ICaptureDevice
    {
        //create a logger for this class
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // size options to make the image we're using fit reasonably in the table of values in the pdf
        private const int DEFAULT_IMAGE_SIZE = 201750;
        /// <summary>
        /// The pad bitmap, the picture box and Clear all use these dimensions, so a change here
        /// resizes every saved signature image.
        /// </summary>
        protected const int SIGNATURE_BOX_WIDTH = 382;
        protected const int SIGNATURE_BOX_HEIGHT = 132;

        protected Control _container;
        /// <summary>
        /// This instance is replaced by InitializePictureBox in the constructor; the mouse handlers
        /// are attached only to that replacement.
        /// </summary>
        protected PictureBox _signaturePad = new PictureBox();
        protected bool _captureDeviceEnabled;
        protected bool _mouseDown;
        protected bool _dirty;
        protected long _uncompressedSize;
        protected bool _signatureLoadedFromXml;
        protected bool _hasSignatureData;
        protected bool _captureDeviceInitialized;
        protected int _xMin;
        protected int _xMax;
        protected int _yMin;
        protected int _yMax;
        protected int _xLast;
        protected int _yLast;
        protected bool _drawing;
        protected int _height;
        protected int _width;
        protected int _top;
        protected int _left;
        protected bool _inUse;
        protected Bitmap _padBitmap;
        protected Graphics _graphics;
        protected bool _firstDraw = true;
        protected bool _enabled;
        protected SignatureField _sourceField;
        /// <summary>
        /// Static, so one busy flag is shared by every capture device in the process, whichever
        /// instance sets it.
        /// </summary>
        private static bool _deviceBusy = false;
        private int _index;
        protected string _instanceName = string.Empty;
        protected int _lineThickness = 2;
        protected bool _useWizard = true;
        protected bool _firstTouch = true;
        protected CaptureDeviceTypeEnum _captureDeviceType;
        protected Pen _drawingPen = new Pen(Color.Black, 2);
        /// <summary>
        /// The lock object is a per-instance field, so two instances setting the shared static busy
        /// flag do not exclude each other.
        /// </summary>
        private object _lockObject = string.Empty;

        public abstract void InitializeCaptureDevice();
        public abstract void LoadSignatureFromFile(string pFilePath);
        public abstract void SaveSignatureToFile(string pFilePath);
        public abstract void SetFocus();
        public abstract bool Enabled { get; set; }
        public abstract int LCDResetMilliseconds { get; set; }

        public event HasCaptureDataEventHandler HasCaptureData;

        /// <summary>
        /// Creates the capture device, its picture box and the blank drawing surface.
        /// </summary>
        /// <param name="pTab">The control that will hold the picture box.</param>
        /// <param name="pSourceField">The signature field this device captures for.</param>
        /// <param name="pIndex">The index of the device.</param>
        public BaseCaptureDevice(Control pTab, SignatureField pSourceField, int pIndex)
        {
            // The field must be assigned before InitializePictureBox runs, because that method
            // reads the field's Name and Id.
            _index = pIndex;
            _sourceField = pSourceField;
            _container = pTab;
            InitializePictureBox();
            // Start with a white bitmap of the box size so that saving before any drawing still
            // yields a blank image.
            _padBitmap = new Bitmap(SIGNATURE_BOX_WIDTH, SIGNATURE_BOX_HEIGHT);
            _graphics = Graphics.FromImage(_padBitmap);
            _graphics.Clear(Color.White);
            _signaturePad.Image = _padBitmap;
        }

        protected void RaiseHasCaptureDataEvent()
        {
            // Test for null first because raising an event with no subscribers would throw.
            if (HasCaptureData != null)
                HasCaptureData();
        }

        /// <summary>
        /// A static flag that signifies whether or not the capture device is busy -
        /// this is really only to manage the situation on the ePad where you can't
        /// put the device into capture mode more than once while already in caputure mode.
        /// </summary>
        public bool DeviceBusy
        {
            get { return _deviceBusy; }
            set
            {
                // The getter reads without the lock; only writes are serialised.
                lock (_lockObject)
                {
                    _log.DebugFormat("Capture device set to busy: {0}.", value);
                    _deviceBusy = value;
                }
            }
        }

        /// <summary>
        /// A flag indicating if the capture device is enabled and ready to go.
        /// </summary>
        public bool CaptureDeviceEnabled
        {
            get { return _captureDeviceEnabled; }
            set { _captureDeviceEnabled = value; }
        }

        /// <summary>
        /// A flag indicating the status of the mouse down Windows event/>
        /// </summary>
        public bool MouseDown
        {
            get { return _mouseDown; }
            set { _mouseDown = value; }
        }

        /// <summary>
        /// A flag indicating that the signature data has changed.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// Used to store the size of the raw byte data for a signature.
        /// </summary>
        public long UncompressedSize
        {
            get { return _uncompressedSize; }
            set { _uncompressedSize = value; }
        }

        /// <summary>
        /// A flag that indicates whether or not the signature has been reloaded from the
        /// persistance store or not.
        /// </summary>
        public bool SignatureLoadedFromXml
        {
            get { return _signatureLoadedFromXml; }
        }

        /// <summary>
        /// A flag indicating whether this is the first time that the device has been drawn
        /// or cleared.
        /// </summary>
        public bool FirstDraw
        {
            get { return _firstDraw; }
            set { _firstDraw = value; }
        }

        /// <summary>
        /// The name of the instance of the capture device - will be a combination of the 
        /// document name and the field name.
        /// </summary>
        public string InstanceName
        {
            get { return _instanceName; }
        }

        /// <summary>
        /// A flag that indicates whether or not the capture device has signature data loaded
        /// or not.
        /// </summary>
        public virtual bool HasSignatureData
        {
            get { return _hasSignatureData; }
        }

        /// <summary>
        /// The PictureBox instance that is going to display the image.
        /// </summary>
        public PictureBox SignaturePad
        {
            get { return _signaturePad; }
        }

        /// <summary>
        /// A flag that indicates whether or not hte capture device has been initialized or not.
        /// </summary>
        public bool CaptureDeviceInitialized
        {
            get { return _captureDeviceInitialized; }
        }

        /// <summary>
        /// The thickness of the line of the signature.
        /// </summary>
        public int LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value; }
        }

        /// <summary>
        /// A flag indicating whether or not to use the wizard interface or not.
        /// </summary>
        public bool UseWizard
        {
            get { return _useWizard; }
            set { _useWizard = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public bool InUse
        {
            get { return _inUse; }
        }

        public bool IsCaptureDeviceEnabled
        {
            get { return _captureDeviceEnabled; }
        }

        /// <summary>
        /// The type of capture device - either ePad, Topaz or Draw.
        /// </summary>
        public CaptureDeviceTypeEnum CaptureDeviceType
        {
            get { return _captureDeviceType; }
        }

        /// <summary>
		/// Creates and initializes a PictureBox control to be used by the 
		/// EPad interface.
		/// </summary>
		private void InitializePictureBox()
        {
            _log.Debug("Creating picture box for field: " + _sourceField.Name);

            try
            {
                // The box is named from the field Id, so each field on the container gets a
                // distinct control name.
                this._signaturePad = new PictureBox();
                this._signaturePad.Name = "pic" + _sourceField.Id;
                this._signaturePad.BackColor = System.Drawing.Color.White;
                this._signaturePad.Location = new System.Drawing.Point(4, 58);
                // Size is set here and again through Height and Width below; both use the same
                // constants.
                this._signaturePad.Size = new System.Drawing.Size(SIGNATURE_BOX_WIDTH, SIGNATURE_BOX_HEIGHT);
                this._signaturePad.TabIndex = 0;
                this._signaturePad.TabStop = false;
                // MouseDown only starts a stroke while _inUse is true, so mouse drawing stays
                // inert until a subclass sets that flag.
                this._signaturePad.MouseMove += new MouseEventHandler(picSignature_MouseMove);
                this._signaturePad.MouseDown += new MouseEventHandler(picSignature_MouseDown);
                this._signaturePad.MouseUp += new MouseEventHandler(picSignature_MouseUp);

                this._signaturePad.Height = SIGNATURE_BOX_HEIGHT;
                this._signaturePad.Width = SIGNATURE_BOX_WIDTH;
                this._signaturePad.BorderStyle = BorderStyle.Fixed3D;
                this._signaturePad.Visible = true;

                // Add the representation to the user control from which we came
                _container.Controls.Add(this._signaturePad);

                // Initialize the Picturebox once the Control is added
                ((System.ComponentModel.ISupportInitialize)_signaturePad).BeginInit();
                ((System.ComponentModel.ISupportInitialize)_signaturePad).EndInit();
            }
            catch (Exception ex)
            {

                _log.Error("Error initializing picture box.", ex);
                throw;
            }
        }

        /// <summary>
        /// Clears the signature by redrawing the box - used after you flip back to
        /// the photo from the signature
        /// </summary>
        public virtual void Clear()
        {
            _log.Debug("Clearing the capture device tablet for field: " + _sourceField.Name);

            // Resetting _firstDraw lets the next stroke raise HasCaptureData again.
            _hasSignatureData = false;
            _firstDraw = true;

            // Clearing graphics and resetting graphic data
            _padBitmap.Dispose();
            _graphics.Dispose();
            _padBitmap = new Bitmap(BaseCaptureDevice.SIGNATURE_BOX_WIDTH, BaseCaptureDevice.SIGNATURE_BOX_HEIGHT);
            _graphics = Graphics.FromImage(_padBitmap);
            _graphics.Clear(Color.White);
            _signaturePad.Image = _padBitmap;
            _enabled = true;
            _signaturePad.Refresh();

            _log.DebugFormat("Signature for field: {0} cleared successfully.", _sourceField.Name);
        }

        /// <summary>
        /// Attempts to render the signpad to a bitmap image instance.
        /// </summary>
        public virtual string GetCompressedEncodedImage(bool pIsCompressed)
        {
            _log.Debug("Getting the base64 encoded signature image for field: " + _sourceField.Name + ". Compression is: " + pIsCompressed);
            try
            {
                MemoryStream tMemoryStream = new MemoryStream();
                _padBitmap.Save(tMemoryStream, System.Drawing.Imaging.ImageFormat.Bmp);

                // The full BMP length is kept so that loading can size the decompression buffer; a
                // 382x132 image gives a few hundred kilobytes here.
                _uncompressedSize = tMemoryStream.Length;
                byte[] bytes = new byte[_uncompressedSize];

                tMemoryStream.Position = 0;
                // The stream is rewound so the whole BMP is read into the array; when compression
                // is on, that array is discarded and the stream is compressed instead.
                tMemoryStream.Read(bytes, 0, Convert.ToInt32(_uncompressedSize));

                // compress the image
                if (pIsCompressed)
                {
                    // The stream's written bytes are compressed, without its spare capacity.
                    bytes = CompressionUtilities.CompressSignatureBytes(tMemoryStream);
                }

                return Convert.ToBase64String(bytes);
            }
            catch (Exception ex)
            {
                _log.Error("Error getting base 64 encoded image.", ex);
                throw;
            }
        }

        /// <summary>
        /// Clears the signature from the capture device.
        /// </summary>
        public virtual void CancelCapture()
        {
            _log.Debug("In CancelCapture for field: " + _sourceField.Name);
            Clear();
            DeviceBusy = false;
        }

        /// <summary>
        /// In the derived implementation this puts the capture device into capture mode.
        /// </summary>
        public virtual void StartCapture()
        {
            DeviceBusy = true;
        }

        public virtual void EndCapture()
        {
            DeviceBusy = false;
        }

        /// <summary>
        /// Accepts the base64 encoded signature data, decompresses it ands then 
        /// decodes it and loads it to the PictureBox.
        /// </summary>
        /// <param name="pBase64EncodedByteString">Base64 encoded signature string.</param>
        /// <param name="pUncompressedSize">Size of the compressed string as raw bytes.</param>
        public virtual void LoadSignatureFromBase64String(string pBase64EncodedByteString, long pUncompressedSize)
        {
            _log.Debug("Loading stored signature image from field: " + _sourceField.Name);
            _signaturePad.Visible = true;

            try
            {
                // String.Replace returns a new string; the result is discarded, so the input
                // passed on is unchanged.
                pBase64EncodedByteString.Replace("\n", "\r\n");
                byte[] tImageByteArray = Convert.FromBase64String(pBase64EncodedByteString);

                // A size of zero or less means the data was stored uncompressed and is decoded as
                // a raw image.
                if (pUncompressedSize > 0)
                {
                    tImageByteArray = CompressionUtilities.UncompressSignatureBytes(tImageByteArray, pUncompressedSize);
                }

                // The stream is left open because an image loaded from a stream needs that stream
                // to stay readable.
                MemoryStream tStream = new MemoryStream(tImageByteArray);
                _signaturePad.Image = Image.FromStream(tStream);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to decode base64 encoded byte string and load signature image.", ex);
                throw;
            }

        }

        /// <summary>
        /// Returns the PNG Image as a byte array.
        /// </summary>
        public virtual Byte[] PngImageBytes
        {
            get
            {
                _log.Debug("Getting PNG image byte array.");

                // Without drawn data an empty array is returned rather than an image of a blank
                // box.
                if (HasSignatureData)
                {
                    _log.Debug("Image data exists - returning png byte array.");
                    try
                    {
                        var tStream = new MemoryStream();
                        // PNG is taken from _padBitmap, so an image shown after loading from
                        // Base64 or bytes is not what this returns.
                        _padBitmap.Save(tStream, System.Drawing.Imaging.ImageFormat.Png);

                        return tStream.ToArray();
                    }
                    catch (Exception e)
                    {
                        _log.Error("Error getting base 64 encoded image.", e);
                        throw;
                    }
                }

                _log.Debug("No image - returning an empty byte array.");
                return new byte[0];
            }

        }

        /// <summary>
        /// Expects bytes of an image format that Image.FromStream can read, such as the PNG from
        /// PngImageBytes.
        /// </summary>
        public void LoadSignatureFromByteArray(Byte[] pSignatureBytes)
        {
            _log.Debug("Loading signature image from byte array for field: " + _sourceField.Name);
            _signaturePad.Visible = true;

            try
            {
                System.IO.MemoryStream tStream = new System.IO.MemoryStream(pSignatureBytes);
                _signaturePad.Image = Image.FromStream(tStream);
            }
            catch (Exception ex)
            {
                _log.Error("Error loading signature from byte array.", ex);
                throw;
            }
        }

        /// <summary>
        /// Shows a copy of the image file, so the file is not kept open; an image shown before is
        /// released, but not the bitmap that the pad draws into.
        /// </summary>
        protected void ShowImageFromFile(string pFilePath)
        {
            Image tPrevious = _signaturePad.Image;
            using (Image tImage = Image.FromFile(pFilePath))
            {
                _signaturePad.Image = new Bitmap(tImage);
            }
            if (tPrevious != null && tPrevious != _padBitmap)
            {
                tPrevious.Dispose();
            }
        }

        /// <summary>
        /// Removes all references
        /// </summary>
        public virtual void Shutdown()
        {
            _log.Info("Starting BaseCaptureDevice shutdown.");

            // Clearing form control references
            _container.Controls.Clear();
            _signaturePad.Controls.Clear();
            _firstDraw = true;

            // Removing a newly created delegate works because delegate equality compares target
            // and method.
            _signaturePad.MouseMove -= new MouseEventHandler(picSignature_MouseMove);
            _signaturePad.MouseDown -= new MouseEventHandler(picSignature_MouseDown);
            _signaturePad.MouseUp -= new MouseEventHandler(picSignature_MouseUp);

            _padBitmap.Dispose();
            _graphics.Dispose();
            _drawingPen.Dispose();

            _container = null;
            _signaturePad = null;
            _padBitmap = null;
            _graphics = null;
            _drawingPen = null;
            _sourceField = null;
            // After Shutdown all references are null, so any later call on this instance throws.
            _lockObject = null;

            _log.Info("BaseCaptureDevice shutdown complete.");
        }

        /// <summary>
        /// Starts the drawing on the other control.
        /// </summary>
        private void picSignature_MouseDown(object sender, MouseEventArgs e)
        {
            if (_inUse)
            {
                // Record the starting point so the first move draws a segment from where the
                // button went down.
                _drawing = true;
                _xLast = e.X;
                _yLast = e.Y;
            }
        }

        /// <summary>
        /// Provides line segment (short line) drawing function
        /// </summary>
        /// <param name="sender">Program Generated</param>
        /// <param name="e">Blank</param>
        private void picSignature_MouseMove(object sender, MouseEventArgs e)
        {
            if (_drawing)
            {
                try
                {
                    // draw the line segment from last known coordinates to new coordinates
                    _graphics.DrawLine(_drawingPen, _xLast, _yLast, e.X, e.Y);
                    // Refresh the progress
                    _signaturePad.Image = _padBitmap;

                    // Set the new "last drawn" set of coordinates
                    _xLast = e.X;
                    _yLast = e.Y;
                    // Any drawn segment marks the device as holding data, which PngImageBytes
                    // relies on.
                    _hasSignatureData = true;
                    if (_firstDraw)
                    {
                        // Raised only on the first segment after construction or Clear, not on
                        // every move.
                        this.RaiseHasCaptureDataEvent();
                        _firstDraw = false;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error writing to image.", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears the drawing from the control instance
        /// </summary>
        private void picSignature_MouseUp(object sender, MouseEventArgs e)
        {
            _drawing = false;
        }

    }
}
