/*
 * Measures how wide a string renders, in points, using a Graphics bound to a screen device
 * context. The constructor opens a display device context through gdi32 and wraps it in a
 * Graphics. Where gdi32 cannot be loaded, it falls back to the screen's Graphics. The finalizer
 * releases both. MeasureString uses that shared Graphics for pixel measurement and for its
 * horizontal DPI.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CBUtilities
{
    public class UniscribeMeasurer
    {
        private IntPtr hdc;

        private Graphics g;

        [System.Runtime.InteropServices.DllImport("gdi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern IntPtr CreateDC
            ([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
         string lpszDriver,
            string lpszDevice,
            string lpszOutput,
            IntPtr lpInitData);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern IntPtr DeleteDC(IntPtr hDc);

        public UniscribeMeasurer()
        {
            try
            {
                hdc = CreateDC("DISPLAY", null, null, IntPtr.Zero);
                g = Graphics.FromHdc(hdc);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // No gdi32 (Mono): the screen's Graphics serves the same way.
                g = Graphics.FromHwnd(IntPtr.Zero);
            }
        }

        ~UniscribeMeasurer()
        {
            g.Dispose();
            // hdc stays zero on the fallback path, so DeleteDC is only called for a context this
            // class created.
            if (hdc != IntPtr.Zero)
                DeleteDC(hdc);
        }

        public double MeasureString(string text, Font font)
        {
            const int em = 144;		// measure with a 144 point font

            // Measuring at 144 points and scaling down keeps integer pixel rounding small relative
            // to the width; for example 288 px at DpiX 96 with a 12 point font gives 288 / 144 *
            // 12 * 72 / 96 = 18 points.
            Font measurementFont = new Font(font.Name, em, font.Style);
            // Use TextRenderer to measure the string
            Size sz = TextRenderer.MeasureText(
                g,
                text,
                measurementFont,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);

            // Scale to the requested font size and convert from pixels to points
            return sz.Width / (double)em * font.Size * 72d / g.DpiX;
        }
    }
}
