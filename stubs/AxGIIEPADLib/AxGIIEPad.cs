// Stand-in for the ePad pad's ActiveX wrapper: a plain control with the members that the capture
// devices call. The environment variable EPAD_PROVIDERS names the providers present, as
// "<class id>,<description>,<device count>" entries separated by ';'; by default there are none.
// While a connection is open, mouse input on this control is the pen's input: it raises PadData
// with coordinates in the pad's data range, and fTouch false when the pen lifts. The control puts
// itself in front, over the signature box, and shows the ink as the pad's screen would.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AxGIIEPADLib
{
  public delegate void _DGIIEPadEvents_PadDataEventHandler(object sender, _DGIIEPadEvents_PadDataEvent e);

  public class _DGIIEPadEvents_PadDataEvent
  {
    public int abs_x;
    public int abs_y;
    public bool fTouch;

    public _DGIIEPadEvents_PadDataEvent(int pAbsX, int pAbsY, bool pTouch)
    {
      abs_x = pAbsX;
      abs_y = pAbsY;
      fTouch = pTouch;
    }
  }

  public class AxGIIEPad : Control, ISupportInitialize
  {
    public const string PROVIDERS_SETTING = "EPAD_PROVIDERS";
    public const int DATA_RANGE_MAX_X = 2047;
    public const int DATA_RANGE_MAX_Y = 1023;

    private readonly List<string[]> _providers = new List<string[]>();
    private string[] _openProvider;
    private bool _connectionOpen;
    private bool _penDown;
    private readonly List<List<Point>> _strokes = new List<List<Point>>();

    public event _DGIIEPadEvents_PadDataEventHandler PadData;

    public AxGIIEPad()
    {
      BackColor = Color.White;
      string tSetting = Environment.GetEnvironmentVariable(PROVIDERS_SETTING);
      if (!string.IsNullOrEmpty(tSetting))
      {
        foreach (string tEntry in tSetting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
          _providers.Add(tEntry.Split(','));
        }
      }
    }

    /// <summary>
    /// The writing surface of the pad.
    /// </summary>
    protected override Size DefaultSize
    {
      get { return new Size(382, 132); }
    }

    public void BeginInit() { }

    /// <summary>
    /// Lies over the client area of the container's signature box, so the pen lands where its ink
    /// shows.
    /// </summary>
    public void EndInit()
    {
      PictureBox tBox = Parent == null ? null : Parent.Controls.OfType<PictureBox>().FirstOrDefault();
      if (tBox != null)
      {
        Location = new Point(tBox.Left + (tBox.Width - tBox.ClientSize.Width) / 2, tBox.Top + (tBox.Height - tBox.ClientSize.Height) / 2);
      }
      BringToFront();
    }

    public short GetNumProviders() { return (short)_providers.Count; }

    /// <summary>
    /// The devices of the open provider, 0 when none is open.
    /// </summary>
    public short GetNumDevices()
    {
      return _openProvider == null ? (short)0 : Convert.ToInt16(_openProvider[2]);
    }

    /// <summary>
    /// Throws for an index past the last provider.
    /// </summary>
    public string GetProviderClassID(short pIndex)
    {
      return _providers[pIndex][0];
    }

    public string GetProviderDescription(ref string pClassId)
    {
      foreach (string[] tProvider in _providers)
      {
        if (tProvider[0].Equals(pClassId))
        {
          return tProvider[1];
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Succeeds only for the name "class id - description" of a provider present.
    /// </summary>
    public bool OpenProvider(ref string pProviderName)
    {
      _openProvider = null;
      foreach (string[] tProvider in _providers)
      {
        if ((tProvider[0] + " - " + tProvider[1]).Equals(pProviderName))
        {
          _openProvider = tProvider;
        }
      }
      return _openProvider != null;
    }

    public void CloseProvider()
    {
      CloseConnection();
      _openProvider = null;
    }

    /// <summary>
    /// Succeeds only for a device of the open provider.
    /// </summary>
    public bool OpenConnection(int pDeviceIndex)
    {
      _connectionOpen = pDeviceIndex >= 0 && pDeviceIndex < GetNumDevices();
      return _connectionOpen;
    }

    public void CloseConnection()
    {
      _connectionOpen = false;
      _penDown = false;
      _strokes.Clear();
      Invalidate();
    }

    public int ConnGetDataRangeMinX() { return 0; }

    public int ConnGetDataRangeMaxX() { return DATA_RANGE_MAX_X; }

    public int ConnGetDataRangeMinY() { return 0; }

    public int ConnGetDataRangeMaxY() { return DATA_RANGE_MAX_Y; }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      _penDown = true;
      _strokes.Add(new List<Point>());
      RaisePadData(e.Location, true);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (_penDown)
      {
        RaisePadData(e.Location, true);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (_penDown)
      {
        _penDown = false;
        RaisePadData(e.Location, false);
      }
    }

    /// <summary>
    /// Scales a point on this control into the pad's data range.
    /// </summary>
    private void RaisePadData(Point pLocation, bool pTouch)
    {
      if (_connectionOpen && PadData != null)
      {
        _strokes[_strokes.Count - 1].Add(pLocation);
        Invalidate();
        int tAbsX = pLocation.X * DATA_RANGE_MAX_X / Math.Max(Width, 1);
        int tAbsY = pLocation.Y * DATA_RANGE_MAX_Y / Math.Max(Height, 1);
        PadData(this, new _DGIIEPadEvents_PadDataEvent(tAbsX, tAbsY, pTouch));
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      foreach (List<Point> tStroke in _strokes)
      {
        if (tStroke.Count > 1)
        {
          e.Graphics.DrawLines(Pens.Black, tStroke.ToArray());
        }
      }
    }
  }
}
