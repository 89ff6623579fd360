/*
 * Asks for a layout name and stores the given layout under it in the layout manager. It stores a
 * new saved layout, or renames one when an original name is passed. OK is enabled only while the
 * trimmed name is not empty. Clicking it asks before overwriting another layout, deletes the old
 * entry on a rename, stores the layout and closes with OK.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;

namespace Paratext.WindowMenu
{
	/// <summary>
	/// Asks for the name under which a layout is kept in the user's saved layouts. With an original name the
	/// layout is renamed (the entry under the old name goes). Like the layout manager's other changes, the
	/// change stays in the WindowCollectionManager until it is saved.
	/// </summary>
	public class SaveTextCombinationsForm : Form
	{
		private readonly WindowCollectionManager layoutManager;
		private readonly WindowCollectionMemento layout;
		private readonly string originalName;
		private readonly TextBox txtName;
		private readonly Button btnOK;

		public SaveTextCombinationsForm(WindowCollectionManager layoutManager, WindowCollectionMemento layout, string originalName = null)
		{
			this.layoutManager = layoutManager;
			this.layout = layout;
			this.originalName = originalName;

			// An original name switches the dialog to renaming: the title changes and the box
			// starts with that name.
			Text = originalName == null ? Localizer.Str("SaveTextCombinationsForm_1", "Save current layout")
				: Localizer.Str("SaveTextCombinationsForm_2", "Rename layout");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			var panel = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
			panel.Controls.Add(new Label { Text = Localizer.Str("SaveTextCombinationsForm_3", "Layout name:"), AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			txtName = new TextBox { Width = 250, Text = originalName ?? "" };
			// This handler is attached after the box's first text is set, so it runs only on later
			// edits, by which time btnOK has been assigned.
			txtName.TextChanged += (s, e) => btnOK.Enabled = NewLayoutName != "";
			panel.Controls.Add(txtName, 1, 0);
			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
			var btnCancel = new Button { Text = Localizer.Str("SaveTextCombinationsForm_4", "Cancel"), DialogResult = DialogResult.Cancel };
			// The starting state follows the starting text: disabled for a new layout, enabled for
			// a rename.
			btnOK = new Button { Text = Localizer.Str("SaveTextCombinationsForm_5", "OK"), Enabled = NewLayoutName != "" };
			// This button has no DialogResult, so answering No to the overwrite prompt leaves the
			// dialog open for another name.
			btnOK.Click += btnOK_Click;
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOK);
			panel.Controls.Add(buttons, 0, 1);
			panel.SetColumnSpan(buttons, 2);
			Controls.Add(panel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		/// <summary>The name entered (trimmed)</summary>
		public string NewLayoutName => txtName.Text.Trim();

		private void btnOK_Click(object sender, EventArgs e)
		{
			string name = NewLayoutName;
			// The prompt appears only for a different name that already exists, compared with
			// case-sensitive string equality. For example, renaming "A" to "B" while "B" exists
			// asks first, but keeping "A" stores over "A" without asking.
			if (name != originalName && layoutManager.Exists(name) &&
				Alert.Show(this, string.Format(Localizer.Str("SaveTextCombinationsForm_6",
					"You already have a saved layout named: {0}\n\nDo you want to overwrite it?"), name),
					Localizer.Str("SaveTextCombinationsForm_7", "Overwrite existing layout?"), AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Yes)
				return;

			// On a rename to a new name the old entry is deleted, so the layout is not kept under
			// both names.
			if (originalName != null && name != originalName)
				layoutManager.Delete(originalName, false);
			layoutManager.Set(name, layout);
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
