using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Base.ParatextWindows;
using Paratext.SubsystemInterfaces;

using PtxUtils.Progress;
using SIL.Scripture;
using Paratext.Data.Languages;
using System.Text.RegularExpressions;
using static PtxUtils.Progress.Progress;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Check report that returns the relative size of notes and sidebars in the base Scripture text.
	/// </summary>
	internal static class StudyBibleNotesSizeReport
	{
		private static List<VerseListItem> checkListResults;

		/// <summary>
		/// Creates the report and shows it in a list window.
		/// </summary>
		public static void Create(TextForm textForm)
		{
			// The list is rebuilt on each call so lines from an earlier report are not repeated.
			checkListResults = new List<VerseListItem>();
			var headerVerseItem = new VerseListItem();
			// The leading "#" marks this item as a header line rather than a result.
			headerVerseItem.Message = $"# {Localizer.Str("StudyBibleNotesSizeReport_1","Size of study notes (\\ef) and sidebars (\\esb) as a percent of all text in chapter.")}";
			checkListResults.Add(headerVerseItem);
			try
			{
				ProgressUtils.Execute(Localizer.Str("StudyBibleNotesSizeReport_2","Creating report"), CancelModes.SingleOperationNoUndo,
					() => CreateReportDetail(textForm.ScriptureText), false);
				IListWindow listWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
				listWindow.LoadCheckResults(
					new DefaultVerseListHandler(Localizer.Str("StudyBibleNotesSizeReport_3","Study Bible Content Percentages Report"), VerseListType.General, null),
					checkListResults, textForm);
			}
			catch (ProgressCancelledException)
			{
			}
		}

		/// <summary>
		/// Adds a report line for each chapter of each book that contains study notes or sidebars.
		/// </summary>
		private static void CreateReportDetail(ScrText scrText)
		{
			VerseRef vref = new VerseRef(1, 1, 1, scrText.Settings.Versification);

			do
			{

				// Check if we've hit any existing notes or sidebar notes
				GetTextSize(scrText, vref, out List<int> scrTextSize, out List<int> notesScrTextSize, out List<int> sidebarsScrTextSize);
				// Books with no \ef or \esb content at all produce no lines.
				if (notesScrTextSize.Sum() + sidebarsScrTextSize.Sum() != 0)
				{
					// Index 0 is a placeholder, so chapters run from 1 to Count - 1.
					for (int ch = 1; ch < scrTextSize.Count; ch++)
					{
						Mgr.EndProgressIfCancelled();
						vref.ChapterNum = ch;

						//Skip empty chapters, like Obadiah 2.
						if (scrTextSize[ch] == 0)
							continue;

						// Percentages are of all text in the chapter; for example 20 notes, 5
						// sidebar and 75 base characters give 20% + 5% = 25%.
						double totalSize = notesScrTextSize[ch] + sidebarsScrTextSize[ch] + scrTextSize[ch];
						// Adding 0.5 before truncating rounds to the nearest whole percent; the
						// two rounded parts may not sum to the unrounded total.
						var breakdownNotesPercentage = (int)((100 * notesScrTextSize[ch] / totalSize) + 0.5);
						var breakdownSidebarPercentage = (int)((100 * sidebarsScrTextSize[ch] / totalSize) + 0.5);

						string msg = $"{breakdownNotesPercentage + breakdownSidebarPercentage}%";
						msg += $" = {breakdownNotesPercentage}% (\\ef)";
						msg += " + " + $"{breakdownSidebarPercentage}% (\\esb)";

						// The verse reference is cloned because vref keeps changing as the loop
						// moves on.
						checkListResults.Add(new VerseListItem(vref.Clone(), msg, VerseListItemType.Error));
					}
				}
			} while (vref.NextBook());
		}

		/// <summary>
		/// Gets the sizes of base text, \ef notes and \esb sidebars for each chapter of the book.
		/// </summary>
		private static void GetTextSize(ScrText scrText, VerseRef vref, out List<int> scrTextSize, out List<int> notesScrTextSize, out List<int> sidebarsScrTextSize)
		{
			// Start output lists with empty values at 0 ch position 
			scrTextSize = new List<int> { 0 };
			// The placeholder at index 0 lets each list be indexed directly by chapter number.
			notesScrTextSize = new List<int> { 0 };
			sidebarsScrTextSize = new List<int> { 0 };
		
			VerseRef lastVerse = new VerseRef(vref) { Versification = scrText.Settings.Versification };
			for (int zz = 1; zz <= lastVerse.LastChapter; zz++)
			{
				lastVerse.ChapterNum = zz;
				// Chapters are read one at a time so each size belongs to a single chapter.
				string chapterContent = scrText.GetText(lastVerse, true, true);
				CalculateTextSizes(scrText, lastVerse, chapterContent, out int base_text, out int ef_Text, out int esb_Text);
				notesScrTextSize.Add(ef_Text);
				sidebarsScrTextSize.Add(esb_Text);
				scrTextSize.Add(base_text);
			}
		}

		/// <summary>
		/// Calculates base text, note and sidebar sizes.
		/// </summary>
		/// <param name="scrText">translation text project</param>
		/// <param name="vref">chapter to process</param>
		/// <param name="text">contents of the chapter</param>
		/// <param name="textSize">Size of base text</param>
		/// <param name="efSize">Size of notes</param>
		/// <param name="sbSize">Size of sidebars</param>
		public static void CalculateTextSizes(ScrText scrText, VerseRef vref, string text,  out int textSize, out int efSize, out int sbSize)
		{
			// Remove any id, rem or chapter lines
			string chapterContentToProcess = Regex.Replace(text, @"\\id .*\n|\\rem .*\n|\\c .*\n", "");
			// Header, remark and chapter lines were removed first so their text is not counted as
			// base text.
			var tokens = UsfmToken.Tokenize(scrText, vref.BookNum, chapterContentToProcess, false);
			textSize = efSize = sbSize = 0;
			string previousMarker = "";
			foreach (var token in tokens)
			{
				// Text is attributed to the last opening \ef or \esb marker until its closing
				// marker or the next verse marker resets it to base text.
				if (token.Marker == "esb" || token.Marker == "ef")
					previousMarker = token.Marker;
				else if (token.Marker == "esbe" || token.Marker == "ef*" || token.Marker == "v")
					previousMarker = "";

				if (!string.IsNullOrEmpty(token.Text))
				{
					if (previousMarker == "esb")
						sbSize += token.Text.Length;
					else if (previousMarker == "ef")
						efSize += token.Text.Length;
					else
						textSize += token.Text.Length;
				}
			}
		}
	}
}
