using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Base.SBMerger;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.Words;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using SIL.IO;
using SIL.Scripture;

namespace Paratext.FileMenu
{
	/// <summary>
	/// Supplies the text for printing drafts, applying print draft changes, hyphenation
	/// and merging of notes and sidebars as requested.
	/// </summary>
	internal class PrintDraftTextSource
	{
		///--------------------------------------------------------------------------------------
		/// <summary>
		/// Ctor
		/// </summary>
		///--------------------------------------------------------------------------------------
		public PrintDraftTextSource(ScrText scrText, bool hyphenate, bool doPrintDraftChanges, bool doSBMerge)
		{
			this.scrText = scrText;
			this.hyphenate = hyphenate;
			this.doPrintDraftChanges = doPrintDraftChanges;
			this.doSBMerge = doSBMerge;
		}


		#region Fields

		private readonly ScrText scrText;
		private List<RegexReplacement> changesTable;
		private readonly TextMapper draftChanges = new TextMapper();
		private IHyphenator draftHyphenator;
		private readonly bool hyphenate;
		private readonly Dictionary<int, string> cache = new Dictionary<int, string>();
		private readonly bool doPrintDraftChanges;
		private bool firstMergeError = true;
		private readonly bool doSBMerge;
		private string nestedStyles = "";
		#endregion
		public string NestedStyles => nestedStyles;
		#region Text and Cache Retrieval

		/// <summary>
		/// Get the text for the specified reference and cache it, if necessary, so that
		/// text for subsequently requested references within the same book will not need to be
		/// fetched from storage.
		/// </summary>
		///--------------------------------------------------------------------------------------
		public string GetText(VerseRef vref)
		{
			// The cache is keyed on book number only, so any reference in a book returns the whole
			// book's text as first fetched, including merge results.
			if (!cache.ContainsKey(vref.BookNum))
				cache[vref.BookNum] = GetTextFromDisk(vref, -1, -1);
			return cache[vref.BookNum];
		}

		/// <summary>
		/// Get the text for the specified reference and chapter range without caching it.
		/// </summary>
		///--------------------------------------------------------------------------------------
		public string GetText(VerseRef vref, int startChapter, int endChapter)
		{
			// don't cache
			return GetTextFromDisk(vref, startChapter, endChapter);
		}

		///--------------------------------------------------------------------------------------
		/// <summary>
		/// Get the text for the specified reference, adjusting it by applying the specified
		/// options for including/omitting various categories of material.
		/// </summary>
		///--------------------------------------------------------------------------------------
		private string GetTextFromDisk(VerseRef vref, int startChapter, int endChapter)
		{
			var text = GetChangedHyphenatedText(scrText, vref, startChapter, endChapter);

			if (doSBMerge)
				text = MergeTextAndNotes(text, vref, startChapter, endChapter);
			return text;
		}

		public string FlattenNestedMarkers(string text, VerseRef vref)
		{
			// flatten the text
			var flattener = new UsfmFlattener(scrText.ScrStylesheet(vref.BookNum));
			text = flattener.Flatten(vref, text);
			text = UsfmToken.ConvertToParatext7Format(scrText, vref.BookNum, text, true);

			HashSet<string> nestedStylesToAdd = new HashSet<string>();

			// replace any nested makers (such as \xt+ns*) with X markers (like \xtX+ns*)
			var parts = Regex.Split(text, @"(?<=\\)(\w+(?:\+\w+)+\b)");
			// Regex.Split with one capturing group puts each captured marker name at an odd index,
			// so only odd entries are rewritten. For example "\xt+ns*" splits into "\", "xt+ns",
			// "*".
			for (int i = 1; i < parts.GetLength(0); i += 2)
			{
				// The original name with its plus signs is kept so the stylesheet can build the
				// nested style from its parts; duplicates collapse in the set.
				nestedStylesToAdd.Add(parts[i]);
				parts[i] = parts[i].Replace("+", "X");
			}

			var newText = string.Join("", parts);

			// remember nested styles that need to be added to the stylesheet
			var stylesheet = scrText.ScrStylesheet(vref.BookNum);
			foreach (var ns in nestedStylesToAdd)
			{
				var style = stylesheet.NestedStyle(ns.Split('+')).AsString();
				if (!String.IsNullOrEmpty(style))
					nestedStyles += style + "\r\n";
			}
			
			return newText;
		}

