/*
 * Captures a form as a bitmap; if anything fails, it traces a warning and returns null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace PtxUtils.UI.Winforms
{
	public static class ImageCapture
	{
		public static Bitmap ScreenGrabForm(Form f)
		{
			if (f == null)
			{
				throw new ArgumentNullException(nameof(f));
			}
			try
			{
				var size = f.Size;
				var p = f.Location;
				var scalingFactor = GDI32.GetScalingFactor();
				// On a non-primary screen with a scaling factor other than 1, the window is
				// captured by its handle instead of by copying screen pixels.
				if (!Screen.FromControl(f).Primary && scalingFactor != 1)
				{
					return ScreenCapture.CaptureWindow(f.Handle, true) as Bitmap;
				}
				// Scales to device pixels: at factor 1.5, a 400x300 form at (100,50) copies
				// 600x450 from (150,75).
				size = new Size((int)(size.Width * scalingFactor), (int)(size.Height * scalingFactor));
				p = new Point((int)(p.X * scalingFactor), (int)(p.Y * scalingFactor));
				var result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
				Graphics.FromImage(result).CopyFromScreen(p.X, p.Y, 0, 0, size, CopyPixelOperation.SourceCopy);
				return result;
			}
			catch (Exception ex)
			{
				Trace.TraceWarning(string.Format("Failed to grab screen shot of form {0} - exception: {1}", f.Name, ex));
				return null;
			}
		}
	}
}
