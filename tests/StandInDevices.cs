using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxGIIEPADLib;
using CyveVo.iMedDocument.SignatureControl.CaptureDevices;
using Microsoft.Win32;
using Topaz;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace CyveVo.Tests
{
    /// <summary>
    /// Attaches the stand-in Topaz tablet and ePad pad through their settings, and detaches them
    /// again.
    /// </summary>
    internal sealed class StandInDevices : IDisposable
    {
        private const string EPAD_TYPE_LIBRARY_KEY = @"TypeLib\{0A88E1AB-6D17-47DB-BEF1-A42C251F27C1}";

        /// <summary>
        /// Mono keeps the registry in files; the tests keep theirs in a folder of their own, so the
        /// ePad key can be written without root.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseOwnRegistryFolder()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "cyvevo-tests-registry-" + Process.GetCurrentProcess().Id));
        }

        public void AttachTopaz(string pTablet)
        {
            Environment.SetEnvironmentVariable(SigPlusNET.TABLET_SETTING, pTablet);
        }

        /// <summary>
        /// Names the providers present and registers the pad's control where detection looks.
        /// </summary>
        public void AttachEPad(string pProviders)
        {
            Environment.SetEnvironmentVariable(AxGIIEPad.PROVIDERS_SETTING, pProviders);
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(EPAD_TYPE_LIBRARY_KEY + @"\1.0\0\win32"))
            {
                key.SetValue("", new Uri(typeof(AxGIIEPad).Assembly.CodeBase).LocalPath);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(SigPlusNET.TABLET_SETTING, null);
            Environment.SetEnvironmentVariable(AxGIIEPad.PROVIDERS_SETTING, null);
            Registry.ClassesRoot.DeleteSubKeyTree(EPAD_TYPE_LIBRARY_KEY, false);
            CaptureDeviceUtilities.hasLCD = false;
        }
    }

    /// <summary>
    /// Draws strokes with the mouse events that a control gets from a pen or mouse.
    /// </summary>
    internal static class MousePen
    {
        private static readonly MethodInfo Down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo Move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo Up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);

        public static void Stroke(Control pTarget, params Point[] pPoints)
        {
            Raise(Down, pTarget, pPoints[0]);
            foreach (Point point in pPoints.Skip(1))
            {
                Raise(Move, pTarget, point);
            }
            Raise(Up, pTarget, pPoints[pPoints.Length - 1]);
        }

        /// <summary>
        /// A horizontal stroke through a point every 10 pixels.
        /// </summary>
        public static void Line(Control pTarget, int pFromX, int pToX, int pY)
        {
            Stroke(pTarget, Enumerable.Range(0, (pToX - pFromX) / 10 + 1).Select(i => new Point(pFromX + i * 10, pY)).ToArray());
        }

        private static void Raise(MethodInfo pEvent, Control pTarget, Point pPoint)
        {
            pEvent.Invoke(pTarget, new object[] { new MouseEventArgs(MouseButtons.Left, 1, pPoint.X, pPoint.Y, 0) });
        }

        /// <summary>
        /// True when a dark pixel lies within two pixels of the point.
        /// </summary>
        public static bool HasInk(Image pImage, int pX, int pY)
        {
            Bitmap bitmap = new Bitmap(pImage);
            for (int x = pX - 2; x <= pX + 2; x++)
            {
                for (int y = pY - 2; y <= pY + 2; y++)
                {
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static Image Decode(byte[] pImageBytes)
        {
            return Image.FromStream(new MemoryStream(pImageBytes));
        }
    }
}
