/*
 * Owner-draws each tab in theme colours: the selected tab gets the window background, the others a
 * light gray, and every caption is centred in the normal text colour.
 */
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data.Themes;

namespace Paratext.Base
{
	/// <summary>
	/// A tab control whose tabs are drawn in the colours of the current theme.
	/// </summary>
	public class ParatextTabControl : TabControl
	{
		public ParatextTabControl()
		{
			// OwnerDrawFixed is what makes WinForms call OnDrawItem for each tab.
			DrawMode = TabDrawMode.OwnerDrawFixed;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			// Skips draw requests for an index with no tab page, where TabPages[e.Index] would
			// throw.
			if (e.Index < 0 || e.Index >= TabPages.Count)
				return;
			bool selected = e.Index == SelectedIndex;
			Color back = ThemeEx.GetColor(Theme.Current, selected ? "background_window" : "background_light_gray");
			using (var brush = new SolidBrush(back))
				e.Graphics.FillRectangle(brush, e.Bounds);
			TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds,
				ThemeEx.GetColor(Theme.Current, "text_normal"), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}
