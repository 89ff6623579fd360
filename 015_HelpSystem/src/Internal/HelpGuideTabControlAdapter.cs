using System;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;

namespace HelpSystem.Internal
{
	/// <summary>
	/// Routes a tab control's selection into the guide name of a help control, so each tab page can
	/// have its own guide.
	/// </summary>
	internal class HelpGuideTabControlAdapter : IHelpGuideTabControlAdapter
	{
		private readonly TabControl tabControl;
		// Normally, help guides are determined automagically by tracing up the form parents to find the owning form.
		// However, composite UIs have many guides, and do not fit this pattern. This adapter determines which tab
		// panel we are on by tracking the selected tab and generating an appropriate panel name that matches the one
		// that was supplied to the Help guide when it was created.
		private readonly IHelpBoxControl helpControl;

		public HelpGuideTabControlAdapter(TabControl tabControl, IHelpBoxControl helpControl)
		{
			if (tabControl == null)
				throw new ArgumentNullException("tabControl");
			if (helpControl == null)
				throw new ArgumentNullException("helpControl");
			this.tabControl = tabControl;
			this.helpControl = helpControl;

			// Update when we are visible and when the selection changes.
			tabControl.VisibleChanged += tabControl_StateChanged;
			tabControl.SelectedIndexChanged += tabControl_StateChanged;

			// Runs once at construction so a tab that is already selected gets its name without
			// waiting for an event.
			tabControl_StateChanged(null, null);
		}

		private void tabControl_StateChanged(object sender, EventArgs e)
		{
			Control selectedTab = tabControl.SelectedTab;
			Form owningForm = tabControl.FindForm();
			// Before the control is on a form or has a selected tab, the name is left unchanged.
			if (selectedTab == null || owningForm == null)
				return;

			// The name has the form "FormName_TabName" and must equal the name the guide was
			// created under.
			helpControl.OverrideFormName = owningForm.Name + "_" + selectedTab.Name;
		}
	}
}
