/*
 * Shows a SearchAdvancedControl inside a drop-down, and closes the drop-down as if an item were
 * clicked when the control raises SearchClicked.
 */
using System.Windows.Forms;
using static System.Windows.Forms.ToolStripDropDownCloseReason;

namespace HelpEditor
{
	internal class SearchAdvancedDropDown : ToolStripDropDown
	{
		/// <summary>
		/// The control is created once with the drop-down and hosted as its only item.
		/// </summary>
		private SearchAdvancedControl control = new SearchAdvancedControl();

		public SearchAdvancedDropDown()
		{
			Items.Add(new ToolStripControlHost(control));
			control.SearchClicked += searchAdvancedControl_SearchClicked;
		}

		public SearchAdvancedControl Control { get { return control; } }

		private void searchAdvancedControl_SearchClicked(object sender, HelpEditorAdvanceSearchStartedEventArgs e)
		{
			Close(ToolStripDropDownCloseReason.ItemClicked);
		}
	}
}
