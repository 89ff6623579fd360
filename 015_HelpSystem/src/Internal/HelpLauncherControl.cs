using System.Windows.Forms;
using Paratext.SubsystemInterfaces;

namespace HelpSystem.Internal
{
	/// <summary>
	/// The title-bar search: a text box for help topics and menu commands with a help icon beside it that opens
	/// help. The HelpLauncherAdapter does the searching and shows the results.
	/// </summary>
	internal class HelpLauncherControl : UserControl, IHelpLauncherControl
	{
		private readonly TextBox uiSearch;
		private readonly Label uiIcon;

		public HelpLauncherControl()
		{
			uiSearch = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
			uiIcon = new Label { Dock = DockStyle.Right, Text = "?", AutoSize = true, Cursor = Cursors.Hand };
			Controls.Add(uiSearch);
			Controls.Add(uiIcon);
			new HelpLauncherAdapter(uiSearch, uiIcon);
		}
	}
}