		/// <summary>
		/// Merge the text and notes, based on the project settings (options and
		/// footnote and text storage locations). (This is called only if SBMerge is true.)
		/// </summary>
		///--------------------------------------------------------------------------------------
		private string MergeTextAndNotes(string text, VerseRef vref, int startChapter, int endChapter)
		{
			string notesName = scrText.Settings.NotesTextName;
			// An empty notes project name means there is nothing to merge, and the text passes
			// through unchanged.
			if (notesName == "")
				return text;

			SBMerger merger = new SBMerger(scrText, vref);

			// Get the text and notes from disk.
			ScrText pnText = ScrTextCollection.Find(notesName, false, false);
			// A named but missing project is an error rather than a silent skip, so a
			// misconfigured merge is not printed without its notes.
			if (pnText == null)
				throw new ScrTextCollectionArgumentException(notesName);
			string notes = GetChangedHyphenatedText(pnText, vref, startChapter, endChapter);

			string pnSidebarsName = scrText.Settings.SidebarsTextName;
			string sidebars = "";
			// Sidebars are optional, and an empty string is passed to the merger when none are
			// configured.
			if (pnSidebarsName != "")
			{
				ScrText pnSidebarsText = ScrTextCollection.Find(pnSidebarsName, false, false);
				if (pnSidebarsText == null)
					throw new ScrTextCollectionArgumentException(pnSidebarsName);
				sidebars = GetChangedHyphenatedText(pnSidebarsText, vref, startChapter, endChapter);
			}

			merger.IncludeFootnotes = scrText.Settings.IncludeFootnotes;
			merger.IncludeCrossReferences = scrText.Settings.IncludeCrossReferences;
			merger.PlaceNotesAtEndOfQuotedText = scrText.Settings.PlaceNotesAtEndOfQuotedText;

			var sIgnoreInQuotes = scrText.Settings.IgnoreInQuotedText;
			if (sIgnoreInQuotes != "")
				merger.IgnoreInQuotedText = new List<string> { sIgnoreInQuotes };

			var sIgnore = scrText.Settings.IgnoreInText;
			if (sIgnore != "")
				merger.IgnoreInText = new List<string> { sIgnore };

			// Word separation must be determined from the main text before merging.
			merger.DetermineIfWordsAreSeparated(text);
			merger.Merge(text, notes, sidebars);

			// Save the merged text.
			var mergedTextAndNotes = merger.MergedTextAndNotes();

			// The merged result is written to the output project before unmatched notes are
			// listed. If writing throws, the list is never shown.
			WriteMergedTextAndNotes(vref, mergedTextAndNotes);

			// List fragments without a match in the other project and can't be printed
			// according to the format of the main text.
			ListUnmatchedNotesAndSidebars(
				merger.UnmatchedNotes.Concat(merger.UnmatchedSidebars).Concat(merger.ExtraSidebarMaterial), scrText);

			return mergedTextAndNotes;
		}

		private string GetSelectedPortion(string text, int currentBookNum, int firstChapter, int lastChapter)
		{
			var portion = new StringBuilder(text.Length);
			// A portion that starts after chapter 1 needs its own book marker so the USFM remains
			// a valid book. Text that already begins with one is left alone.
			if (firstChapter != 1 && !text.StartsWith("\\id "))
				portion.AppendLine("\\id " + Canon.BookNumberToId(currentBookNum));

			List<string> chapterList = ScrText.SplitIntoChapters(scrText.Name, currentBookNum, text);
			// If the book has fewer chapters than the requested span, nothing is printed rather
			// than a shorter range.
			if (chapterList.Count < 1 + lastChapter - firstChapter)
				return "";
			// The range is clamped so indexing stays inside the list. For example, with 5 chapters
			// and a request for 4 to 6, the span check already returns an empty string. Clamping
			// only takes effect when the count is enough but lastChapter lies past it.
			lastChapter = Math.Min(lastChapter, chapterList.Count);
			firstChapter = Math.Min(firstChapter, lastChapter);
			for (int ichapter = firstChapter - 1; ichapter <= lastChapter - 1; ichapter++)
				portion.Append(chapterList[ichapter]);
			return portion.ToString();
		}

