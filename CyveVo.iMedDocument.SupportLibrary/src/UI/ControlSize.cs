/*
 * Measures how tall a control must be to show a text wrapped at a given width, using GDI+
 * MeasureString on the control's Graphics. The constructors measure straight away. Results stay in
 * fields until CalculateControlSize is called again, and the properties round them to whole
 * pixels. CalculatedHeight is the line count times the rounded single-line height, not the
 * measured height itself. GetDPISetting reports the control's horizontal DPI as a scale factor
 * against 96.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class ControlSize
    {
        private static float DEFAULT_DPI = 96.0F;
        private float _height;
        private float _width;
        private float _singleLineHeight;
        private int _numberOfLines;

        public ControlSize(String pText, Font pFont, Control pControl)
        {
            CalculateControlSize(pText, pFont, pControl);
        }


        public ControlSize(String pText, Font pFont, Control pControl, int pWidth)
        {
            CalculateControlSize(pText, pFont, pControl, pWidth);
        }

        /// <summary>
        /// Finds control size.
        /// </summary>
        public int CalculateControlSize(String pText, Font pFont, Control pControl, int pWidth)
        {
            // With a width of zero or less nothing is measured, and the earlier values are kept.
            // On a fresh instance that means CalculatedHeight returns 0.
            if (pWidth > 0)
            {
                // Empty or null text is measured as "A", so an empty control still gets one line
                // of height.
                String textString = String.IsNullOrEmpty(pText) ? "A" : pText;
                Graphics graphics = pControl.CreateGraphics();
                // Wraps at pWidth, which the overload without a width takes from the control's
                // client width.
                SizeF size = graphics.MeasureString(textString, pFont, pWidth);
                SizeF singleHeight = graphics.MeasureString("A", pFont, pWidth);
                graphics.Dispose();
                _singleLineHeight = singleHeight.Height;

                _width = size.Width;
                _height = size.Height;

                // Example: a measured height of 45.2 with a line height of 15.1 gives ceil(2.99) =
                // 3 lines. SingleLineHeight rounds 15.1 up to 16, so CalculatedHeight is 48.
                float tempLineNumber = Convert.ToSingle(Math.Ceiling(_height / _singleLineHeight));
                int newlineCount = GetNewlineCount(textString);
                _numberOfLines = Convert.ToInt32(Math.Ceiling(tempLineNumber));
            }

            return CalculatedHeight;
        }

        private int GetNewlineCount(string pText)
        {
            int count = 0;

            int textLength = pText.Length;
            int location = 0;
            bool finished = false;
            while (location <= textLength && !finished)
            {
                int index = pText.IndexOf(Environment.NewLine, location);
                if (index > 0)
                {
                    count++;
                    location = index + 1;
                }
                else {
                    finished = true;
                }
            }

            return count;
        }


        /// <summary>
        /// Finds control size.
        /// </summary>
        public int CalculateControlSize(String pText, Font pFont, Control pControl)
        {

            return CalculateControlSize(pText, pFont, pControl, pControl.ClientSize.Width);
        }

        public ControlSize(Control pControl)
            :
            this(pControl.Text, pControl.Font, pControl)
        {
        }
        public Int32 Width
        {
            get { return Convert.ToInt32(_width); }
        }


        public Int32 Height
        {
            get { return Convert.ToInt32(Math.Ceiling(_height)); }
        }


        public Int32 SingleLineHeight
        {
            get { return Convert.ToInt32(Math.Ceiling(_singleLineHeight)); }
        }


        public Int32 CalculatedHeight
        {
            get
            {
                return _numberOfLines * this.SingleLineHeight;
            }
        }


        public static float GetDPISetting(Control control)
        {
            float dpi = 1;
            using (Graphics graphics = control.CreateGraphics())
            {
                // Example: a 144 DPI display gives 144 / 96 = 1.5. The Graphics object is disposed
                // by the using block.
                dpi = graphics.DpiX / DEFAULT_DPI;
            }
            return dpi;
        }
    }
}
