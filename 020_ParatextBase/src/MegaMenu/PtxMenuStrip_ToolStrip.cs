using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// The checklist menu doesn't provide instant feedback on selection
	/// So keep active dropdown open for a while with an apply button
	/// </summary>
	public class DisplayOptionsMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// Raised by FireApply when the user chooses Apply in the checklist menu.
		/// </summary>
		public event System.EventHandler ApplyClicked;

		public bool InstantlyChange { get; set; }

		/// <summary>
		/// Returns true only when a handler was attached and called, which lets the caller skip its
		/// own apply step.
		/// </summary>
		public bool FireApply()
		{
			if (ApplyClicked == null)
				return false;

			ApplyClicked(this, System.EventArgs.Empty);
			return true;
		}
	}

	public class MenuItemWithPill : ToolStripMenuItem
	{
		public string PillText;
	}

	public class WithXsMenuItem : ToolStripMenuItem
	{
		public WithXsMenuItem(string contentWindowListText, Image contentIconImage, System.EventHandler action)
			: base(contentWindowListText, contentIconImage, action)
		{
		}
	}

	/// <summary>
	/// Menu item with an extra CSS class for styling
	/// </summary>
	public class BinaryMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// Appended to the item's CSS class list. It defaults to empty, never null unless set so.
		/// </summary>
		public string ExtraCSSClass
		{
			get
			{
				return extraCSSClass;
			}
			set
			{
				extraCSSClass = value;
			}
		}

		private string extraCSSClass = "";
	}
}
