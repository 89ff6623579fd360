/*
 * Builds a printable HTML "project health" report for one or more selected projects. The
 * constructor runs a blocking progress task that fills parallel lists with one summary per
 * project, in selection order: stage progress and progress rates, spelling word counts, note
 * counts by kind, and biblical term rendering counts for non-name and name terms. Print then turns
 * these lists into HTML through CreateHtml, which groups the projects five at a time into one
 * table per div. Each div after the first becomes its own printed page. If the user cancels the
 * data gathering, the lists may be only partly filled, so Print returns without showing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.FormattedEditor;
using Paratext.WordList;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Themes;
using Paratext.Data.Words;
using PtxUtils;
using PtxUtils.Progress;
using static System.Math;
using NetLoc;

namespace Paratext.ProjectProgress
{
	public class ProjectHealth : Paratext.Base.ParatextWindows.ParatextPrintableWindow
	{
		/// <summary>
		/// Project names in selection order; the count of this list drives the page split and every
		/// column loop, so each summary list must hold an entry for every index used here.
		/// </summary>
		readonly List<string> scrTextNames;
		/// <summary>
		/// Stage names of the first selected project only; used to label the stage rows in the
		/// left-hand column.
		/// </summary>
		readonly List<string> firstProjectStageNames;
		readonly List<ProgressSummary> progressSummaries;
		readonly List<SpellingSummary> spellingSummaries;
		readonly List<NoteSummary> noteSummaries;
		readonly List<TermSummary> termSummaries;
		readonly List<TermSummary> nameTermSummaries;
		/// <summary>
		/// Set only when the progress task is cancelled; tells Print to skip the report.
		/// </summary>
		private readonly bool canceledOperation;

		/// <summary>
		/// Project columns per table and per printed page; for example, 12 projects give tables of
		/// 5, 5 and 2 columns.
		/// </summary>
		private const int projectsPerPage = 5;

		public ProjectHealth(List<ScrText> selectedTexts)
		{
			scrTextNames = selectedTexts.Select(scr => scr.Name).ToList();
			firstProjectStageNames = new List<string>();
			progressSummaries = new List<ProgressSummary>();
			spellingSummaries = new List<SpellingSummary>();
			noteSummaries = new List<NoteSummary>();
			termSummaries = new List<TermSummary>();
			nameTermSummaries = new List<TermSummary>();

			try
			{
				// Special effort to block the main UI while we compute the data.
				ProgressUtils.Execute(Localizer.Str("ProjectHealth_1"
					/// This is heading of a progress bar
					, "Getting data"), CancelModes.NoUI, () =>
				   {
					   // The task range is four steps per project, matching the four task.Incr
					   // calls in each pass of the loop.
					   using (IProgressSession task = Progress.Mgr.StartTask(0, scrTextNames.Count * 4, null))
						{
							for (int i = 0; i < selectedTexts.Count; i++)
							{
								// Checked before each project, so a cancel stops the loop between
								// projects and surfaces as the ProgressCancelledException caught
								// below.
								Progress.Mgr.EndProgressIfCancelled();
								ScrText scrText = selectedTexts[i];
								task.Text = $"{scrText.Name} - {Localizer.Str("ProjectHealth_2", "progress status")}";
								progressSummaries.Add(new ProgressSummary(scrText));
								// At this point progressSummaries holds only the first project's
								// summary, so GetFirstProjectStageNames sees just that project's
								// stage count and names.
								if (i == 0)
									GetFirstProjectStageNames();
								task.Incr();

								task.Text = $"{scrText.Name} - {Localizer.Str("ProjectHealth_3", "spelling status")}";
								spellingSummaries.Add(new SpellingSummary(scrText));
								task.Incr();

								task.Text = $"{scrText.Name} - {Localizer.Str("ProjectHealth_4", "notes status")}";
								noteSummaries.Add(new NoteSummary(scrText));
								task.Incr();

								task.Text = $"{scrText.Name} - {Localizer.Str("ProjectHealth_5", "biblical terms status")}";
								// The term list, its renderings and the term data are loaded once
								// per project and shared by both TermSummary objects below, which
								// differ only in the category filter they apply.
								BiblicalTerms biblicalTerms = BiblicalTerms.GetBiblicalTerms(scrText.Settings.BiblicalTermsListInfo);
								List<Term> terms = biblicalTerms.Terms.ToList();
								TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
								// false selects non-name terms and true selects proper names; only
								// termSummaries is drawn in the HTML sections.
								termSummaries.Add(new TermSummary(biblicalTerms, terms, renderings, scrText, false));
								nameTermSummaries.Add(new TermSummary(biblicalTerms, terms, renderings, scrText, true));
								task.Incr();
							}
						}
					}, false);
			}
			catch (ProgressCancelledException)
			{
				// The lists may be partly filled here, which is why Print checks this flag before
				// building HTML.
				canceledOperation = true;
			}
		}

		/// <summary>
		/// Screen style; Theme.ReplaceTokens swaps the "(color:...)" tokens for theme colors. From
		/// the second div on, the repeated h1 is hidden and a top border separates the project
		/// groups instead.
		/// </summary>
		private string CSS => Theme.Current.ReplaceTokens(
			"* { font-size: 100%; margin: 0; border: 0; padding: 0; }" +
			"body { font-family: Verdana, sans-serif; padding: 0.5em; padding-right: 0; }" +
			// additional spacing for 2nd+ <div>'s
			"body > div + div { margin-top: 2em; }" +
			"body > div + div h1 { display: none; }" +
			"body > div + div thead tr:first-child th { padding-top: 0.5em; border-top: 1px solid (color:line_docking_gray); }" +
			// text size: main screen
			"table, small { font-size: 87.5%; }" +
			"table { margin-top: 1em; border-spacing: 0; border-collapse: collapse }" +
			"colgroup:nth-child(2) col { min-width: 6em; /* enough for 8-character project short name or ###,### value */ }" +
			"th { text-align: left; }" +
			"thead th + th, td { text-align: right; }" +
			"thead th, tbody tr + tr th { font-weight: normal; }" +
			"tbody th { padding-right: 1em; /* white-space: nowrap; overflow: hidden; */ }" +
			"tbody tr:first-child th { padding-top: 1em; }" +
			"tbody tr + tr:hover { outline: 1px solid #c0c0c0; outline-offset: -1px; /* negative offset means inside instead of outside */ }" +
			"td span { float: left; margin-left: 1em; margin-right: 0.5em; }" +
			".zero { color: (color:text_dimmed); }", true);

		/// <summary>
		/// Print overrides: each div after the first starts a new page and shows its h1 again, so
		/// every printed page carries the title and date.
		/// </summary>
		private string PrintCSS =>
			// overall screen layout
			"body { padding: 0; }" +
			"body > div + div { margin-top: 0; page-break-before: always; }" +
			"body > div + div h1 { display: block; }" +
			"body > div + div thead tr:first-child th { padding-top: 0; border-top: none; }";

		/// <summary>
		/// Evaluated on each access, so each div's heading gets the time of rendering.
		/// </summary>
		public static string CurrentDate => DateTimeUtils.InternationalDateFormat(DateTime.Now);

		/// <summary>
		/// Does nothing after a cancel. Otherwise it builds the HTML with both style sheets and
		/// shows it modally, and the using block disposes the form once the dialog closes.
		/// </summary>
		public void Print()
		{
			if (canceledOperation)
				return;
			using (var report = new HtmlReportForm(false)
			{
				PerformAutoPrint = false,
				Text = Localizer.Str("ProjectHealth_6"
					/// Title bar text for a dialog showing how thorough your project is
					, "Project Health"),
				Width = 800
			})
			{
				report.Setup(CreateHtml(), CSS, PrintCSS);
				report.ShowDialog();
			}
		}

		/// <summary>
		/// Uses Max over progressSummaries, which at call time contains only the first project, so
		/// it records that project's names for stages 0 to StageCount-1.
		/// </summary>
		private void GetFirstProjectStageNames()
		{
			int max = progressSummaries.Max(prg => prg.MaxStageContents);
			for (int i = 0; i < max; i++)
				firstProjectStageNames.Add(progressSummaries[0].StageName(i));
		}

		#region HTML methods

		/// <summary>
		/// Emits one div and table per group of projectsPerPage projects. Each section appends its
		/// own tbody into the table that AppendHtmlOpening left open, and the table is closed at
		/// the end of the group. With no projects, only an empty body is produced.
		/// </summary>
		private string CreateHtml()
		{
			var htmlBldr = new StringBuilder();
			htmlBldr.Append("<body>");
			int numScrTexts = scrTextNames.Count;
			// Ceiling division: 7 projects give 7 / 5 = 1, plus 1 for the remainder, so 2 divs.
			int numDivs = numScrTexts / projectsPerPage + (numScrTexts % projectsPerPage != 0 ? 1 : 0);
			for (int i = 1; i <= numDivs; i++)
			{
				int startIndex = (i - 1) * projectsPerPage;
				// Clamps the last group: for 7 projects the second group has startIndex 5, and 5 +
				// 5 >= 7 gives endIndex 6.
				int endIndex = startIndex + projectsPerPage >= numScrTexts ? numScrTexts - 1 : startIndex + projectsPerPage - 1;

				AppendHtmlOpening(htmlBldr, startIndex, endIndex);

				AppendProjectProgressHtml(htmlBldr, startIndex, endIndex);

				AppendNoteStatusHtml(htmlBldr, startIndex, endIndex,
					/// One part of the project health report 
					Localizer.Str("ProjectHealth_7", "Project Notes"),
					NoteSummary.NoteSummaryType.project);

				AppendSpellingStatusHtml(htmlBldr, startIndex, endIndex);

				AppendNoteStatusHtml(htmlBldr, startIndex, endIndex,
					/// noun; part of the project health report 
					Localizer.Str("ProjectHealth_8", "Spelling Discussion Notes"),
					NoteSummary.NoteSummaryType.spelling);

				AppendBiblicalTermStatusHtml(htmlBldr, startIndex, endIndex);

				AppendNoteStatusHtml(htmlBldr, startIndex, endIndex,
					/// noun; part of the project health report 
					Localizer.Str("ProjectHealth_9", "Rendering Discussion Notes"),
					NoteSummary.NoteSummaryType.rendering);

				// Closes the table and div opened by AppendHtmlOpening.
				htmlBldr.Append("</table></div>");
			}
			htmlBldr.Append("</body>");
			return htmlBldr.ToString();
		}

		/// <summary>
		/// Opens a div with the title and date, then starts a table. Its first colgroup is for the
		/// row labels and its second holds one col per project in this group. The header row has a
		/// blank corner cell and one column heading per project name, and the table is left open.
		/// </summary>
		private void AppendHtmlOpening(StringBuilder htmlBldr, int startIndex, int endIndex)
		{
			htmlBldr.AppendFormat("<div><h1>{0} <small>({1})</small></h1>",
				/// Title of a dialog box in Paratext.
				Localizer.Str("ProjectHealth_10", "Paratext Project Health Report"), CurrentDate);

			htmlBldr.AppendFormat("<table><colgroup><col/></colgroup><colgroup>");
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.Append("<col/>");
			htmlBldr.AppendFormat("</colgroup>" +
								  "<thead>" +
								  "<tr><th>{0}</th>", '\u00A0');
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<th scope='col'><strong>{0}</strong></th>", scrTextNames[i]);
			htmlBldr.Append("</tr></thead>");
		}

		/// <summary>
		/// Writes a section heading in the label column followed by one blank cell per project, so
		/// the heading occupies a full row of its own.
		/// </summary>
		private void AppendHeadingRow(StringBuilder htmlBldr, string headingStr, int startIndex, int endIndex)
		{
			htmlBldr.AppendFormat("<tr><th scope='rowgroup'>{0}</th>", headingStr);
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<th scope='col'>{0}</td>", '\u00A0');
			htmlBldr.Append("</tr>");
		}

		/// <summary>
		/// Returns with no output when there are no summaries. The stage-row count is the largest
		/// stage count across all projects, not just this group. Projects with fewer stages get a
		/// blank cell because StagePercentComplete returns a non-breaking space out of range.
		/// </summary>
		private void AppendProjectProgressHtml(StringBuilder htmlBldr, int startIndex, int endIndex)
		{
			if (progressSummaries.Count == 0)
				return;

			int maxStages = progressSummaries.Max(prg => prg.MaxStageContents);
			string stage = /// One project management stage for a translation project
				Localizer.Str("ProjectHealth_11", "Stage");

			htmlBldr.Append("<tbody>");
			AppendHeadingRow(htmlBldr,
				/// A type of statistical percentage shown in a report
				Localizer.Str("ProjectHealth_12", "Progress"),
				startIndex, endIndex);

			for (int j = 0; j < maxStages; j++)
			{
				htmlBldr.Append("<tr>");
				for (int i = startIndex; i <= endIndex; i++)
				{
					string name = progressSummaries[i].StageName(j);
					// For example, j = 0 gives "Stage 1" in the localized wording.
					string defaultName = $"{stage} {j + 1}";
					// 1st th: show "Stage #" and project's stage name if it differs
					if (i == startIndex)
					{
						// The j bound is needed because the first project may have fewer stages
						// than maxStages. A first-project stage named "Drafting" yields "Stage 1:
						// Drafting", while one named "Stage 1" or left empty yields just "Stage
						// 1".
						if (j < firstProjectStageNames.Count && firstProjectStageNames[j] != defaultName &&
						    !string.IsNullOrEmpty(firstProjectStageNames[j]))
						{
							htmlBldr.AppendFormat("<th scope='row'>{0}: {1}</th>", defaultName,
								firstProjectStageNames[j]);
						}
						else
							htmlBldr.AppendFormat("<th scope='row'>{0}</th>", defaultName);
					}

					string progress = progressSummaries[i].StagePercentComplete(j);
					htmlBldr.Append("<td");
					// Exact match on "0%" tags the cell with the zero class, which the CSS shows
					// in the dimmed text color.
					if (progress == "0%")
						htmlBldr.Append(" class='zero'");
					htmlBldr.Append(">");
					// 2nd+ projects: show the stage name when it differs from the default name and from the 1st project's stage name
					if (i > 0 && !string.IsNullOrEmpty(name) && name != defaultName &&
					    (j > firstProjectStageNames.Count - 1 || name != firstProjectStageNames[j]))
					{
						htmlBldr.AppendFormat("<span>{0}: </span>", name);
					}

					htmlBldr.AppendFormat("{0}</td>", progress);
				}

				htmlBldr.Append("</tr>");
			}

			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_13", "Total verses"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", progressSummaries[i].TotalVersesStr);
			htmlBldr.Append("</tr></tbody>");

			htmlBldr.AppendFormat("<tbody><tr><th scope='rowgroup'>{0}</th>", Localizer.Str("ProjectHealth_14", "Rate of Progress"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", '\u00A0');
			htmlBldr.Append("</tr>");
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_15", "Most recent year"));
			for (int i = startIndex; i <= endIndex; i++)
			{
				// A rate of zero or below is shown as an em dash rather than a number; the
				// four-year row below does the same.
				if (progressSummaries[i].AnnualProgressRate > 0)
					htmlBldr.AppendFormat("<td>{0}%</td>", progressSummaries[i].AnnualProgressRate);
				else
					htmlBldr.AppendFormat("<td>{0}</td>", '\u2014');
			}
			htmlBldr.Append("</tr>");
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>",
				Localizer.Str("ProjectHealth_16", "Most recent 4 years (per year)"));
			for (int i = startIndex; i <= endIndex; i++)
			{
				if (progressSummaries[i].FourYearProgressRate > 0)
					htmlBldr.AppendFormat("<td>{0}%</td>", progressSummaries[i].FourYearProgressRate);
				else
					htmlBldr.AppendFormat("<td>{0}</td>", '\u2014');
			}
			htmlBldr.Append("</tr></tbody>");
		}

		/// <summary>
		/// Adds a Spelling section with a "Marked correct" percentage row and a "Total words" row.
		/// Both rows show the invalid-dictionary message instead when loading failed for that
		/// project.
		/// </summary>
		private void AppendSpellingStatusHtml(StringBuilder htmlBldr, int startIndex, int endIndex)
		{
			htmlBldr.Append("<tbody>");
			AppendHeadingRow(htmlBldr, Localizer.Str("ProjectHealth_17", "Spelling"), startIndex, endIndex);
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_18", "Marked correct"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", spellingSummaries[i].PercentCorrectStr);
			htmlBldr.Append("</tr>");
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_19", "Total words"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", spellingSummaries[i].TotalWordsStr);
			htmlBldr.Append("</tr></tbody>");
		}

		/// <summary>
		/// Shared by the three note sections. The caller passes the localized label and the note
		/// type, which chooses which pair of counters NoteSummary reports.
		/// </summary>
		private void AppendNoteStatusHtml(StringBuilder htmlBldr, int startIndex, int endIndex, string label, NoteSummary.NoteSummaryType noteType)
		{
			htmlBldr.Append("<tbody>");
			AppendHeadingRow(htmlBldr, label, startIndex, endIndex);
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_20", "Resolved"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}%</td>", noteSummaries[i].PercentResolved(noteType));
			htmlBldr.AppendFormat("</tr><tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_21", "Total"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", noteSummaries[i].CreatedNotesStr(noteType));
			htmlBldr.Append("</tr></tbody>");
		}

		/// <summary>
		/// Uses only the non-name term summaries; it shows the percentage of terms with renderings,
		/// the term count, the percentage of occurrences found and the occurrence count.
		/// </summary>
		private void AppendBiblicalTermStatusHtml(StringBuilder htmlBldr, int startIndex, int endIndex)
		{
			htmlBldr.Append("<tbody>");
			AppendHeadingRow(htmlBldr,
				/// The parts of a Scripture that refer to proper nouns are informally referred to as biblical names, whereas other biblical terms include events, customs, artifacts, species, colors and accounting terms, as well as less-specific terms not relevant here.  In the project health report, we need a term for grouping terms that are not proper nouns, lumping them with other types that are not relevant.  This phrase could be used to group terms that are not proper nouns, separately from the proper nouns that are informally referred to simply as the biblical names.
				Localizer.Str("ProjectHealth_22", "Biblical (non-name) terms"),
				startIndex, endIndex);
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_23", "Rendered terms"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}%</td>", termSummaries[i].PercentRenderingsEntered);
			htmlBldr.Append("</tr>");
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_24", "Total terms"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", termSummaries[i].TotalTermsStr);
			htmlBldr.Append("</tr>");
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_25", "Rendered occurrences"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}%</td>", termSummaries[i].PercentRenderingsFound);
			htmlBldr.Append("</tr>");
			htmlBldr.AppendFormat("<tr><th scope='row'>{0}</th>", Localizer.Str("ProjectHealth_26", "Total occurrences"));
			for (int i = startIndex; i <= endIndex; i++)
				htmlBldr.AppendFormat("<td>{0}</td>", termSummaries[i].TotalOccurrencesStr);
			htmlBldr.Append("</tr>");
			htmlBldr.Append("</tbody>");
		}

		#endregion HTML methods

		/// <summary>
		/// Rounds with Convert.ToInt32, which rounds halves to the even integer: 1 of 3 gives 33.33
		/// and then 33, while 1 of 8 gives 12.5 and then 12. A denominator of zero or less returns
		/// 0. Multiplying by 100d keeps the division in floating point, so it is not truncated.
		/// </summary>
		static int GetPercent(int numerator, int denominator)
		{
			return denominator > 0 ? Convert.ToInt32(numerator * 100d / denominator) : 0;
		}

		/// <summary>
		/// Per-project stage percentages plus two progress rates taken from the project's revision
		/// history.
		/// </summary>
		private class ProgressSummary
		{
			// progress summary for a scripture
			readonly List<StageSummary> stageSummaries = new List<StageSummary>();

			public ProgressSummary(ScrText scrText)
			{
				ProjectProgressInfo projProgInfo = scrText.Progress;
				MaxStageContents = projProgInfo.StageCount;
				TotalVerses = projProgInfo.TotalVersesInPlan;

				for (int i = 0; i < MaxStageContents; i++)
				{
					// Each stage's percentage comes from its completed and total verse counts
					// through GetPercent.
					var progress = projProgInfo.GetCompletedCountsForStage(i);
					stageSummaries.Add(new StageSummary(projProgInfo.GetStage(i).BestName,
						GetPercent(progress.VersesCompleted, progress.VersesTotal)));
				}

				// The revision history lets CalculateProgress estimate the overall percentage at
				// past dates as well as now.
				var progressRevisions = HgRevisionCollection.Get(scrText, true);
				var percentYearAgo = ProjectProgressInfoX.CalculateProgress(projProgInfo, progressRevisions,
					DateTime.Now.AddYears(-1));
				var percentFourYearsAgo = ProjectProgressInfoX.CalculateProgress(projProgInfo, progressRevisions,
					DateTime.Now.AddYears(-4));
				var percentNow = ProjectProgressInfoX.CalculateProgress(projProgInfo, progressRevisions,
					DateTime.Now);

				// Rounds halves away from zero: now 40 and a year ago 31.5 give 8.5, which becomes
				// 9. Over four years, now 40 and then 10 give 30 / 4 = 7.5 per year, which becomes
				// 8. Falling progress yields a negative value, which the HTML shows as a dash.
				AnnualProgressRate = (int)Round(percentNow - percentYearAgo, 0, MidpointRounding.AwayFromZero);
				FourYearProgressRate = (int)Round((percentNow - percentFourYearsAgo) / 4, 0, MidpointRounding.AwayFromZero);
			}

			public int MaxStageContents { get; private set; }
			int TotalVerses { get; set; }

			public string TotalVersesStr => TotalVerses.ToString("#,##0");

			public int AnnualProgressRate { get; private set; }

			public int FourYearProgressRate { get; private set; }

			/// <summary>
			/// Returns an empty string outside the project's stage range, so callers can loop up to
			/// the largest stage count across projects.
			/// </summary>
			public string StageName(int stageIndex)
			{
				if (stageIndex < 0 || stageIndex > MaxStageContents - 1)
					return string.Empty;

				return stageSummaries[stageIndex].Name;
			}

			/// <summary>
			/// Out of range it returns a non-breaking space, so the cell is neither empty nor
			/// marked with the zero class.
			/// </summary>
			public string StagePercentComplete(int stageIndex)
			{
				if (stageIndex < 0 || stageIndex > MaxStageContents - 1)
					return "\u00A0";

				return stageSummaries[stageIndex].PercentComplete + "%";
			}
		}

		private class StageSummary
		{
			public StageSummary(string name, int percentComplete)
			{
				Name = name;
				PercentComplete = percentComplete;
			}

			public string Name { get; private set; }

			public int PercentComplete { get; private set; }
		}

		/// <summary>
		/// Counts a project's words from its word list and how many spelling entries are marked
		/// correct.
		/// </summary>
		private class SpellingSummary
		{

			private readonly bool dictionaryError;
			private readonly int totalWords;
			private readonly int correctWords;

			private readonly string invalidDictionaryMsg = Localizer.Str("ProjectHealth_28"
				/// From the project health report when the optional spell checking plugin won't function for a project
				, "Invalid dictionary");

			public SpellingSummary(ScrText scrText)
			{
				var wordsCache = WordOccurrencesCache.Get(scrText);
				WordListSource wordList = new DefaultWordListSource();

				// Any failure to load the word list sets dictionaryError and leaves both counts at
				// zero; both display properties then return the invalid-dictionary message.
				try
				{
					wordList.Load(scrText, wordsCache.GetOccurrences(), false);
				}
				catch (Exception)
				{
					dictionaryError = true;
					return;
				}

				totalWords = wordList.Words.Count;

				// The word list hands back results in batches, so the remaining batches are added
				// to the first batch's count.
				while (wordList.HasMoreResults)
				{
					totalWords += wordList.GetMoreResults(null).Count;
				}

				ISpellingStatuses wordStatuses = wordList.GetSpellingStatuses(false);
				// Counts the known spelling entries whose state is Correct; this becomes the
				// numerator of PercentCorrectStr.
				int total = wordStatuses.KnownSpellingEntries.Count(wrd => wrd.State == SpellingStates.Correct);
				correctWords = total;
			}

			public string TotalWordsStr => dictionaryError ? invalidDictionaryMsg : totalWords.ToString("#,##0");

			public string PercentCorrectStr
			{
				get
				{
					if (dictionaryError)
						return invalidDictionaryMsg;

					// A project with no words shows "0%", which avoids dividing by zero.
					return totalWords > 0 ? $"{MathUtils.CalcPercent(correctWords, totalWords)}%" : "0%";
				}
			}
		}

		/// <summary>
		/// Sorts a project's note threads into spelling, rendering and other project notes,
		/// counting the total and resolved threads for each.
		/// </summary>
		private class NoteSummary
		{
			private readonly int projectNotes;
			private readonly int projectNotesResolved;
			private readonly int spellingNotes;
			private readonly int spellingNotesResolved;
			private readonly int renderingNotes;
			private readonly int renderingNotesResolved;

			public NoteSummary(ScrText scrText)
			{
				CommentManager commentMgr = CommentManager.Get(scrText);
				IEnumerable<CommentThread> comments = commentMgr.FindThreads(false, false);
				foreach (CommentThread thread in comments)
				{
					// Each thread falls into exactly one category. The spelling test comes first,
					// so a thread that is both a spelling note and a BT note counts as spelling.
					if (thread.IsSpellingNote)
					{
						spellingNotes++;
						if (thread.Status == NoteStatus.Resolved)
							spellingNotesResolved++;
					}
					else if (thread.IsBTNote)
					{
						renderingNotes++;
						if (thread.Status == NoteStatus.Resolved)
							renderingNotesResolved++;
					}
					else
					{
						projectNotes++;
						if (thread.Status == NoteStatus.Resolved)
							projectNotesResolved++;
					}
				}
			}

			public string CreatedNotesStr(NoteSummaryType noteType)
			{
				switch (noteType)
				{
					case NoteSummaryType.project: return projectNotes.ToString("#,##0");
					case NoteSummaryType.spelling: return spellingNotes.ToString("#,##0");
					// Any type other than project or spelling reports the rendering count.
					default: return renderingNotes.ToString("#,##0");
				}
			}

			public int PercentResolved(NoteSummaryType noteType)
			{
				switch (noteType)
				{
					case NoteSummaryType.project:
						// A category with no notes reports 0 instead of dividing by zero.
						return projectNotes > 0 ? MathUtils.CalcPercent(projectNotesResolved, projectNotes) : 0;
					case NoteSummaryType.spelling:
						return spellingNotes > 0 ? MathUtils.CalcPercent(spellingNotesResolved, spellingNotes) : 0;
					default:
						return renderingNotes > 0 ? MathUtils.CalcPercent(renderingNotesResolved, renderingNotes) : 0;
				}
			}

			public enum NoteSummaryType
			{
				project,
				spelling,
				rendering
			}
		}

		/// <summary>
		/// Rendering coverage for one category of terms, either proper names or all other terms,
		/// chosen by the properNames flag.
		/// </summary>
		private class TermSummary
		{
			private readonly int totalTerms;
			private readonly int numRenderingsEntered;
			private readonly int totalOccurrences;
			private readonly int numOccurrencesFound;

			public TermSummary(BiblicalTerms biblicalTerms, List<Term> projectTerms, TermRenderings renderings,
				ScrText scrText, bool properNames)
			{

				totalOccurrences = 0;
				numRenderingsEntered = 0;
				numOccurrencesFound = 0;

				// The category must be set before InitializeFilters, so that Accept below passes
				// only terms in that category.
				var adapter = new TermFilterSelectionAdapter(scrText, null, null);
				if (properNames)
					adapter.SetCategoryToProperNames();
				else
					adapter.SetCategoryToNonProperNames();
				adapter.InitializeFilters(null, null, biblicalTerms);

				var filteredProjectTerms = projectTerms.Where(adapter.Accept).ToList();
				foreach (Term term in filteredProjectTerms)
				{
					var rendering = renderings.GetRendering(term.Id);
					// Rechecks the rendering against the term's verse references. Handled counts
					// add to occurrences found and Total counts add to all occurrences.
					var renderingCounts = rendering.GetMatcher().RecheckItem(scrText, null, term.VerseRefs(), null);
					numOccurrencesFound += renderingCounts.Handled;
					totalOccurrences += renderingCounts.Total;
					// A term counts as rendered when any rendering is defined for it, whether or
					// not that rendering matched any occurrence.
					if (rendering.HasRenderingsDefined)
						numRenderingsEntered++;
				}
				totalTerms = filteredProjectTerms.Count;
			}

			public string TotalTermsStr => totalTerms.ToString("#,##0");

			public string TotalOccurrencesStr => totalOccurrences.ToString("#,##0");

			/// <summary>
			/// Both percentages return 0 when their total is zero, so empty categories avoid
			/// dividing by zero.
			/// </summary>
			public int PercentRenderingsEntered => totalTerms > 0 ? MathUtils.CalcPercent(numRenderingsEntered, totalTerms) : 0;

			public int PercentRenderingsFound => totalOccurrences > 0 ? MathUtils.CalcPercent(numOccurrencesFound, totalOccurrences) : 0;
		}
	}
}