		/// <summary>
		/// Get the text for the specified Scripture reference, if it has been changed,
		/// and hyphenate it, if necessary.
		/// </summary>
		///--------------------------------------------------------------------------------------
		private string GetChangedHyphenatedText(ScrText scrTextIn, VerseRef vref,
			int startChapter, int endChapter)
		{
			// A value of -1 for either chapter means the whole book.
			bool providedChapters = startChapter != -1 && endChapter != -1;
			// The text source is asked for all verses only when exactly one chapter is requested.
			bool includeAllVerses = providedChapters && startChapter == endChapter;

			string str = scrTextIn.GetText(vref, includeAllVerses, true);
			// We only need the portion of the book in the chapter range.
			if (providedChapters)
				str = GetSelectedPortion(str, vref.BookNum, startChapter, endChapter);

			List<UsfmToken> tokens = UsfmToken.Tokenize(scrTextIn.ScrStylesheet(vref.BookNum), str, false);

			List<UsfmToken> chapterTokens = new List<UsfmToken>();
			StringBuilder cleanedText = new StringBuilder();
			// A chapter is emitted only if some text token in it holds non-whitespace content.
			// Chapters that contain only markers are dropped.
			bool hasVerseContent = false;
			for (int i = 0; i < tokens.Count; i++)
			{
				UsfmToken token = tokens[i];
				if (token.Type == UsfmTokenType.Text && token.Text.Trim().Length > 0)
				{
					hasVerseContent = true;
				}
				else if (token.Type == UsfmTokenType.Chapter)
				{
					// This flushes the previous chapter's tokens. The chapter token that triggered
					// the flush becomes the first token of the next group.
					if (hasVerseContent)
						AppendChapterUsfm(cleanedText, chapterTokens, scrTextIn);
					hasVerseContent = false;
					chapterTokens.Clear();
				}
				else if (token.Type == UsfmTokenType.Book)
				{
					cleanedText.Append(token.ToUsfm(false, true));
					// keep the text following the book marker on the same line
					if (i < tokens.Count - 1 && tokens[i + 1].Type == UsfmTokenType.Text)
					{
						cleanedText.Append(tokens[i + 1].ToUsfm(false, true));
						i++;
					}

					// The book marker and its text are joined on one line, and any trailing space
					// is trimmed before the line break.
					if (cleanedText[cleanedText.Length - 1] == ' ')
						cleanedText.Length--;
					cleanedText.Append("\r\n");
					continue;
				}

				chapterTokens.Add(token);
			}

			// The last chapter has no following chapter marker to trigger its flush.
			if (hasVerseContent)
				AppendChapterUsfm(cleanedText, chapterTokens, scrTextIn);

			// Changes are applied before hyphenation, so replacement patterns see text without
			// soft hyphens.
			str = ApplyPrintDraftChangesFile(cleanedText.ToString());
			// Whitespace after a footnote or cross-reference caller is collapsed to a single
			// space.
			str = Regex.Replace(str, @"(\\[xf]\s+\S+)\s+", "$1 ");
			// Remark text up to the next backslash is removed from the printed draft.
			str = Regex.Replace(str, @"\\rem [^\\]*", "");
			if (hyphenate)
				str = CreateHyphenatedText(str, vref);
			return str;
		}

		private static void AppendChapterUsfm(StringBuilder usfm, List<UsfmToken> chapterTokens, ScrText scrText)
		{
			usfm.Append(
				UsfmToken.NormalizeTokenUsfm(chapterTokens, scrText, applyScrTextChanges: false));
		}

