using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// This tooltip draws the text in right to left format.
	/// Check Reference : http://www.pinvoke.net/default.aspx/user32.drawtext
	/// </summary>
	public class RTLToolTip : ToolTip
	{
		public RTLToolTip() : base()
		{
			// Draw is raised only while OwnerDraw is true.
			this.OwnerDraw = true;
			this.Draw += new DrawToolTipEventHandler(this.Tooltip_Draw);
		}

		/// <summary>
		/// The background and border are the defaults; only the text is right-aligned and laid out
		/// right to left.
		/// </summary>
		void Tooltip_Draw(object sender, DrawToolTipEventArgs e)
		{
			// Draw the default background
			e.DrawBackground();

			// Draw the default border
			e.DrawBorder();
			
			// Flags are ORed. Check TextFormatFlags Reference at 
			// http://msdn.microsoft.com/en-us/library/system.windows.forms.textformatflags.aspx
			e.DrawText(TextFormatFlags.Right | TextFormatFlags.RightToLeft);
		}
	}
}
