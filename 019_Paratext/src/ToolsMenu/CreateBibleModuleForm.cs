/*
 * Creates one missing book of the project from a USFM module file and records which module the
 * book came from. The constructor offers only the books the project lacks. The OK handler checks
 * its input, rewrites or adds the \id line so it names the chosen book, and stores the text as
 * that book. It then appends a "book=path" line to the project's BibleModuleAssociations setting
 * and saves the project.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Creates a book of a project from a Bible module (a USFM file the book is to follow): the book starts as the
	/// module's text, and the project records the module as the one the book follows (BibleModuleAssociations).
	/// </summary>
	public class CreateBibleModuleForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private TextBox txtModule;
		private Button cmdBrowse;
		private ComboBox cmbBook;
		private Button cmdOK;
		private Button cmdCancel;

		public CreateBibleModuleForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);
			// The list holds book IDs as strings, not numbers, for the books the project does not
			// have; when every book is present it stays empty and OK can only warn.
			cmbBook.Items.AddRange(Canon.AllBookNumbers.Where(b => !scrText.BookPresent(b)).Select(Canon.BookNumberToId).Cast<object>().ToArray());
			if (cmbBook.Items.Count > 0)
				cmbBook.SelectedIndex = 0;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog { FileName = txtModule.Text })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					txtModule.Text = dialog.FileName;
			}
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			string module = txtModule.Text.Trim();
			// A missing file or no chosen book leaves the dialog open after the warning, with
			// nothing written.
			if (!File.Exists(module) || cmbBook.SelectedItem == null)
			{
				Alert.Show(this, Localizer.Str("CreateBibleModuleForm_1", "Choose a module file and a book."), Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			string bookId = (string)cmbBook.SelectedItem;
			// Multiline makes ^ match at every line start, so each "\id XXX" line is renamed: with
			// book "TOB", "\id MAT - note" becomes "\id TOB - note".
			string text = Regex.Replace(File.ReadAllText(module), @"^\\id\s+\w+", "\\id " + bookId, RegexOptions.Multiline);
			// Text that does not begin with an \id marker gets a new first line naming the book.
			if (!text.StartsWith("\\id"))
				text = "\\id " + bookId + "\n" + text;
			scrText.PutText(Canon.BookIdToNumber(bookId), 0, false, text, null);

			string associations = scrText.Settings.GetSetting("BibleModuleAssociations");
			// Trailing newlines are trimmed before the new line is added, so lines never double
			// up: "MAT=a.sfm\n" with TOB gives "MAT=a.sfm\nTOB=b.sfm"; an empty setting gives just
			// "TOB=b.sfm".
			scrText.Settings.SetSetting("BibleModuleAssociations", (associations == "" ? "" : associations.TrimEnd('\n') + "\n") + bookId + "=" + module);
			scrText.Save();
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			txtModule = new TextBox { Name = "txtModule", Location = new Point(110, 12), Size = new Size(281, 20) };
			cmdBrowse = new Button { Name = "cmdBrowse", Text = "Browse...", Location = new Point(397, 10) };
			cmbBook = new ComboBox { Name = "cmbBook", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 44), Size = new Size(100, 21) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(316, 80) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 80) };
			cmdBrowse.Click += cmdBrowse_Click;
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 115);
			Controls.AddRange(new Control[]
			{
				new Label { Name = "lblModule", Text = "Module file:", AutoSize = true, Location = new Point(12, 15) },
				new Label { Name = "lblBook", Text = "Create as book:", AutoSize = true, Location = new Point(12, 47) },
				txtModule, cmdBrowse, cmbBook, cmdOK, cmdCancel
			});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "CreateBibleModuleForm";
			Text = "Create Bible Module: {0}";
			ResumeLayout(false);
		}
	}
}
