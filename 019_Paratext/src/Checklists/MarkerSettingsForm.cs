using System.Windows.Forms;
using NetLoc;

namespace Paratext.Checklists
{
	/// <summary>
	/// Settings of the markers checklist: the markers listed (separated by spaces; none: all) and the markers that
	/// count as the same in different texts (pairs "marker=equivalent" separated by spaces)
	/// </summary>
	public class MarkerSettingsForm : Form
	{
		private readonly TextBox txtFilter = new TextBox { Width = 300 };
		private readonly TextBox txtEquivalent = new TextBox { Width = 300 };

		public MarkerSettingsForm()
		{
			Text = Localizer.Str("MarkerSettingsForm_1", "Marker Settings");
			ChecklistDialogLayout.Build(this,
				new Label { AutoSize = true, Text = Localizer.Str("MarkerSettingsForm_2", "Markers to list (e.g. p q1 q2; empty: all):") }, txtFilter,
				new Label { AutoSize = true, Text = Localizer.Str("MarkerSettingsForm_3", "Equivalent markers (e.g. q=q1 m=p):") }, txtEquivalent);
		}

		public string MarkerFilter
		{
			get { return txtFilter.Text.Trim(); }
			set { txtFilter.Text = value ?? ""; }
		}

		public string EquivalentMarkers
		{
			get { return txtEquivalent.Text.Trim(); }
			set { txtEquivalent.Text = value ?? ""; }
		}
	}
}
