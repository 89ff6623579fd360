using System.ComponentModel;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.SubsystemInterfaces;

namespace Paratext.Base.Help
{
	/// <summary>
	/// A tool strip button to toggle the guide next to the current location in the window.
	/// </summary>
	public class ToolStripGuideToggleButton : ToolStripButton
	{
		private readonly IHelpGuideButtonAdapter adapter;
		private string overrideFormName = "";

		public ToolStripGuideToggleButton() : base()
		{
			Name = "ToolStripGuideToggleButton";
			Text = "";
			// The adapter is created once here and owns the toggle behaviour; true marks a tool
			// strip button.
			adapter = HelpSystemAccess.AdaptGuideButton(this, true);
		}

		[Browsable(false)]
		[DefaultValue("")]
		public string OverrideFormName
		{
			get { return overrideFormName; }
			// Stored locally and passed to the adapter in one assignment so both stay the same.
			set { adapter.OverrideFormName = overrideFormName = value; }
		}
	}
}
