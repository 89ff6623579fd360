using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Paratext.LexicalContracts;

namespace Paratext.Linguistics
{
	/// <summary>
	/// Shows the lexicon entries found for a word. The user can pick one to open in the lexicon, or ask to
	/// find another entry.
	/// </summary>
	public class LexemeSummaryForm : Form
	{
		private readonly ListBox entryList = new ListBox { Dock = DockStyle.Top, Height = 80, DisplayMember = "DisplayString" };
		private readonly LexemeSummaryControl summary = new LexemeSummaryControl { Dock = DockStyle.Fill };

		public LexemeSummaryForm(string languageId, LexiconV2 lexicon, List<Lexeme> entries)
		{
			Text = Localizer.Str("LexemeSummaryForm_1", "Lexicon Entries");
			Width = 500;
			Height = 400;
			StartPosition = FormStartPosition.CenterParent;
			summary.Lexicon = lexicon;
			summary.ScrLanguageName = languageId;

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			var closeButton = new Button { Text = Localizer.Str("LexemeSummaryForm_2", "Close"), DialogResult = DialogResult.Cancel, AutoSize = true };
			var openButton = new Button { Text = Localizer.Str("LexemeSummaryForm_3", "Open in Lexicon"), AutoSize = true };
			var findButton = new Button { Text = Localizer.Str("LexemeSummaryForm_4", "Find Other..."), AutoSize = true };
			openButton.Click += (s, e) => Finish(ref openInLexiconRequested);
			findButton.Click += (s, e) => Finish(ref findOtherRequested);
			buttons.Controls.AddRange(new Control[] { closeButton, openButton, findButton });
			CancelButton = closeButton;

			Controls.Add(summary);
			Controls.Add(entryList);
			Controls.Add(buttons);

			entryList.SelectedIndexChanged += (s, e) =>
			{
				summary.Lexemes.Clear();
				if (SelectedLexeme != null)
					summary.Lexemes.Add(SelectedLexeme);
			};
			foreach (var entry in entries)
				entryList.Items.Add(entry);
			if (entryList.Items.Count > 0)
				entryList.SelectedIndex = 0;
		}

		private bool findOtherRequested;
		private bool openInLexiconRequested;

		private void Finish(ref bool request)
		{
			request = true;
			DialogResult = DialogResult.OK;
		}

		/// <summary>True when the user asked to look for another entry</summary>
		public bool FindOtherRequested => findOtherRequested;

		/// <summary>True when the user asked to open the selected entry in the lexicon</summary>
		public bool OpenInLexiconRequested => openInLexiconRequested;

		/// <summary>The entry selected in the list</summary>
		public Lexeme SelectedLexeme => entryList.SelectedItem as Lexeme;
	}
}
