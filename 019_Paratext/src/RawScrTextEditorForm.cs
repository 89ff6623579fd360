/*
 * Loads a book's USFM into a text box with line endings changed to the platform's, and puts the
 * caret at the marker for the reference's chapter. On OK it changes line endings back to "\n" and
 * writes the whole book through PutText. In read-only mode OK is hidden, so only Cancel closes the
 * form.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext
{
	/// <summary>
	/// Edits the USFM of a book as plain text (e.g. to mend chapter numbers the editor can't show), opened at the
	/// chapter of the reference; OK writes the book back.
	/// </summary>
	public class RawScrTextEditorForm : Form
	{
		private readonly ScrText scrText;
		private readonly int bookNum;
		private TextBox txtUsfm;
		private Button cmdOK;
		private Button cmdCancel;

		public RawScrTextEditorForm(ScrText scrText, VerseRef reference, bool readOnly)
		{
			this.scrText = scrText;
			bookNum = reference.BookNum;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name, reference.Book);

			// "\r\n" is replaced first, so "\r\n" and bare "\n" both end up as a single platform
			// newline. The other order would double the carriage returns.
			txtUsfm.Text = scrText.GetText(bookNum).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
			txtUsfm.ReadOnly = readOnly;
			cmdOK.Visible = !readOnly;
			// The \b stops chapter 1 from matching "\c 10". When no marker matches, the caret
			// stays where the box puts it.
			Match chapter = Regex.Match(txtUsfm.Text, @"\\c\s+" + reference.ChapterNum + @"\b");
			if (chapter.Success)
				txtUsfm.Select(chapter.Index, 0);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			scrText.PutText(bookNum, 0, false, txtUsfm.Text.Replace(Environment.NewLine, "\n"), null);
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			txtUsfm = new TextBox
			{
				Name = "txtUsfm", Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true,
				HideSelection = false, Location = new Point(12, 12), Size = new Size(660, 460),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
			};
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(516, 482), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(597, 482), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();
			CancelButton = cmdCancel;
			ClientSize = new Size(684, 517);
			Controls.AddRange(new Control[] { txtUsfm, cmdOK, cmdCancel });
			MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "RawScrTextEditorForm";
			Text = "Edit USFM: {0} {1}";
			ResumeLayout(false);
		}
	}
}
