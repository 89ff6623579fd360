/*
 * Finds where a text inventory item occurs in the selected chapters and turns each occurrence into
 * a verse list entry that shows some surrounding context. Find loads each chapter into the checks
 * data source and asks the check for candidate substrings. It keeps those that pass the location
 * filter and the text type, then records matches through RecordInstance. RecordInstance builds the
 * context with FindContextStringStart and FindContextStringEnd, which read across neighbouring
 * tokens of the same paragraph. The keyInFocus and instances fields are reset by each Find and
 * read by RecordInstance, so overlapping Find calls on one finder would share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using PtxUtils;
using NetLoc;
using Paratext.Data.Languages;
using SIL.Scripture;

namespace Paratext.Checking
{
	public class TextInventoryItemInstanceFinder
	{
		private readonly ScrText scrText;
		private readonly ChecksDataSource checksDataSource;
		private readonly ScriptureInventoryBase check;
		private readonly InventoryTextType textType;
		private readonly LocationFilter<TextInventoryItem> locationFilter;

		private string keyInFocus;
		private List<VerseListItem> instances;
		
		public TextInventoryItemInstanceFinder(ScrText scrText, ChecksDataSource checksDataSource, ScriptureInventoryBase check, InventoryTextType textType, LocationFilter<TextInventoryItem> locationFilter)
		{
			this.scrText = scrText;
			this.checksDataSource = checksDataSource;
			this.check = check;
			this.locationFilter = locationFilter;
			this.textType = textType;
		}

		/// <summary>
		/// Returns the matches found so far when earlyExit turns true. A maxInstances of zero or
		/// less means no limit. earlyUpdate receives the live list, not a copy.
		/// </summary>
		public List<VerseListItem> Find(TextInventoryItem item, int maxInstances, out bool maxExceeded, Func<bool> earlyExit, Action<List<VerseListItem>> earlyUpdate)
		{
			if (earlyExit == null)
				throw new ArgumentNullException("earlyExit");
			if (earlyUpdate == null)
				throw new ArgumentNullException("earlyUpdate");

			instances = new List<VerseListItem>();
			maxExceeded = false;
			int lastVerseRefEarlyUpdate = -1;

			// With marker combinations the key is empty, so the check returns every marker. Each
			// inventory is then joined with the one before it: "v" after "p" gives "v p", which is
			// compared with the item text.
			var showCombinations = check is MarkerCheck && checksDataSource.MarkerShowCombinations;
			if (showCombinations)
				keyInFocus = "";
			else
				keyInFocus = item.Text;

			foreach (var selCh in checksDataSource.SelectedPassageSet.SelectedChapters.Where((sc) => item.ContainsChapter(sc)))
			{
				if (earlyExit())
					return instances;
				checksDataSource.GetText(selCh.BookNum, selCh.ChapterNum, check.NeededFormat);
				string prevInventory = null;
				foreach (var textTokenSubstring in check.GetReferences(checksDataSource.TextTokens, keyInFocus))
				{
					// This break only leaves the chapter; the next chapter's earlyExit check then
					// returns.
					if (earlyExit())
						break;
					if (locationFilter.AcceptReference(textTokenSubstring.Token.VerseRef)
						&& IsSelectedTextType(textTokenSubstring))
					{
						string inventory = textTokenSubstring.InventoryText;
						if (showCombinations && prevInventory != null)
							inventory = inventory + " " + prevInventory;
						if (inventory == item.Text)
						{
							RecordInstance(textTokenSubstring);
							int instancesCount = instances.Count;
							// maxExceeded is set as soon as the count reaches maxInstances, even
							// when no further match exists.
							if (instancesCount >= maxInstances && maxInstances > 0)
							{
								maxExceeded = true;
								break;
							}
							if (instancesCount > 0)
							{
								// Updates are sent for each of the first 49 matches, then once per
								// 50. At counts 1 to 49 the last bucket is 0, so 50 gives 1 > 0,
								// 51 to 99 give nothing and 100 gives 2 > 1.
								if (instancesCount < 50 || instancesCount / 50 > lastVerseRefEarlyUpdate)
								{
									lastVerseRefEarlyUpdate = instancesCount / 50;
									earlyUpdate(instances);
								}
							}
						}
						// Only accepted substrings become the previous inventory, so filtered ones
						// never form combinations.
						prevInventory = textTokenSubstring.InventoryText;
					}
				}

				if (instances.Count >= maxInstances && maxInstances > 0)
					break;
			}
			return instances;
		}

		private void RecordInstance(TextTokenSubstring tts)
		{
			ParatextTextToken tok = (ParatextTextToken) tts.Token;
			string before = FindContextStringStart(tok, tts.Offset);
			string selectionText = tok.Text.Substring(tts.Offset, tts.Length);
			// The selection is prefixed with a backslash and keyInFocus.
			if (check is UncapitalizedStylesCheck)
				selectionText = " \\" + keyInFocus + " " + selectionText;
			string after;
			// For an empty match at a marker check's paragraph start, the following context starts
			// 25 characters into the token and passes over the first boundary.
			if (check is MarkerCheck && tok.IsParagraphStart && tts.Length == 0)
				after = FindContextStringEnd(tok, tts.Offset + 25, true);
			else
				after = FindContextStringEnd(tok, tts.Offset + tts.Length, false);
			string display = checksDataSource.ScrText.Language.EmphasizeMiddleString(before, selectionText, after);
			int posInVerse = tok.VerseOffset + tts.Offset;
			var scriptureSelection = new ScriptureSelection(tok.VerseRef, selectionText, posInVerse);
			var vli = new VerseListItem(scriptureSelection, display, VerseListItemType.Normal);
			instances.Add(vli);
		}

		/// <summary>
		/// Collects characters backwards until at least 25 are gathered and whitespace is met; that
		/// whitespace is left out. It moves into earlier tokens unless the paragraph starts here,
		/// or the earlier token is missing, a verse or chapter number, or across a note boundary.
		/// </summary>
		private static string FindContextStringStart(ParatextTextToken tok, int tokStart)
		{
			int i = tokStart;
			StringBuilder bld = new StringBuilder();
			while (true)
			{
				while (i > 0)
				{
					char ch = tok.Text[i - 1];
					if (Char.IsWhiteSpace(ch) && bld.Length >= 25)
						return bld.ToString();
					bld.Insert(0, ch);
					i--;
				}
				if (tok.IsParagraphStart)
					break;
				ParatextTextToken next = tok;
				tok = (ParatextTextToken)tok.PrevToken;
				if (tok == null || tok.TextType == TextType.VerseNumber ||
					tok.TextType == TextType.ChapterNumber ||
					((tok.TextType == TextType.NoteText) != (next.TextType == TextType.NoteText)))
				{
					break;
				}
				i = tok.Text.Length;
			}

			return bld.ToString();
		}

		private bool IsSelectedTextType(TextTokenSubstring tts)
		{
			switch (textType)
			{
				case InventoryTextType.AllText:
					return true;
				case InventoryTextType.VerseText:
					return tts.Token.TextType == TextType.VerseText;
				case InventoryTextType.NonVerseText:
					// Non-verse text leaves out study Bible content as well.
					return tts.Token.TextType != TextType.VerseText && !tts.Token.IsStudyBibleContent;
				case InventoryTextType.RegularContent:
					return !tts.Token.IsStudyBibleContent;
				case InventoryTextType.StudyBibleContent:
					return tts.Token.IsStudyBibleContent;
				default:
					throw new ArgumentOutOfRangeException("textType", textType, null);
			}
		}

		/// <summary>
		/// The mirror of FindContextStringStart, reading forward. A paragraph start ends the
		/// context even when skipFirstEnd is set.
		/// </summary>
		private static string FindContextStringEnd(ParatextTextToken tok, int tokEnd, bool skipFirstEnd)
		{
			int i = tokEnd;
			StringBuilder bld = new StringBuilder();

			if (tok.TextType == TextType.VerseNumber)
				bld.Append(" ");
			while (true)
			{
				while (i < tok.Text.Length)
				{
					char ch = tok.Text[i];
					if (Char.IsWhiteSpace(ch) && bld.Length >= 25)
						return bld.ToString();
					bld.Append(ch);
					i++;
				}
				ParatextTextToken prev = tok;
				tok = (ParatextTextToken)tok.NextToken;
				if (tok == null || tok.IsParagraphStart)
					break;
				if (tok.TextType == TextType.VerseNumber ||
					tok.TextType == TextType.ChapterNumber ||
					((tok.TextType == TextType.NoteText) != (prev.TextType == TextType.NoteText)))
				{
					// Lets the first verse, chapter or note boundary pass instead of ending the
					// context.
					if (skipFirstEnd)
						skipFirstEnd = false;
					else
						break;
				}
				else
					i = 0;
			}
			return bld.ToString();
		}
	}
}