		#endregion
		/// <summary>
		/// Apply the regular expression string replacements listed in PrintDraftChanges.txt.
		/// </summary>
		private string ApplyPrintDraftChangesFile(string text)
		{
			if (doPrintDraftChanges)
			{
				// The changes file is read once per instance, and the same table is reused for
				// notes and sidebars projects. Those rules always come from the main project.
				if (changesTable == null)
				{
					// The default file is created before reading, so a first print writes a
					// starter file the user can edit. This happens only for users who are not
					// observers.
					MakeDefaultPrintDraftChangesFile();
					changesTable = draftChanges.ReadMap(scrText, "PrintDraftChanges.txt");
				}
					
				text = draftChanges.MapText(changesTable, text);
			}
			return text;
		}

		/// <summary>
		/// Write the PrintDraftChanges.txt file to the scrText if it doesn't already exist
		/// and if the user has permission to make edits
		/// </summary>
		private void MakeDefaultPrintDraftChangesFile()
		{
			if (scrText.FileManager.Exists("PrintDraftChanges.txt"))
				return;

			if (!scrText.Permissions.HaveRoleNotObserver)
				return;

			var defaultContentsPath = Path.Combine(ParatextInfo.BaseFolder, "FileMenu", "PrintDraftChanges.txt");
			var contents = RobustFile.ReadAllBytes(defaultContentsPath);

			scrText.FileManager.WriteAllBytes("PrintDraftChanges.txt", contents);
		}

		/// <summary>
		/// Hyphenate the text, if requested.
		/// </summary>
		private string CreateHyphenatedText(string text, VerseRef vref)
		{
			// The hyphenator is built once from the main project's word list, even when it is
			// hyphenating text from the notes or sidebars projects.
			if (draftHyphenator == null)
			{
				var cache = WordOccurrencesCache.Get(scrText);
				draftHyphenator = new HyphenationEngine(scrText,
					cache.GetOccurrences().Values.SelectMany(wo => wo.CaseForms).ToList());
			}

			return draftHyphenator.HyphenateUsfm(text, vref, draftHyphenator.SoftHyphenOut);
		}

		/// <summary>
		/// List fragments without a match in the other project and can't be printed according
		/// to the format of the main text in a list window.
		/// </summary>
		private void ListUnmatchedNotesAndSidebars(IEnumerable<SBFragment> unmatchedFragments, ScrText scrText)
		{
			List<VerseListItem> verses = new List<VerseListItem>();
			foreach (var frag in unmatchedFragments)
			{
				VerseListItem vli = new VerseListItem(frag.VerseRef, frag.Error, VerseListItemType.MergeResult);
				verses.Add(vli);
			}

			var theList = MainForm.Current.Windows.FindOrCreateListWindow(true);
			verses.Sort();
			theList.LoadMergeResults(new DefaultVerseListHandler(Localizer.Str("Mismatched footnotes and sidebars"), VerseListType.MergeResults), verses, scrText, firstMergeError);
			// Only the first list load of this instance gets the true flag. Later books are passed
			// false.
			firstMergeError = false;
		}

		/// <summary>
		/// Write the merged text of the specified book into the output scr text.
		/// </summary>
		///--------------------------------------------------------------------------------------
		private void WriteMergedTextAndNotes(VerseRef vrf, string mergedTextAndNotes)
		{
			string textName = scrText.Settings.MergedTextName;
			if (textName == "")
				return;

			ScrText outputText = ScrTextCollection.Find(textName, false, false);
			if (outputText == null)
				throw new ScrTextCollectionArgumentException(textName);
			// A book that cannot be written, or a lock that cannot be obtained, cancels the whole
			// print operation instead of skipping the book.
			if (!outputText.Writable(vrf.BookNum, 0))
				throw new ProgressCancelledException();
			WriteLock lockw = outputText.ObtainLock(vrf.BookNum, 0, null, false);
			if (lockw == null)
				throw new ProgressCancelledException();

			// Chapter 0 stands for the whole book. The lock is released before saving.
			outputText.PutText(vrf.BookNum, 0, true, mergedTextAndNotes, lockw);
			lockw.Release();
			outputText.Save();
		}
	}

	[Serializable]
	public class ScrTextCollectionArgumentException : ArgumentException
	{
		public ScrTextCollectionArgumentException(string scrTextName) : base($"{scrTextName}: {Localizer.Str("Missing!")}") { }
	}
}
