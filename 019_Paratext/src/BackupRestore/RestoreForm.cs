/*
 * Opens a backup, offers where to restore it and shows how each file in it compares with the
 * chosen project, so the user can pick which files the Restorer writes back. The constructor runs
 * the file dialog and makes the Restorer, and every later handler depends on it; a cancelled
 * dialog leaves restorer null. The backup folder and the hide-identical-files choice live in a
 * static memento, so they carry over to the next restore while the program runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using PtxUtils;

namespace Paratext.BackupRestore
{
	/// <summary>
	/// Restores a project from a backup file: the file is chosen when the form is made (Cancel there leaves the
	/// form's DialogResult Cancel); the form lists the files of the backup against those of the project restored to
	/// (the project of the same id, another project, or a new one), and OK restores the checked files.
	/// </summary>
	public class RestoreForm : Form
	{
		private static RestoreFormMemento memento = new RestoreFormMemento();
		/// <summary>
		/// Null when the file dialog was cancelled; the form owns it and disposes it in Dispose.
		/// </summary>
		private Restorer restorer;
		private Label lblBackup;
		private ComboBox cmbDestination;
		private CheckBox chkHideSameFiles;
		private ListView lvFiles;
		private Button btnOK;
		private Button btnCancel;

		public RestoreForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			using (var dlg = new OpenFileDialog())
			{
				dlg.Filter = Localizer.Str("RestoreForm_1", "Backup files") + " (*.zip;*.ptx)|*.zip;*.ptx";
				dlg.InitialDirectory = memento.BackupFolder ?? "";
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					// The constructor returns here with the label, destinations and file list left
					// unfilled.
					DialogResult = DialogResult.Cancel;
					return;
				}
				memento.BackupFolder = Path.GetDirectoryName(dlg.FileName);
				restorer = new Restorer(dlg.FileName);
			}

			lblBackup.Text = string.Format(Localizer.Str("RestoreForm_2", "Backup of {0}: {1}"), restorer.ProjectName, restorer.Comment);
			cmbDestination.Items.Add(string.Format(Localizer.Str("RestoreForm_3", "New project {0}"), restorer.ProjectName));
			foreach (ScrText scrText in ScrTextCollection.ScrTexts(IncludeProjects.AllEditable))
				cmbDestination.Items.Add(scrText);
			// The project whose guid matches the backup's; null when no editable project has it.
			ScrText sameProject = cmbDestination.Items.OfType<ScrText>().FirstOrDefault(s => s.Guid == restorer.ProjectGuid);
			// Set before a destination is chosen, so the first file list already honours it; the
			// CheckedChanged this may raise finds restorer set and fills the list.
			chkHideSameFiles.Checked = memento.HideSameFiles;
			// Selecting raises SelectedIndexChanged, which fills the file list; with no matching
			// project the "New project" entry is chosen.
			cmbDestination.SelectedItem = (object)sameProject ?? cmbDestination.Items[0];
		}

		/// <summary>The project restored to (null until a restore made a new one).</summary>
		public ScrText ScrTextDestination => restorer?.ScrTextDestination;

		private void cmbDestination_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The text entry for a new project is not a ScrText, so it gives null here.
			restorer.ScrTextDestination = cmbDestination.SelectedItem as ScrText;
			// A new destination discards the user's ticks and goes back to each file's default
			// choice.
			restorer.AllFiles.ForEach(f => f.RestoreThisFile = f.IsNormallyRestored);
			FillFileList();
		}

		private void FillFileList()
		{
			lvFiles.Items.Clear();
			// The shared list itself is sorted, so the rows keep the same order across refills.
			restorer.AllFiles.Sort();
			foreach (RestoreFileInfo file in restorer.AllFiles)
			{
				// Hiding only leaves identical files out of the list; their RestoreThisFile value
				// is not changed.
				if (chkHideSameFiles.Checked && file.ComparisonResult == PtwFileComparisonStates.FilesAreIdentical)
					continue;
				// Tag links the row back to its RestoreFileInfo, which lvFiles_ItemChecked updates
				// when the tick changes.
				var item = new ListViewItem(file.SourceFile.FileTitle) { Tag = file, Checked = file.RestoreThisFile };
				item.SubItems.Add(file.ComparisonResult.ToString());
				lvFiles.Items.Add(item);
			}
		}

		private void lvFiles_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			((RestoreFileInfo)e.Item.Tag).RestoreThisFile = e.Item.Checked;
		}

		private void chkHideSameFiles_CheckedChanged(object sender, EventArgs e)
		{
			memento.HideSameFiles = chkHideSameFiles.Checked;
			// restorer is null when the file dialog was cancelled.
			if (restorer != null)
				FillFileList();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				// A false result turns the OK into Cancel, so the caller does not treat the
				// restore as done.
				if (!restorer.PerformRestore())
					DialogResult = DialogResult.Cancel;
			}
			catch (Exception ex)
			{
				Alert.Show(this, ex.Message, Localizer.Str("RestoreForm_4", "Restore"));
				// None keeps the form open after the error, overriding the OK that btnOK's
				// DialogResult would set.
				DialogResult = DialogResult.None;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				restorer?.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			lblBackup = new Label { Name = "lblBackup", Left = 12, Top = 12, Width = 456, AutoEllipsis = true };
			cmbDestination = new ComboBox { Name = "cmbDestination", Left = 12, Top = 40, Width = 456, DropDownStyle = ComboBoxStyle.DropDownList };
			cmbDestination.SelectedIndexChanged += cmbDestination_SelectedIndexChanged;
			chkHideSameFiles = new CheckBox { Name = "chkHideSameFiles", Text = "&Hide files that are the same", Left = 12, Top = 70, Width = 300 };
			chkHideSameFiles.CheckedChanged += chkHideSameFiles_CheckedChanged;
			lvFiles = new ListView { Name = "lvFiles", Left = 12, Top = 96, Width = 456, Height = 220, View = View.Details, CheckBoxes = true, FullRowSelect = true };
			lvFiles.Columns.Add("File", 220);
			lvFiles.Columns.Add("Compared with the project", 220);
			lvFiles.ItemChecked += lvFiles_ItemChecked;
			btnOK = new Button { Name = "btnOK", Text = "Restore", Left = 312, Top = 328, DialogResult = DialogResult.OK };
			btnOK.Click += btnOK_Click;
			btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 393, Top = 328, DialogResult = DialogResult.Cancel };
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(480, 364);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "RestoreForm";
			Text = "Restore Project";
			Controls.AddRange(new Control[] { lblBackup, cmbDestination, chkHideSameFiles, lvFiles, btnOK, btnCancel });
		}
	}
}
