/*
 * Hosts a help launcher control from HelpSystemAccess, created when this control is first created
 * and docked to fill it with zero padding, zero margin and this control's font.
 */
using NetLoc;
using System.Windows.Forms;

namespace Paratext.Base.Help
{
	public class HelpLauncherControlProxy : UserControl
	{
		public HelpLauncherControlProxy()
		{
			Padding = new Padding(0);
			Margin = new Padding(0);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			var hlc = HelpSystem.HelpSystemAccess.CreateHelpLauncherControl();
			var uc = (UserControl)hlc;
			uc.Dock = DockStyle.Fill;
			uc.Padding = new Padding(0);
			uc.Margin = new Padding(0);
			uc.Font = Font;
			Controls.Add(uc);
		}
	}
}
