using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// Makes a dialog open where, and at the size, the user last left it (per dialog type).
	/// </summary>
	public static class DialogRestorer
	{
		/// <summary>Saved place of a dialog.</summary>
		public class DialogMemento
		{
			public bool Saved;
			public int X;
			public int Y;
			public int Width;
			public int Height;
			public bool Maximized;
		}

		/// <summary>Restores the form's last place when it loads and remembers it when it closes.</summary>
		public static void Register(Form form)
		{
			form.Load += (sender, e) => Restore(form);
			form.FormClosed += (sender, e) => Save(form);
		}

		private static void Restore(Form form)
		{
			var memento = Memento.Get<DialogMemento>(form.GetType());
			if (!memento.Saved)
				return;
			bool resizable = form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow;
			var bounds = new Rectangle(memento.X, memento.Y,
				resizable ? memento.Width : form.Width, resizable ? memento.Height : form.Height);
			// Only a place that is on one of the screens now attached is used.
			if (!Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(bounds)))
				return;
			form.StartPosition = FormStartPosition.Manual;
			form.Bounds = bounds;
			if (memento.Maximized && resizable)
				form.WindowState = FormWindowState.Maximized;
		}

		private static void Save(Form form)
		{
			var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			Memento.Set(form.GetType(), new DialogMemento
			{
				Saved = true,
				X = bounds.X,
				Y = bounds.Y,
				Width = bounds.Width,
				Height = bounds.Height,
				Maximized = form.WindowState == FormWindowState.Maximized
			});
		}
	}
}
