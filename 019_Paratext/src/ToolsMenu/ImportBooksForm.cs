/*
 * Lists the book files of a folder next to the project's books, preselects the ones worth
 * importing, and writes the checked ones into the project. Each change of the folder text rebuilds
 * both the files list and the grid. Every recognised file is paired with the project's copy of its
 * book, compared, and shown as a row. The row index is the only link between a grid row and its
 * entry in files. Import ends edits, then stores the text of each checked row as its book.
 * SetupDataGridRow and StyleDataGridRow are public and static, so another list of books to copy
 * can fill and style its rows the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.BackupRestore;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Imports USFM book files of a folder into a project: each file replaces (or adds) the book its \id line
	/// names; the list shows how each file compares with the project's book.
	/// </summary>
	public class ImportBooksForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		/// <summary>
		/// Kept parallel to dgvFiles.Rows: entry i describes row i, and cmdOK_Click relies on this.
		/// </summary>
		private readonly List<SourceAndDestFileInfo> files = new List<SourceAndDestFileInfo>();
		private TextBox txtFolder;
		private Button cmdBrowse;
		private DataGridView dgvFiles;
		private Button cmdOK;
		private Button cmdCancel;

		public ImportBooksForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		/// <summary>
		/// Fills a row of a list of books to copy or import: the check box (included or not, with its tool tip; read
		/// only when the book can't be taken), the book taken and the book it replaces (with the legend after it).
		/// </summary>
		public static void SetupDataGridRow(SourceAndDestFileInfo file, DataGridView dgv, int rowNumber, string legend,
			string checkBoxTooltip, bool outOfScope, bool readOnly)
		{
			DataGridViewCell checkBox = dgv[0, rowNumber];
			// A read-only or out-of-scope row is always shown unchecked, so it can never be
			// imported.
			checkBox.Value = file.IncludeThisFile && !outOfScope && !readOnly;
			checkBox.ToolTipText = checkBoxTooltip;
			checkBox.ReadOnly = readOnly;
			dgv[1, rowNumber].Value = file.SourceFile.ToString();
			dgv[1, rowNumber].ToolTipText = file.ToolTipInfo;
			// The legend is appended to the project book's text, so an empty legend leaves the
			// text unchanged.
			dgv[2, rowNumber].Value = file.DestFile.ToString() + legend;
			dgv[2, rowNumber].ToolTipText = file.ToolTipInfo;
		}

		/// <summary>Shows the newer of the two books in bold; a book older than the one it would replace in red.</summary>
		public static void StyleDataGridRow(SourceAndDestFileInfo file, DataGridView dgv, int rowNumber, Font normalFont, Font boldFont)
		{
			dgv[1, rowNumber].Style.Font = file.ComparisonResult == PtwFileComparisonStates.SourceFileIsNewer ? boldFont : normalFont;
			dgv[2, rowNumber].Style.Font = file.ComparisonResult == PtwFileComparisonStates.DestinationFileIsNewer ? boldFont : normalFont;
			// Only the file column turns red, and only when the project's copy is newer; colours
			// are never reset because rows are recreated on each rebuild.
			if (file.ComparisonResult == PtwFileComparisonStates.DestinationFileIsNewer)
				dgv[1, rowNumber].Style.ForeColor = Color.Red;
		}

		private void txtFolder_TextChanged(object sender, EventArgs e)
		{
			// Both collections are cleared together so the row-to-entry alignment survives any
			// folder change, including a path that does not exist.
			files.Clear();
			dgvFiles.Rows.Clear();
			if (!Directory.Exists(txtFolder.Text))
				return;
			foreach (string path in Directory.GetFiles(txtFolder.Text).OrderBy(p => p))
			{
				var source = new PtwFileInfo(path);
				// Files that PtwFileInfo cannot tie to a book number are skipped and get no row.
				if (source.BookNum <= 0)
					continue;
				var file = new SourceAndDestFileInfo { SourceFile = source, DestFile = new PtwFileInfo(scrText, source.BookNum) };
				Compare(file);
				files.Add(file);
				int row = dgvFiles.Rows.Add();
				// A row is read-only when the user cannot edit the book, unless the project lacks
				// the book and the user is an administrator.
				SetupDataGridRow(file, dgvFiles, row, "", Localizer.Str("ImportBooksForm_1", "Check this box to import the file"),
					false, !scrText.Permissions.CanEdit(source.BookNum) && !(file.DestFile.Text == "" && scrText.Permissions.AmAdministrator));
				StyleDataGridRow(file, dgvFiles, row, Font, new Font(Font, FontStyle.Bold));
			}
		}

		private static void Compare(SourceAndDestFileInfo file)
		{
			// The checks run in this order, so an empty book counts as missing even if the file is
			// empty too, and equal texts count as identical whatever their times.
			if (file.DestFile.Text == "")
			{
				file.ComparisonResult = PtwFileComparisonStates.DestinationFileNotFound;
				file.ToolTipInfo = Localizer.Str("ImportBooksForm_2", "The project does not have this book");
			}
			else if (file.DestFile.Text == file.SourceFile.Text)
			{
				file.ComparisonResult = PtwFileComparisonStates.FilesAreIdentical;
				file.ToolTipInfo = Localizer.Str("ImportBooksForm_3", "The file and the book are identical");
			}
			else if (file.SourceFile.ModificationDateTime >= file.DestFile.ModificationDateTime)
			{
				file.ComparisonResult = PtwFileComparisonStates.SourceFileIsNewer;
				file.ToolTipInfo = Localizer.Str("ImportBooksForm_4", "The file is newer than the book in the project");
			}
			else
			{
				file.ComparisonResult = PtwFileComparisonStates.DestinationFileIsNewer;
				file.ToolTipInfo = Localizer.Str("ImportBooksForm_5", "The file is older than the book in the project!");
			}
			// Only missing books and newer files start out checked; identical or older ones must
			// be checked by hand.
			file.IncludeThisFile = file.ComparisonResult == PtwFileComparisonStates.DestinationFileNotFound ||
				file.ComparisonResult == PtwFileComparisonStates.SourceFileIsNewer;
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			using (var dialog = new FolderBrowserDialog { SelectedPath = txtFolder.Text })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					txtFolder.Text = dialog.SelectedPath;
			}
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// EndEdit commits a check box click that is still pending, so the values read below
			// match what the user sees.
			dgvFiles.EndEdit();
			for (int row = 0; row < dgvFiles.RowCount; row++)
			{
				// The row index selects the files entry, so the two must not fall out of step.
				if ((bool)dgvFiles[0, row].Value)
					scrText.PutText(files[row].SourceFile.BookNum, 0, false, files[row].SourceFile.Text, null);
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			txtFolder = new TextBox { Name = "txtFolder", Location = new Point(12, 12), Size = new Size(460, 20) };
			cmdBrowse = new Button { Name = "cmdBrowse", Text = "Browse...", Location = new Point(478, 10) };
			dgvFiles = new DataGridView
			{
				Name = "dgvFiles", Location = new Point(12, 42), Size = new Size(541, 280), AllowUserToAddRows = false,
				AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
			};
			dgvFiles.Columns.Add(new DataGridViewCheckBoxColumn { Name = "colInclude", HeaderText = "", FillWeight = 13 });
			dgvFiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "colFile", HeaderText = "Files", ReadOnly = true });
			dgvFiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "colBook", HeaderText = "Project books", ReadOnly = true });
			cmdOK = new Button { Name = "cmdOK", Text = "Import", Location = new Point(397, 332) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(478, 332) };
			txtFolder.TextChanged += txtFolder_TextChanged;
			cmdBrowse.Click += cmdBrowse_Click;
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(565, 367);
			Controls.AddRange(new Control[] { txtFolder, cmdBrowse, dgvFiles, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "ImportBooksForm";
			Text = "Import Books: {0}";
			ResumeLayout(false);
		}
	}
}
