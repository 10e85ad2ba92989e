// Stand-in for the Topaz signature tablet's SigPlusNET control: a plain control with the members
// that the capture devices call. The environment variable TOPAZ_TABLET says whether a tablet is
// attached, as "<model number>,<logical Y size>" (for example "11,2000"); without it the COM test
// fails. While the tablet state is 1, mouse drags on this control are the pen's strokes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Topaz
{
  public class SigPlusNET : Control
  {
    public const string TABLET_SETTING = "TOPAZ_TABLET";

    private readonly bool _tabletAttached;
    private readonly int _modelNumber;
    private readonly int _logicalYSize;
    private int _comTest;
    private int _tabletState;
    private int _imageXSize;
    private int _imageYSize;
    private bool _penDown;
    private readonly List<List<Point>> _strokes = new List<List<Point>>();
    private readonly Dictionary<int, Rectangle> _hotSpots = new Dictionary<int, Rectangle>();

    public event EventHandler PenUp;

    public SigPlusNET()
    {
      string tSetting = Environment.GetEnvironmentVariable(TABLET_SETTING);
      if (!string.IsNullOrEmpty(tSetting))
      {
        string[] tParts = tSetting.Split(',');
        _tabletAttached = true;
        _modelNumber = Convert.ToInt32(tParts[0]);
        _logicalYSize = tParts.Length > 1 ? Convert.ToInt32(tParts[1]) : 0;
      }
    }

    #region What the LCD and window calls were given

    public int JustifyMode { get; private set; }
    public int LCDCaptureMode { get; private set; }
    public int ImageFileFormat { get; private set; }
    public Image LCDGraphic { get; private set; }
    public Rectangle SigWindow { get; private set; }
    public Rectangle LCDRefreshArea { get; private set; }

    public void SetJustifyMode(int pMode) { JustifyMode = pMode; }
    public void SetLCDCaptureMode(int pMode) { LCDCaptureMode = pMode; }
    public void SetImageFileFormat(int pFormat) { ImageFileFormat = pFormat; }
    public void SetSigWindow(int pCoords, int pX, int pY, int pWidth, int pHeight) { SigWindow = new Rectangle(pX, pY, pWidth, pHeight); }
    public void ClearSigWindow(int pWindow) { }
    /// <summary>
    /// Only keeps the image, which LCDClear sets back to null; the real control sends the graphic
    /// to the tablet's LCD screen.
    /// </summary>
    public void LCDSendGraphic(int pDestination, int pMode, int pX, int pY, Image pImage) { LCDGraphic = pImage; }
    /// <summary>
    /// Only records the area; the real control redraws that region of the tablet's LCD.
    /// </summary>
    public void LCDRefresh(int pMode, int pX, int pY, int pWidth, int pHeight) { LCDRefreshArea = new Rectangle(pX, pY, pWidth, pHeight); }
    public void LCDClear() { LCDGraphic = null; }

    #endregion

    #region Tablet

    public void SetTabletComTest(int pComTest) { _comTest = pComTest; }

    /// <summary>
    /// 1 while the COM test is on and a tablet is attached.
    /// </summary>
    public int GetTabletComTest()
    {
      return _comTest == 1 && _tabletAttached ? 1 : 0;
    }

    /// <summary>
    /// Without a tablet the state stays 0.
    /// </summary>
    public void SetTabletState(int pState)
    {
      _tabletState = _tabletAttached ? pState : 0;
      _penDown = false;
    }

    public int GetTabletState() { return _tabletState; }

    public int TabletModelNumber() { return _modelNumber; }

    public int GetTabletLogicalYSize() { return _logicalYSize; }

    public void SetImageXSize(int pSize) { _imageXSize = pSize; }

    public void SetImageYSize(int pSize) { _imageYSize = pSize; }

    public int NumberOfTabletPoints()
    {
      int tCount = 0;
      foreach (List<Point> tStroke in _strokes)
      {
        tCount += tStroke.Count;
      }
      return tCount;
    }

    public void ClearTablet()
    {
      _strokes.Clear();
      Invalidate();
    }

    /// <summary>
    /// The strokes drawn on a white image of the set image size.
    /// </summary>
    public Image GetSigImage()
    {
      Bitmap tImage = new Bitmap(_imageXSize, _imageYSize);
      using (Graphics tGraphics = Graphics.FromImage(tImage))
      {
        tGraphics.Clear(Color.White);
        DrawStrokes(tGraphics);
      }
      return tImage;
    }

    #endregion

    #region Hotspots

    /// <summary>
    /// pCoords is ignored here, and the rectangle is later compared with mouse points in this
    /// control's pixels; the real control uses that argument to choose the coordinate system of the
    /// hotspot.
    /// </summary>
    public void KeyPadAddHotSpot(int pKey, int pCoords, int pX, int pY, int pWidth, int pHeight)
    {
      _hotSpots[pKey] = new Rectangle(pX, pY, pWidth, pHeight);
    }

    public void KeyPadClearHotSpotList() { _hotSpots.Clear(); }

    /// <summary>
    /// The number of tablet points inside the hotspot, 0 for a hotspot not added.
    /// </summary>
    public int KeyPadQueryHotSpot(int pKey)
    {
      Rectangle tHotSpot;
      if (!_hotSpots.TryGetValue(pKey, out tHotSpot))
      {
        return 0;
      }
      int tCount = 0;
      foreach (List<Point> tStroke in _strokes)
      {
        foreach (Point tPoint in tStroke)
        {
          if (tHotSpot.Contains(tPoint))
          {
            tCount++;
          }
        }
      }
      return tCount;
    }

    #endregion

    #region Pen strokes from the mouse

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (_tabletState == 1)
      {
        _penDown = true;
        _strokes.Add(new List<Point> { e.Location });
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (_penDown && _tabletState == 1)
      {
        _strokes[_strokes.Count - 1].Add(e.Location);
        Invalidate();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (_penDown)
      {
        _penDown = false;
        if (PenUp != null)
        {
          PenUp(this, EventArgs.Empty);
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawStrokes(e.Graphics);
    }

    private void DrawStrokes(Graphics pGraphics)
    {
      foreach (List<Point> tStroke in _strokes)
      {
        if (tStroke.Count > 1)
        {
          pGraphics.DrawLines(Pens.Black, tStroke.ToArray());
        }
      }
    }

    #endregion
  }
}
