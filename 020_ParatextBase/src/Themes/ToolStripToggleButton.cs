using System;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Data.Themes;

namespace Paratext.Base.Themes
{
	/// <summary>
	/// A tool strip button that shows whether it is on: while checked its background has the theme colour
	/// <see cref="CheckedBackColorName"/>. It shows <see cref="HoverImage"/> under the mouse and
	/// <see cref="DisabledImage"/> when disabled (when set).
	/// </summary>
	public class ToolStripToggleButton : ToolStripButton
	{
		public string CheckedBackColorName { get; set; }
		public Image HoverImage { get; set; }
		public Image DisabledImage { get; set; }

		public override Image Image
		{
			get
			{
				if (!Enabled && DisabledImage != null)
					return DisabledImage;
				if (Selected && HoverImage != null)
					return HoverImage;
				return base.Image;
			}
			set { base.Image = value; }
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			if (CheckedBackColorName != null)
				BackColor = Checked ? ThemeEx.GetColor(Theme.Current, CheckedBackColorName) : Color.Empty;
			base.OnCheckedChanged(e);
		}
	}
}
