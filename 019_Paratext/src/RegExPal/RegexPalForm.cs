/*
 * Tries a regular expression through an IRegExMatchingEngine on sample text and, when a project is
 * given, on every chapter of its books. Each run sets the engine's Data and RegEx before asking it
 * to calculate, then reads results back by index, so the engine keeps state between these calls.
 * Match lists each hit, and Replace rebuilds the text from the gaps between matches plus the
 * engine's replacements. Count/Extract turns the dialog's choices into flags and feeds the engine
 * one chapter at a time between a start call and a finish call.
 */
using System;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.RegExPal
{
	/// <summary>
	/// RegEx Pal: tries a regular expression (and a replacement) on sample text through the
	/// Python matching engine, lists the matches, and counts or extracts the matches in the books
	/// of a project.
	/// </summary>
	public class RegexPalForm : Form
	{
		private readonly IRegExMatchingEngine engine;
		private readonly ScrText scrText;

		internal TextBox txtRegEx;
		internal TextBox txtReplacement;
		internal TextBox txtData;
		internal TextBox txtResults;
		internal ListBox lstMatches;
		private Button cmdMatch;
		private Button cmdReplace;
		private Button cmdCountExtract;

		/// <summary>RegEx Pal on its own (RegEx Pal mode): sample text only.</summary>
		public RegexPalForm() : this(null, new RegExMatchingEngine())
		{
		}

		/// <summary>RegEx Pal for a project: its books can be counted and extracted from.</summary>
		public RegexPalForm(ScrText scrText) : this(scrText, new RegExMatchingEngine())
		{
		}

		/// <summary>
		/// The public constructors always pass a new RegExMatchingEngine here. Without a project
		/// the Count/Extract button stays disabled, because RunCountExtract reads the project's
		/// books and versification.
		/// </summary>
		internal RegexPalForm(ScrText scrText, IRegExMatchingEngine engine)
		{
			this.scrText = scrText;
			this.engine = engine;
			InitializeComponent();
			if (scrText != null)
				Text += " - " + scrText.Name;
			cmdCountExtract.Enabled = scrText != null;
		}

		public static void Display(ScrText prjText)
		{
			new RegexPalForm(prjText).Show();
		}

		/// <summary>Lists the matches of the expression in the sample text.</summary>
		internal void RunMatch()
		{
			lstMatches.Items.Clear();
			// Old matches are cleared from the list and from the engine, so GetAt cannot return
			// hits from an earlier run.
			engine.ClearResults();
			engine.Data = txtData.Text;
			engine.RegEx = txtRegEx.Text;
			if (!engine.CalculateMatches())
			{
				txtResults.Text = Localizer.Str("RegexPalForm_1", "No matches (or the expression is not valid).");
				return;
			}
			for (int i = 0; i < engine.NumberOfMatches; i++)
			{
				// Each item reads "start-end: text". For example, "cat" in "the cat sat" gives
				// StartPosition 4, Length 3, and the item "4-7: cat".
				Match match = engine.GetAt(i);
				lstMatches.Items.Add(match.StartPosition + "-" + match.EndPosition + ": " +
					txtData.Text.Substring(match.StartPosition, match.Length));
			}
			txtResults.Text = string.Format(Localizer.Str("RegexPalForm_2", "{0} matches"), engine.NumberOfMatches);
		}

		/// <summary>Shows the sample text with every match replaced.</summary>
		internal void RunReplace()
		{
			lstMatches.Items.Clear();
			engine.ClearResults();
			engine.Data = txtData.Text;
			engine.RegEx = txtRegEx.Text;
			if (!engine.CalculateReplacements(txtReplacement.Text))
			{
				txtResults.Text = Localizer.Str("RegexPalForm_1", "No matches (or the expression is not valid).");
				return;
			}
			// The result is built from the gaps between matches, so the matches must come in
			// rising order and must not overlap.
			var result = new StringBuilder();
			int pos = 0;
			for (int i = 0; i < engine.NumberOfMatches; i++)
			{
				Match match = engine.GetAt(i);
				string replacement = engine.GetReplacementAt(i);
				result.Append(txtData.Text, pos, match.StartPosition - pos).Append(replacement);
				pos = match.EndPosition;
				lstMatches.Items.Add(match.StartPosition + "-" + match.EndPosition + ": " + replacement);
			}
			result.Append(txtData.Text.Substring(pos));
			txtResults.Text = result.ToString();
		}

		/// <summary>Counts or extracts the matches in every chapter of the project's books.</summary>
		public void RunCountExtract(RunCountExtractOptions options)
		{
			engine.RegEx = txtRegEx.Text;
			// The heading is returned up front but shown only with the final results.
			string heading = engine.StartRunCountExtract(options);
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				// Chapters run from 1 to the versification's last chapter, so chapter 0 (the
				// book's introduction) is never searched.
				int lastChapter = scrText.Settings.Versification.GetLastChapter(bookNum);
				for (int chapter = 1; chapter <= lastChapter; chapter++)
				{
					var vref = new VerseRef(bookNum, chapter, 0, scrText.Settings.Versification);
					engine.Data = scrText.GetText(vref);
					// Empty chapters never reach the engine. A false result from
					// ContinueRunCountExtract ends the whole run, and the counts gathered so far
					// are not shown.
					if (engine.Data.Length > 0 && !engine.ContinueRunCountExtract(vref))
					{
						txtResults.Text = Localizer.Str("RegexPalForm_3", "The expression is not valid.");
						return;
					}
				}
			}
			txtResults.Text = heading + Environment.NewLine + engine.FinishRunCountExtract();
		}

		private void cmdCountExtract_Click(object sender, EventArgs e)
		{
			using (var dlg = new FrmCountExtract())
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				// The options start with no flags. An unchecked Count radio button therefore means
				// extract.
				RunCountExtractOptions options = 0;
				if (dlg.rdoCount.Checked)
					options |= RunCountExtractOptions.Count;
				if (dlg.chkSort.Checked)
					options |= RunCountExtractOptions.Sort;
				if (dlg.chkUnique.Checked)
					options |= RunCountExtractOptions.Unique;
				if (dlg.chkCombineDigits.Checked)
					options |= RunCountExtractOptions.CombineDigits;
				if (dlg.chkCombineNonMarkerText.Checked)
					options |= RunCountExtractOptions.CombineNonMarkerText;
				if (dlg.chkIncludeReferences.Checked)
					options |= RunCountExtractOptions.IncludeReferences;
				RunCountExtract(options);
			}
		}

		private void InitializeComponent()
		{
			txtRegEx = new TextBox { Dock = DockStyle.Fill, Name = "txtRegEx" };
			txtReplacement = new TextBox { Dock = DockStyle.Fill, Name = "txtReplacement" };
			txtData = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, Name = "txtData" };
			txtResults = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, ReadOnly = true, Name = "txtResults" };
			lstMatches = new ListBox { Dock = DockStyle.Fill, Name = "lstMatches" };
			cmdMatch = new Button { Name = "cmdMatch", Text = Localizer.Str("RegexPalForm_4", "&Match"), AutoSize = true };
			cmdReplace = new Button { Name = "cmdReplace", Text = Localizer.Str("RegexPalForm_5", "&Replace"), AutoSize = true };
			cmdCountExtract = new Button { Name = "cmdCountExtract", Text = Localizer.Str("RegexPalForm_6", "&Count/Extract..."), AutoSize = true };
			cmdMatch.Click += (s, e) => RunMatch();
			cmdReplace.Click += (s, e) => RunReplace();
			cmdCountExtract.Click += cmdCountExtract_Click;

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.AddRange(new Control[] { cmdMatch, cmdReplace, cmdCountExtract });

			var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 6 };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 40));
			table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			table.Controls.Add(new Label { Text = Localizer.Str("RegexPalForm_7", "Regular expression:"), AutoSize = true }, 0, 0);
			table.Controls.Add(txtRegEx, 1, 0);
			table.Controls.Add(new Label { Text = Localizer.Str("RegexPalForm_8", "Replacement:"), AutoSize = true }, 0, 1);
			table.Controls.Add(txtReplacement, 1, 1);
			table.Controls.Add(new Label { Text = Localizer.Str("RegexPalForm_9", "Text:"), AutoSize = true }, 0, 2);
			table.Controls.Add(txtData, 1, 2);
			table.Controls.Add(buttons, 1, 3);
			table.Controls.Add(new Label { Text = Localizer.Str("RegexPalForm_10", "Matches:"), AutoSize = true }, 0, 4);
			table.Controls.Add(lstMatches, 1, 4);
			table.Controls.Add(new Label { Text = Localizer.Str("RegexPalForm_11", "Result:"), AutoSize = true }, 0, 5);
			table.Controls.Add(txtResults, 1, 5);

			Controls.Add(table);
			ClientSize = new System.Drawing.Size(640, 520);
			Name = "RegexPalForm";
			Text = Localizer.Str("RegexPalForm_12", "RegEx Pal");
		}
	}
}
