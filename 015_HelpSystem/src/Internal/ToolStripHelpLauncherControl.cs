/*
 * Hosts a HelpLauncherControl so the designer can place it on tool strips, menu strips and status
 * strips.
 */
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace HelpSystem.Internal
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.StatusStrip)]
	class ToolStripHelpLauncherControl : ToolStripControlHost
	{
		public ToolStripHelpLauncherControl()
			: base(new HelpLauncherControl())
		{
		}

		public HelpLauncherControl HelpLauncher
		{
			get
			{
				// The cast holds because the constructor always hosts a HelpLauncherControl.
				return (HelpLauncherControl) Control;
			}
		}
	}
}
