/*
 * Holds a field's size, position, alignment, colors, font and relative-positioning settings. The
 * eight Changed events cover width, height, left, top, font, alignment and the two colors, each
 * carrying only the new value. The offsets, relative-positioning flag, LayoutLeft and
 * OverrideParentPosition have plain setters that notify no one. Values a constructor does not set
 * keep their field initializers: Left alignment, gray back color, white fore color, zero offsets
 * and false flags.
 */
using System.Drawing;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{

	/// <summary>
	/// Holds layout and format settings for a field. Setting a property that has a matching event
	/// raises that event with the new value, while the constructors assign the fields directly and
	/// raise nothing.
	/// </summary>
	public class DisplayFormat
    {
        /// <summary>
        /// Neither field has an initializer, so the default constructor leaves width and left at 0,
        /// the same as _height and _top.
        /// </summary>
        private int _width;
        private int _left;

        #region Delegate and event Declarations

        public delegate void HeightChangedHandler(int newHeight);
        public event HeightChangedHandler HeightChanged;

        public delegate void WidthChangedHandler(int newWidth);
        public event WidthChangedHandler WidthChanged;

        public delegate void TopChangedHandler(int newTop);
        public event TopChangedHandler TopChanged;

        public delegate void FontChangedHandler(Font newFont);
        public event FontChangedHandler FontChanged;

        public delegate void LeftChangedHandler(int newLeft);
        public event LeftChangedHandler LeftChanged;

        public delegate void AlignmentChangedHandler(Alignment newAlignment);
        public event AlignmentChangedHandler AlignmentChanged;

        public delegate void BackColorChangedHandler(Color newBackColor);
        public event BackColorChangedHandler BackColorChanged;

        public delegate void ForeColorChangedHandler(Color newForeColor);
        public event ForeColorChangedHandler ForeColorChanged;
        
        #endregion

		public DisplayFormat()
		{
		}

		/// <summary>
		/// Height and Top stay 0, the colors stay Gray and White, and all relative-positioning and
		/// layout settings keep their defaults.
		/// </summary>
		public DisplayFormat(Font pFont, int pWidth, int pLeft, Alignment pAlignment)
		{
		    // The font is cloned, so later changes to the caller's Font object do not reach this
		    // format. A null font throws.
		    _font = (Font) pFont.Clone();
		    _width = pWidth;
		    _left = pLeft;
		    _alignment = pAlignment;
		}

		/// <summary>
		/// Sets everything except the relative-positioning, LayoutLeft and OverrideParentPosition
		/// values, which stay 0 or false.
		/// </summary>
		public DisplayFormat(Font pFont, int pWidth, int pLeft, Alignment pAlignment, int pHeight, int pTop, Color pBackColor, Color pForeColor)
		{
		    _font = (Font) pFont.Clone();
		    _width = pWidth;
		    _left = pLeft;
		    _alignment = pAlignment;
		    
		    _height = pHeight;
		    _top = pTop;

		    _backColor = pBackColor;
		    _foreColor = pForeColor;
		}

		/// <summary>
		/// Copies all thirteen stored values by reading the source's properties, but no event
		/// handlers, so the copy starts with no subscribers. A null source or a null TextFont on it
		/// throws.
		/// </summary>
		public DisplayFormat(DisplayFormat pDisplayFormat)
		{
		    _font = (Font) pDisplayFormat.TextFont.Clone();
		    _width = pDisplayFormat.Width;
		    _left = pDisplayFormat.Left;
		    _alignment = pDisplayFormat.TextAlignment;
		    _height = pDisplayFormat.Height;
		    _top = pDisplayFormat.Top;
		    _backColor = pDisplayFormat.BackColor;
		    _foreColor = pDisplayFormat.ForeColor;
		    _layoutLeft = pDisplayFormat.LayoutLeft;
		    _useRelativePositioning = pDisplayFormat.UseRelativePositioning;
		    _relativeXOffset = pDisplayFormat.RelativeXOffset;
		    _relativeYOffset = pDisplayFormat.RelativeYOffset;
		    _overrideParentPosition = pDisplayFormat.OverrideParentPosition;
		}

		public enum Alignment
		{
			Left, Center, Right
		}

		public int Width
		{
			get
			{
				return _width;
			}
			// The event fires on every assignment, even when the value is unchanged: setting Width
			// to 100 twice raises WidthChanged twice.
			set
			{
				_width = value;
				// The null check is needed because invoking an event with no subscribers would
				// throw NullReferenceException.
				if (this.WidthChanged != null)
					WidthChanged(value);
			}
		}

		private int _height;
		public int Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
				if (this.HeightChanged != null)
					HeightChanged(value);
			}
		}

		public int Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
				if (this.LeftChanged != null)
					LeftChanged(value);
			}
		}

		/// <summary>
		/// Instances from the default constructor and the first constructor's callers who pass
		/// Alignment.Left look the same, since Left is also the initializer.
		/// </summary>
		private Alignment _alignment = Alignment.Left;
		public Alignment TextAlignment
		{
			get
			{
				return _alignment;
			}
			set
			{
				_alignment = value;
				if (this.AlignmentChanged != null)
					AlignmentChanged(value);
			}
		}

		private int _top;
		public int Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
				if (this.TopChanged != null)
					TopChanged(value);
			}
		}

		/// <summary>
		/// Only the eight-argument and copy constructors replace this default. The default and
		/// four-argument constructors keep it.
		/// </summary>
		private Color _backColor = Color.Gray;
		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
				if (this.BackColorChanged != null)
					BackColorChanged(value);
			}
		}

		private Color _foreColor = Color.White;
		public Color ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
				if (this.ForeColorChanged != null)
					ForeColorChanged(value);
			}
		}

		/// <summary>
		/// No event is raised here, so listeners are not told when relative positioning is turned
		/// on or off.
		/// </summary>
		private bool _useRelativePositioning = false;
		public bool UseRelativePositioning
		{
			get
			{
				return _useRelativePositioning;
			}
			set
			{
				_useRelativePositioning = value;
			}
		}

		/// <summary>
		/// The offsets are plain stored values, and this class never combines them with Left or
		/// Top.
		/// </summary>
		private int _relativeXOffset = 0;
		public int RelativeXOffset
		{
			get
			{
				return _relativeXOffset;
			}
			set
			{
				_relativeXOffset = value;
			}
		}

		private int _relativeYOffset = 0;
		public int RelativeYOffset
		{
			get
			{
				return _relativeYOffset;
			}
			set
			{
				_relativeYOffset = value;
			}
		}

		/// <summary>
		/// Every instance built with the default constructor shares this one default Font object,
		/// since it is not cloned.
		/// </summary>
		private Font _font = SystemDefaults.Fonts.Prompt;
		public Font TextFont
		{
			get
			{
				return _font;
			}
			set
			{
				// Unlike the constructors, this setter stores the given Font as is, without
				// cloning it.
				_font = value;
				if (this.FontChanged != null)
					FontChanged(value);
			}
		}

		#region RnD 'TestDefineForm' Overrides

		/// <summary>
		/// Like the relative-positioning values, these two have no event and are carried over only
		/// by the copy constructor.
		/// </summary>
		private bool _overrideParentPosition = false;
		public bool OverrideParentPosition
		{
			get
			{
				return _overrideParentPosition;
			}
			set
			{
				_overrideParentPosition = value;
			}
		}

		private int _layoutLeft = 0;
		public int LayoutLeft
		{
			get
			{
				return _layoutLeft;
			}
			set
			{
				_layoutLeft = value;
			}
		}

		#endregion

	}
}
