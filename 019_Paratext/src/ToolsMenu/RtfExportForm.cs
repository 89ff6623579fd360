/*
 * Exports the chosen books of a project as one RTF file. The constructor preselects the current
 * reference's book if the project has it and proposes a file in the documents folder named after
 * the project. On OK an RTF sink is started, each chosen book's USFM tokens are parsed into it in
 * turn, and the finished document is written to the file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.FileMenu;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>Exports the chosen books of a project to one RTF file (notes as footnotes or as endnotes).</summary>
	public class RtfExportForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private BookChooserControl bookChooser;
		private CheckBox chkEndNotes;
		private TextBox txtFile;
		private Button cmdBrowse;
		private Button cmdOK;
		private Button cmdCancel;

		public RtfExportForm(ScrText scrText, VerseRef reference)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);
			BookSet books = scrText.BooksPresentSet;
			// When the current book is not in the project, nothing is preselected and OK returns
			// without exporting.
			bookChooser.Setup(books, books.IsSelected(reference.BookNum) ? new BookSet(reference.BookNum) : new BookSet());
			txtFile.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), scrText.Name + ".rtf");
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			using (var dialog = new SaveFileDialog { Filter = "RTF (*.rtf)|*.rtf", FileName = txtFile.Text })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					txtFile.Text = dialog.FileName;
			}
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			var books = bookChooser.SelectedBooks.SelectedBookNumbers.ToList();
			// No books or a blank file name leaves the dialog open silently.
			if (books.Count == 0 || txtFile.Text.Trim() == "")
				return;
			var sink = new RtfUsfmParserSink(scrText, chkEndNotes.Checked, books);
			// StartConvert must come before any book is parsed and EndConvert after the last,
			// which returns the whole document.
			sink.StartConvert();
			foreach (int bookNum in books)
			{
				// Each book is parsed from chapter 1 verse 0 in the project's versification.
				var vref = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
				new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), scrText.Parser.GetUsfmTokens(bookNum), vref, sink).ProcessTokens();
			}
			// An existing file is overwritten.
			File.WriteAllText(txtFile.Text.Trim(), sink.EndConvert());
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			bookChooser = new BookChooserControl { Name = "bookChooser", Location = new Point(12, 12), Size = new Size(460, 250), UseStickySelect = true };
			chkEndNotes = new CheckBox { Name = "chkEndNotes", Text = "Put notes at the end (endnotes)", AutoSize = true, Location = new Point(12, 272) };
			txtFile = new TextBox { Name = "txtFile", Location = new Point(12, 300), Size = new Size(379, 20) };
			cmdBrowse = new Button { Name = "cmdBrowse", Text = "Browse...", Location = new Point(397, 298) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(316, 336) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 336) };
			cmdBrowse.Click += cmdBrowse_Click;
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 371);
			Controls.AddRange(new Control[] { bookChooser, chkEndNotes, txtFile, cmdBrowse, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "RtfExportForm";
			Text = "Export to RTF: {0}";
			ResumeLayout(false);
		}
	}
}
