/*
 * Declares gdi32 entry points for copying pixels between device contexts, plus a helper that
 * measures display scaling by comparing the desktop's physical and logical vertical resolution.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PtxUtils.UI
{
static public class GDI32
{
    public const int SRCCOPY = 0x00CC0020; // BitBlt dwRop parameter

    [DllImport("gdi32.dll")]
    public static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest,
        int nWidth, int nHeight, IntPtr hObjectSource,
        int nXSrc, int nYSrc, int dwRop);

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int
    nHeight);

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

    [DllImport("gdi32.dll")]
    public static extern bool DeleteDC(IntPtr hDC);

    [DllImport("gdi32.dll")]
    public static extern bool DeleteObject(IntPtr hObject);

    [DllImport("gdi32.dll")]
    public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

	[DllImport("gdi32.dll")]
	public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

	public static float GetScalingFactor()
	{
		using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
		{
			IntPtr desktop = g.GetHdc();
			int LogicalScreenHeight = GetDeviceCaps(desktop, 0x0A); // 0x0A -> VERTRES
			int PhysicalScreenHeight = GetDeviceCaps(desktop, 0x75); // 0x75 -> DESKTOPVERTRES
			// The HDC must be released before the Graphics is disposed, since GetHdc keeps the
			// Graphics locked until then.
			g.ReleaseHdc(desktop);

			// Physical over logical height, so 1080 physical rows reported as 720 logical gives
			// 1.5.
			return (float)PhysicalScreenHeight / LogicalScreenHeight;
		}
    }
}
}
