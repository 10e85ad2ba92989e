// Example: does what a page does with the SignatureCanvas ActiveX control. It creates the control,
// calls StartCapture, EndCapture and ClearCanvas from buttons, listens to SignatureCompleted and
// ErrorOccurred, and shows what the control reports after End.
using System;
using System.Drawing;
using System.Windows.Forms;
using Canvas = CyveVo.iMed4Web.Controls.SignatureCanvas;

namespace SignatureCanvasHost
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Form page = new Form { Text = "Signature", ClientSize = new Size(400, 260) };
            Canvas canvas = new Canvas { Location = new Point(5, 5) };
            Label status = new Label { Location = new Point(5, 190), Size = new Size(390, 65) };
            AddButton(page, "Start", 5, delegate { canvas.StartCapture(); status.Text = "Capturing on " + canvas.CaptureDeviceType; });
            AddButton(page, "End", 85, delegate
            {
                canvas.EndCapture();
                status.Text += string.Format("{0}Device: {1}, has signature: {2}{0}PNG length: {3}, BMP length: {4}", Environment.NewLine,
                    canvas.CaptureDeviceType, canvas.HasSignatureData, canvas.EncodedPngImageString.Length, canvas.EncodedBmpImageString.Length);
            });
            AddButton(page, "Clear", 165, delegate { canvas.ClearCanvas(); status.Text = "Cleared"; });
            canvas.SignatureCompleted += delegate { status.Text = "SignatureCompleted"; };
            canvas.ErrorOccurred += delegate(string message) { status.Text = "ErrorOccurred: " + message; };
            // Added last, so the buttons and the status stay in front of the control.
            page.Controls.Add(status);
            page.Controls.Add(canvas);
            Application.Run(page);
        }

        private static void AddButton(Form pPage, string pText, int pLeft, EventHandler pClick)
        {
            Button button = new Button { Text = pText, Location = new Point(pLeft, 158), Width = 75 };
            button.Click += pClick;
            pPage.Controls.Add(button);
        }
    }
}
