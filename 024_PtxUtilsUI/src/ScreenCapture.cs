using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PtxUtils.UI
{
public static class ScreenCapture
{
    /// <summary>
    /// Saves in the given format whatever extension the file name has.
    /// </summary>
    public static void CaptureWindowToFile(IntPtr handle, string filename, ImageFormat format, bool includeTitleBar)
    {
        Image img = CaptureWindow(handle, includeTitleBar);
        img.Save(filename, format);
    }
    /// <summary>
    /// Creates an Image object containing a screen shot of a specific window
    /// </summary>
    /// <param name="handle">The handle to the window. (In windows forms, this is obtained by the Handle property)</param>
    /// <returns></returns>
    public static Image CaptureWindow(IntPtr handle, bool includeTitleBar)
    {
        // get te hDC of the target window
        IntPtr hdcSrc = User32.GetWindowDC(handle);
        int iWidth, iHeight, x, y;
        IntPtr hBitmap, hOld;
        // Both branches size the image from the client rectangle and take the frame offset from
        // AdjustWindowRect, so the result follows the style passed there, not the window's real
        // style.
        if (includeTitleBar) {
            // we want the whole window.  
            // Get the full window width.
            User32.RECT rct;
            rct = new User32.RECT();
            User32.GetClientRect(handle, ref rct);
            iWidth = rct.right - rct.left;
            // now compensate for the window frame
            User32.AdjustWindowRect(ref rct, 0x008F0000u, false);
            // AdjustWindowRect grows the rect outward, so left and top go negative; negating them
            // gives the inset, e.g. left -8 gives x 8.
            x = -rct.left;
            y = -rct.top;
            // and the height
            User32.GetClientRect(handle, ref rct);
            User32.AdjustWindowRect(ref rct, 0x00CF0000u, false); // WS_OVERLAPPEDWINDOW
            // Full adjusted height minus the top inset; with y then reset to 0 the copy starts at
            // the window's top edge, caption included.
            iHeight = rct.bottom - rct.top - y;
            // start at the top as we now want to include the caption
            y = 0;
        } else {
            // faster - and the caption is often turned off in 3rd party products
            User32.RECT rct;
            rct = new User32.RECT();
            User32.GetClientRect(handle, ref rct);
            iWidth = rct.right - rct.left;
            iHeight = rct.bottom - rct.top;
            // now compensate for the client area insets
            User32.AdjustWindowRect(ref rct, 0x00CF0000u, false); // WS_OVERLAPPEDWINDOW
            // The copy starts at the client area inside the window DC, skipping frame and caption.
            x = -rct.left;
            y = -rct.top;		
        }


        // create a device context we can copy to
        IntPtr hdcDest = GDI32.CreateCompatibleDC(hdcSrc);
        // create a bitmap we can copy it to
        hBitmap = GDI32.CreateCompatibleBitmap(hdcSrc, iWidth, iHeight);
        // select the bitmap object
        hOld = GDI32.SelectObject(hdcDest, hBitmap);
        // bitblt over
        GDI32.BitBlt(hdcDest, 0, 0, iWidth, iHeight, hdcSrc, x, y, GDI32.SRCCOPY);
        // restore selection
        GDI32.SelectObject(hdcDest, hOld);
        // clean up 
        GDI32.DeleteDC(hdcDest);
        // The bitmap was deselected before the DCs go, so its handle stays usable;
        // Image.FromHbitmap copies the pixels, which lets the bitmap be deleted before returning.
        User32.ReleaseDC(handle, hdcSrc);
        // get a .NET image object for it
        Image img = Image.FromHbitmap(hBitmap);
        // free up the Bitmap object
        GDI32.DeleteObject(hBitmap);
        return img;
    }


    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern IntPtr GetClientRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern bool AdjustWindowRect(ref RECT lpRect, uint dwStyle, bool bMenu);

        /// <summary>
        /// Field order matches the Win32 RECT layout: left, top, right, bottom.
        /// </summary>
        public struct RECT
        {
			public int left;
			public int top;
			public int right;
			public int bottom;
        }
    }
}
}
