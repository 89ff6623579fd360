/*
 * Inserts cross references from a file chosen in the settings folder's cross reference folder into
 * the project. The constructor lists that folder's files by name and disables OK when there are
 * none. OK gets a manager for the project and file, limits it to the chosen testaments, sets the
 * \xo punctuation, validates, and inserts. Errors from an invalid file or missing reference
 * settings are shown as warnings and leave the dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Inserts into a project the cross references of a file in the projects' "_Cross References" folder (limited
	/// to the parts of the canon chosen), optionally replacing the cross references the project has.
	/// </summary>
	public class InsertCrossReferencesForm : Form, IInsertCrossReferencesWindow
	{
		private readonly ScrText scrText;
		private ComboBox cmbFile;
		private CheckBox chkOT;
		private CheckBox chkNT;
		private CheckBox chkDC;
		private CheckBox chkDeleteExisting;
		private CheckBox chkRemoveMissing;
		private TextBox txtXoPunctuation;
		private Button cmdOK;
		private Button cmdCancel;

		public InsertCrossReferencesForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);

			string folder = Path.Combine(ScrTextCollection.SettingsDirectory, CrossReferencesManager.crossReferenceFolderName);
			if (Directory.Exists(folder))
				cmbFile.Items.AddRange(Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).Cast<object>().ToArray());
			if (cmbFile.Items.Count > 0)
				cmbFile.SelectedIndex = 0;
			// With no files OK stays disabled, so cmdOK_Click always has a selected item.
			cmdOK.Enabled = cmbFile.Items.Count > 0;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			string fileName = Path.Combine(ScrTextCollection.SettingsDirectory, CrossReferencesManager.crossReferenceFolderName,
				(string)cmbFile.SelectedItem);
			try
			{
				CrossReferencesManager manager = CrossReferencesManager.Get(scrText, fileName);
				// A null manager leaves the dialog open with nothing shown.
				if (manager == null)
					return;
				// Scope and punctuation are set before ValidateSettings, so validation sees the
				// values about to be used.
				manager.FilterByScope(chkOT.Checked, chkNT.Checked, chkDC.Checked);
				manager.XoPunctuation = txtXoPunctuation.Text;
				manager.ValidateSettings();
				manager.InsertCrossReferences(chkDeleteExisting.Checked, chkRemoveMissing.Checked);
			}
			catch (Exception ex) when (ex is InvalidXRefFileException || ex is MissingReferenceSettingsException)
			{
				Alert.Show(this, ex.Message, Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			cmbFile = new ComboBox { Name = "cmbFile", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 12), Size = new Size(260, 21) };
			chkOT = new CheckBox { Name = "chkOT", Text = "Old Testament", Checked = true, AutoSize = true, Location = new Point(150, 45) };
			chkNT = new CheckBox { Name = "chkNT", Text = "New Testament", Checked = true, AutoSize = true, Location = new Point(150, 68) };
			chkDC = new CheckBox { Name = "chkDC", Text = "Deuterocanon", AutoSize = true, Location = new Point(150, 91) };
			chkDeleteExisting = new CheckBox { Name = "chkDeleteExisting", Text = "Delete all existing cross references", AutoSize = true, Location = new Point(12, 124) };
			chkRemoveMissing = new CheckBox { Name = "chkRemoveMissing", Text = "Leave out targets in books the project does not have", AutoSize = true, Location = new Point(12, 147) };
			txtXoPunctuation = new TextBox { Name = "txtXoPunctuation", Text = ":", Location = new Point(250, 176), Size = new Size(40, 20) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(254, 214) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, 214) };
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(422, 249);
			Controls.AddRange(new Control[]
			{
				new Label { Name = "lblFile", Text = "Cross reference file:", AutoSize = true, Location = new Point(12, 15) },
				new Label { Name = "lblScope", Text = "Insert references to:", AutoSize = true, Location = new Point(12, 46) },
				new Label { Name = "lblXo", Text = "Chapter-verse punctuation (\\xo):", AutoSize = true, Location = new Point(12, 179) },
				cmbFile, chkOT, chkNT, chkDC, chkDeleteExisting, chkRemoveMissing, txtXoPunctuation, cmdOK, cmdCancel
			});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "InsertCrossReferencesForm";
			Text = "Insert Cross References: {0}";
			ResumeLayout(false);
		}
	}
}
