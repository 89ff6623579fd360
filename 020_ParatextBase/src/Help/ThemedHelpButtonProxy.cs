using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.SubsystemInterfaces;


namespace Paratext.Base.Help
{
	/// <summary>
	/// A generic help button that can be dropped into a form to toggle the guide next to the current location in the form.
	/// Unlike GuidedToggleButton, ThemedHelpButton enforces AutoSizeMode.GrowAndShrink, so even if it's hidden, it will
	/// still occupy the space it would require if it were visible.
	/// 
	/// This is useful for forms that desire a clean layout but don't provide a toolbar or tool strip to contain
	/// a GuideToggleButton, so you still want to expose help at a top level.
	/// </summary>
	public class ThemedHelpButtonProxy : Button
	{
		private readonly IHelpGuideButtonAdapter adapter;
		private string overrideFormName = "";

		public ThemedHelpButtonProxy() : base()
		{
			// GrowAndShrink keeps the button at its 16 by 16 size even when hidden, so the form
			// layout does not shift.
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Name = "ThemedHelpButton";
			Margin = new Padding(0);
			Padding = new Padding(0);
			Size = new Size(16, 16);
			Text = "";
			UseVisualStyleBackColor = true;
			// False marks a plain form button rather than a tool strip item.
			adapter = HelpSystemAccess.AdaptGuideButton(this, false);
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
