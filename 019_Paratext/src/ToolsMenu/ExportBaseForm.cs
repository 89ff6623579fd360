using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// What the export windows share: the choice of the current book or all books, the folder exported to (with the
	/// choice to open it after the export), remembered for each kind of export and project. OK exports each book
	/// through the window's <see cref="IExportBaseForm"/>.
	/// </summary>
	public class ExportBaseForm : Form
	{
		protected readonly ScrText scrText;
		private readonly VerseRef verseRef;
		/// <summary>Set by an export that met a problem; shown to the user once all books are exported</summary>
		protected string exportErrorMsg;
		protected RadioButton uiCurrentBool;
		protected RadioButton uiAllBooks;
		protected TextBox uiExportFolder;
		protected CheckBox cbOpenFileLocation;
		private Button cmdBrowse;
		private Button cmdOK;
		private Button cmdCancel;

		public ExportBaseForm(ScrText scrText) : this(scrText, new VerseRef())
		{
		}

		public ExportBaseForm(ScrText scrText, VerseRef verseRef)
		{
			this.scrText = scrText;
			this.verseRef = verseRef;
			InitializeBaseComponent();
			uiCurrentBool.Enabled = scrText.BookPresent(verseRef.BookNum);
			uiCurrentBool.Checked = uiCurrentBool.Enabled;
			uiAllBooks.Checked = !uiCurrentBool.Checked;
		}

		/// <summary>Shows the folder and choice saved at the last export of this kind from the project (else the default folder)</summary>
		protected void LoadSavedSettingsOrDefault(Form form, string defaultFolder, TextBox folderBox, CheckBox openFolderBox)
		{
			var memento = Memento.Get<ExportFormMemento>(form.GetType(), scrText.Guid?.ToString());
			folderBox.Text = string.IsNullOrEmpty(memento.LastFolder) ? defaultFolder : memento.LastFolder;
			openFolderBox.Checked = memento.OpenFileLocationAfterExport;
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			using (var dialog = new FolderBrowserDialog { SelectedPath = uiExportFolder.Text })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					uiExportFolder.Text = dialog.SelectedPath;
			}
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			string folder = uiExportFolder.Text.Trim();
			Directory.CreateDirectory(folder);
			List<int> books = uiCurrentBool.Checked ? new List<int> { verseRef.BookNum } : scrText.BooksPresentSet.SelectedBookNumbers.ToList();
			foreach (int bookNum in books)
				((IExportBaseForm)this).ExportBook(bookNum);
			Memento.Set(GetType(), scrText.Guid?.ToString(),
				new ExportFormMemento { LastFolder = folder, OpenFileLocationAfterExport = cbOpenFileLocation.Checked });

			if (!string.IsNullOrEmpty(exportErrorMsg))
				Alert.Show(this, exportErrorMsg, Text, AlertButtons.OK, AlertLevel.Warning);
			if (cbOpenFileLocation.Checked)
				Process.Start(folder);
			DialogResult = DialogResult.OK;
		}

		private void InitializeBaseComponent()
		{
			uiCurrentBool = new RadioButton { Name = "uiCurrentBool", Text = "Current book", AutoSize = true, Location = new Point(12, 12) };
			uiAllBooks = new RadioButton { Name = "uiAllBooks", Text = "All books", AutoSize = true, Location = new Point(12, 35) };
			uiExportFolder = new TextBox { Name = "uiExportFolder", Location = new Point(12, 88), Size = new Size(290, 20) };
			cmdBrowse = new Button { Name = "cmdBrowse", Text = "Browse...", Location = new Point(308, 86) };
			cbOpenFileLocation = new CheckBox { Name = "cbOpenFileLocation", Text = "Open the folder after the export", AutoSize = true, Location = new Point(12, 120) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(226, 264), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(307, 264), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			cmdBrowse.Click += cmdBrowse_Click;
			cmdOK.Click += cmdOK_Click;
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			Controls.AddRange(new Control[]
			{
				uiCurrentBool, uiAllBooks, new Label { Name = "lblFolder", Text = "Export to folder:", AutoSize = true, Location = new Point(12, 70) },
				uiExportFolder, cmdBrowse, cbOpenFileLocation, cmdOK, cmdCancel
			});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
