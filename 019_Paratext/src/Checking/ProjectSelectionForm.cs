/*
 * Builds a small fixed-size modal dialog that lists scripture projects in a drop-down and returns
 * the one picked. The caller shows the dialog and, after OK, reads ScrText, which just forwards
 * the combo box's current choice.
 */
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Data;

namespace Paratext.Checking
{
	/// <summary>Asks the user for a project (e.g. one to copy settings from): its ScrText is the one chosen</summary>
	public sealed class ProjectSelectionForm : Form
	{
		private readonly ScrTextComboBox projects = new ScrTextComboBox();

		public ProjectSelectionForm(string windowTitle, string instructions)
		{
			Text = windowTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 110);
			var label = new Label { Text = instructions, Location = new Point(12, 12), AutoSize = true };
			// DropDownList stops the user typing a name, so ScrText is always one of the loaded
			// projects or null.
			projects.DropDownStyle = ComboBoxStyle.DropDownList;
			projects.Location = new Point(12, 36);
			projects.Width = 336;
			projects.LoadAllScripture();
			var ok = new Button { Text = Localizer.Str("OK"), DialogResult = DialogResult.OK, Location = new Point(192, 72) };
			var cancel = new Button { Text = Localizer.Str("Cancel"), DialogResult = DialogResult.Cancel, Location = new Point(273, 72) };
			Controls.AddRange(new Control[] { label, projects, ok, cancel });
			// Both buttons carry a DialogResult, so clicking either one closes the dialog with no
			// handler. Enter and Esc are mapped to them here.
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The project chosen (null when none)</summary>
		public ScrText ScrText => projects.ScrText;
	}
}
