// Stands in for the outside library's tool strip button that shows another image while the mouse is over it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SIL.Code
{
	public class ToolStripHoverButton : ToolStripButton
	{
		private Image image;
		private Image hoverImage;
		private bool mouseOver;

		/// <summary>The image shown while the mouse is not over the button</summary>
		public new Image Image
		{
			get { return image; }
			set { image = value; ShowImage(); }
		}

		/// <summary>The image shown while the mouse is over the button (the plain image when null)</summary>
		public Image HoverImage
		{
			get { return hoverImage; }
			set { hoverImage = value; ShowImage(); }
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			mouseOver = true;
			ShowImage();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			mouseOver = false;
			ShowImage();
			base.OnMouseLeave(e);
		}

		private void ShowImage()
		{
			base.Image = mouseOver && hoverImage != null ? hoverImage : image;
		}
	}
}
