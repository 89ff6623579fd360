/*
 * Adds the missing origin reference to the notes of the chosen books. For each book the text goes
 * through one regex replace that walks \c and \v markers in order, tracking the current chapter
 * and verse. Each note start without its origin marker gets "\fr" or "\xo" followed by chapter,
 * the project's separator, verse and the chosen punctuation. Books whose text did not change are
 * not written back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Inserts the origin reference (\fr in footnotes, \xo in cross references: the chapter and verse the note
	/// belongs to) into the notes of the chosen books that have none.
	/// </summary>
	public class InsertOriginReferencesForm : Form, IModalWindow
	{
		// A chapter, a verse, or the start of a footnote or cross reference (marker and caller) not followed by its origin
		private static readonly Regex markers = new Regex(@"\\c\s+(?<c>\d+)|\\v\s+(?<v>[^\s\\]+)|\\(?<n>f|x)\s+\S+\s+(?!\\(fr|xo)\b)");

		private readonly ScrText scrText;
		private BookChooserControl bookChooser;
		private CheckBox chkFootnotes;
		private CheckBox chkCrossReferences;
		private TextBox txtPunctuation;
		private Button cmdOK;
		private Button cmdCancel;

		public InsertOriginReferencesForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);
			bookChooser.Setup(scrText.BooksPresentSet, scrText.BooksPresentSet);
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Every present book is offered and preselected.
			foreach (int bookNum in bookChooser.SelectedBooks.SelectedBookNumbers.ToList())
			{
				string text = scrText.GetText(bookNum);
				string newText = InsertOrigins(text);
				// Comparing with the old text skips writing books that had nothing to add.
				if (newText != text)
					scrText.PutText(bookNum, 0, false, newText, null);
			}
			DialogResult = DialogResult.OK;
		}

		private string InsertOrigins(string text)
		{
			// Chapter starts at "0" and verse at null, so notes before the first \v get no origin.
			string chapter = "0", verse = null;
			return markers.Replace(text, match =>
			{
				if (match.Groups["c"].Success)
				{
					chapter = match.Groups["c"].Value;
					// A new chapter clears the verse, so notes between \c and the first \v are
					// left as they are.
					verse = null;
					return match.Value;
				}
				if (match.Groups["v"].Success)
				{
					verse = match.Groups["v"].Value;
					return match.Value;
				}
				bool footnote = match.Groups["n"].Value == "f";
				if (verse == null || !(footnote ? chkFootnotes.Checked : chkCrossReferences.Checked))
					return match.Value;
				// With separator ":" and empty punctuation, "\c 3 \v 16 \f + \ft" gives match "\f
				// + ", becoming "\f + \fr 3:16 \ft".
				return match.Value + (footnote ? "\\fr " : "\\xo ") + chapter + scrText.Settings.ChapterVerseSeparator + verse +
					txtPunctuation.Text + " ";
			});
		}

		private void InitializeComponent()
		{
			bookChooser = new BookChooserControl { Name = "bookChooser", Location = new Point(12, 12), Size = new Size(460, 250), UseStickySelect = true };
			chkFootnotes = new CheckBox { Name = "chkFootnotes", Text = "Footnotes (\\fr)", Checked = true, AutoSize = true, Location = new Point(12, 272) };
			chkCrossReferences = new CheckBox { Name = "chkCrossReferences", Text = "Cross references (\\xo)", Checked = true, AutoSize = true, Location = new Point(12, 295) };
			txtPunctuation = new TextBox { Name = "txtPunctuation", Location = new Point(220, 324), Size = new Size(40, 20) };
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(316, 360) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 360) };
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 395);
			Controls.AddRange(new Control[]
			{
				bookChooser, chkFootnotes, chkCrossReferences,
				new Label { Name = "lblPunctuation", Text = "Punctuation after the reference:", AutoSize = true, Location = new Point(12, 327) },
				txtPunctuation, cmdOK, cmdCancel
			});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "InsertOriginReferencesForm";
			Text = "Insert Origin References: {0}";
			ResumeLayout(false);
		}
	}
}
