/*
 * Dialog that takes one typed reference, replaces the project's chapter-verse separator with a
 * colon and checks the result with VerseRef. On bad input OK shows a message and the form stays
 * open. On good input the standard text goes into Reference and the form closes with OK.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.EditMenu
{
	/// <summary>
	/// Asks for a reference to add to the list window, typed with the project's chapter-verse separator
	/// (e.g. "MAT 5.3" where the separator is ".").
	/// </summary>
	public class InsertReferenceForm : Form
	{
		private readonly string chapterSeparator;
		private TextBox txtReference;

		public InsertReferenceForm(string chapterSeparator)
		{
			this.chapterSeparator = chapterSeparator;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>The reference typed, in the standard form ("MAT 5:3"); null until OK is chosen</summary>
		public string Reference { get; private set; }

		private void btnOK_Click(object sender, EventArgs e)
		{
			string text = txtReference.Text.Trim();
			if (chapterSeparator != ":" && !string.IsNullOrEmpty(chapterSeparator))
			{
				// Searching from just after the first space skips the book code, and only the
				// first separator found is replaced: "MAT 5.3" becomes "MAT 5:3". With no space,
				// the search starts at 0.
				int position = text.IndexOf(chapterSeparator, text.IndexOf(' ') + 1, StringComparison.Ordinal);
				if (position >= 0)
					text = text.Substring(0, position) + ":" + text.Substring(position + chapterSeparator.Length);
			}
			if (!VerseRef.TryParse(text, out VerseRef verseRef) || !verseRef.Valid)
			{
				Alert.Show(this, Localizer.Str("InsertReferenceForm_2", "This is not a valid reference."), Text);
				return;
			}
			Reference = verseRef.ToString();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			txtReference = new TextBox { Dock = DockStyle.Top };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
			var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var btnOK = new Button { Text = "OK" };
			btnOK.Click += btnOK_Click;
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOK);
			Controls.Add(buttons);
			Controls.Add(txtReference);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Text = "Insert Reference";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ClientSize = new System.Drawing.Size(300, 60);
		}
	}
}
