using System.Windows.Forms;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Heading menu item class allows insertion of headings in the right-click context menu
	/// </summary>
	internal class HeadingMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HeadingMenuItem"/> class.
		/// </summary>
		public HeadingMenuItem(string heading) : base(heading)
		{

		}

		/// <summary>
		/// To prevent display of keyboard cue (underline on hotkey character)
		/// </summary>
		public override bool Selected
		{
			get
			{
				// Always reporting unselected keeps the item from drawing its highlighted state
				// and keyboard cue, so the menu never shows it as the current item.
				return false;
			}
		}

	}
}
