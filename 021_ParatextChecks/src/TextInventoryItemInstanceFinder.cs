using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;

namespace Paratext.Checks
{
	/// <summary>
	/// Collects every occurrence of one inventory item in the selected chapters, each with about 25
	/// characters of context on either side, stopping once a limit is reached.
	/// </summary>
	public class TextInventoryItemInstanceFinder
	{
		private readonly ScrText scrText;
		private readonly ChecksDataSource checksDataSource;
		private readonly ScriptureInventoryBase check;
		private readonly InventoryTextType textType;
		private readonly LocationFilter<TextInventoryItem> locationFilter;
		private string keyInFocus;
		private List<VerseListItem> instances;

		public TextInventoryItemInstanceFinder(ScrText scrText, ChecksDataSource checksDataSource,
			ScriptureInventoryBase check, InventoryTextType textType, LocationFilter<TextInventoryItem> locationFilter)
		{
			this.scrText = scrText;
			this.checksDataSource = checksDataSource;
			this.check = check;
			this.locationFilter = locationFilter;
			this.textType = textType;
		}

		/// <summary>
		/// Finds instances of the specified item convered betwen the selected chapters
		/// </summary>
		/// <param name="item">
		/// The item in the inventory
		/// </param>
		/// <param name="maxInstances">
		/// The maximum number of instances to find before returning
		/// </param>
		/// <param name="maxExceeded">
		/// Will get set to true if there are more instances than the specified maximum
		/// </param>
		/// <param name="earlyExit">
		/// A function that the find will call to query whether to abandon the find before completing
		/// </param>
		/// <param name="earlyUpdate">
		/// An action that will be called periodically with the list of the instances found so far
		/// </param>
		/// <returns>
		/// A list of verses where the specified item was found
		/// </returns>
		public List<VerseListItem> Find(TextInventoryItem item, int maxInstances, out bool maxExceeded,
			Func<bool> earlyExit, Action<List<VerseListItem>> earlyUpdate)
		{
			if (earlyExit == null)
				throw new ArgumentNullException("earlyExit");
			if (earlyUpdate == null)
				throw new ArgumentNullException("earlyUpdate");
			instances = new List<VerseListItem>();
			maxExceeded = false;
			int lastUpdate = -1;
			// With marker combinations the search key is left empty, so every marker reference
			// comes back and is matched against the combined text further down.
			var fUsingMarkerCombinations = (check is MarkerCheck) && checksDataSource.MarkerShowCombinations;
			if (fUsingMarkerCombinations)
				keyInFocus = "";
			else
				keyInFocus = item.Text;
			foreach (var selectedChapter in checksDataSource.SelectedPassageSet.SelectedChapters.Where(
				sc => item.ContainsChapter(sc)))
			{
				if (earlyExit())
					return instances;

				// Loads the chapter into checksDataSource.TextTokens, which GetReferences reads
				// next, so this call must come before the token loop.
				checksDataSource.GetText(selectedChapter.BookNum, selectedChapter.ChapterNum, check.NeededFormat);

				// If we are showing combinations of markers, then as we proceed
				// we will want to remember the inventory text of the prior reference
				// to use in forming the specific inventory string value to search for.
				string sPredText = null;

				// Loop through the tokens
				foreach (var tts in check.GetReferences(checksDataSource.TextTokens, keyInFocus))
				{
					if (earlyExit())
						break;
					if (!locationFilter.AcceptReference(tts.Token.VerseRef))
						continue;
					if (!IsSelectedTextType(tts))
						continue;
					string sInventoryText = tts.InventoryText;
					// If we have a predecessor, then concatenate it.
					if (fUsingMarkerCombinations && sPredText != null)
					{
						// The current marker text comes first, then the preceding one, so "q2"
						// after "p" forms "q2 p".
						sInventoryText = sInventoryText + " " + sPredText;
					}

					if (sInventoryText == item.Text)
					{
						RecordInstance(tts);
						int instanceCount = instances.Count;
						// A maxInstances of zero or less means no limit. maxExceeded is set as
						// soon as the count reaches the limit, even if nothing more would have
						// matched.
						if (instanceCount >= maxInstances && maxInstances > 0)
						{
							maxExceeded = true;
							break;
						}
						// Update interface every increment of 50 items found
						if (instanceCount > 0)
						{
							// The UI is updated for each of the first 49 hits, then once every 50
							// (at 50, 100, 150 and so on); lastUpdate holds the last multiple of
							// 50 reported.
							if (instanceCount < 50 || (instanceCount / 50) > lastUpdate)
							{
								lastUpdate = instanceCount / 50;
								earlyUpdate(instances);
							}
						}
					}
					// Set for every accepted token, matched or not, so the next token pairs with
					// the one just before it. Filtered tokens do not change it.
					sPredText = tts.InventoryText;
				}
				// Stops the chapter loop too, because the inner break only leaves the token loop.
				if (instances.Count >= maxInstances && maxInstances > 0)
					break;
			}
			return instances;
		}

		private void RecordInstance(TextTokenSubstring tts)
		{
			var tok = (ParatextTextToken)tts.Token;
			string before = FindContextStringStart(tok, tts.Offset);
			string match = tok.Text.Substring(tts.Offset, tts.Length);
			if (check is UncapitalizedStylesCheck)
			{
				// Prepend a dummy empty marker as context
				match = @" \" + keyInFocus + " " + match;
			}

			string after;
			// A zero-length marker match at a paragraph start has no text of its own, so the
			// trailing context begins 25 characters in and passes the first boundary it meets.
			if ((check is MarkerCheck) && tok.IsParagraphStart && tts.Length == 0)
				after = FindContextStringEnd(tok, (tts.Offset + 25), true);
			else
				after = FindContextStringEnd(tok, tts.Offset + tts.Length, false);

			string prepurposeText = checksDataSource.ScrText.Language.EmphasizeMiddleString(before, match, after);

			// Position within the verse: the token's offset in the verse plus the match offset in
			// the token.
			int startPos = tok.VerseOffset + tts.Offset;
			var newItem = new VerseListItem(
				new ScriptureSelection(tok.VerseRef, match, startPos),
				prepurposeText, VerseListItemType.Select);
			instances.Add(newItem);
		}

		/// <summary>
		/// Walks backwards, across earlier tokens if needed, and stops at the first whitespace once
		/// 25 characters are gathered, so words are never cut. It also stops at a paragraph start,
		/// a footnote or study Bible addition, or a change to or from NoVerse text.
		/// </summary>
		private static string FindContextStringStart(ParatextTextToken tok, int tokStart)
		{
			int i = tokStart;
			StringBuilder start = new StringBuilder();
			while (true)
			{
				// A loop rather than an if, because a previous token may be empty and then i stays
				// zero.
				while (i == 0)
				{
					if (tok.IsParagraphStart)
						return start.ToString();
					ParatextTextToken match = tok;
					tok = tok.PrevToken;
					if (tok == null)
						return start.ToString();
					if (tok.TextType == TextType.Footnote || tok.TextType == TextType.StudyBibleAdditions ||
						(tok.TextType == TextType.NoVerse && match.TextType != TextType.NoVerse) ||
						(match.TextType == TextType.NoVerse && tok.TextType != TextType.NoVerse))
					{
						// Footnote or cross reference - stop at beginning of it.
						return start.ToString();
					}
					i = tok.Text.Length;
				}
				char ch = tok.Text[i - 1];
				if (Char.IsWhiteSpace(ch) && start.Length >= 25)
					break;
				start.Insert(0, ch);
				i--;
			}
			return start.ToString();
		}

		private bool IsSelectedTextType(TextTokenSubstring tts)
		{
			switch (textType)
			{
				case InventoryTextType.AllText:
					return true;
				case InventoryTextType.VerseText:
					return (tts.Token.TextType == TextType.VerseText);
				case InventoryTextType.NonVerseText:
					return (tts.Token.TextType != TextType.VerseText && !tts.Token.IsStudyBibleContent);
				case InventoryTextType.RegularContent:
					return (!tts.Token.IsStudyBibleContent);
				case InventoryTextType.StudyBibleContent:
					return (tts.Token.IsStudyBibleContent);
				default:
					throw new ArgumentOutOfRangeException("textType", textType, null);
			}
		}

		/// <summary>
		/// Mirrors FindContextStringStart going forward. When skipFirstEnd is set, the first
		/// footnote or NoVerse boundary is passed over instead of ending the context.
		/// </summary>
		private static string FindContextStringEnd(ParatextTextToken tok, int tokEnd, bool skipFirstEnd)
		{
			int i = tokEnd;
			var end = new StringBuilder();
			if (tok.TextType == TextType.Footnote)
			{
				// At end of footnote - add a space
				end.Append(" ");
			}
			while (true)
			{
				while (i >= tok.Text.Length)
				{
					ParatextTextToken match = tok;
					tok = tok.NextToken;
					if (tok == null)
						return end.ToString();
					if (tok.IsParagraphStart)
						return end.ToString();
					if (tok.TextType == TextType.Footnote || tok.TextType == TextType.StudyBibleAdditions ||
						(tok.TextType == TextType.NoVerse && match.TextType != TextType.NoVerse) ||
						(match.TextType == TextType.NoVerse && tok.TextType != TextType.NoVerse))
					{
						// Footnote or cross reference - stop at beginning of it.
						if (skipFirstEnd)
							skipFirstEnd = false;
						else // for MarkerCheck at Para start we must ignore the first end
							return end.ToString();
					}
					else
						i = 0;
				}
				char ch = tok.Text[i];
				if (Char.IsWhiteSpace(ch) && end.Length >= 25)
					break;
				end.Append(ch);
				i++;
			}
			return end.ToString();
		}
	}
}
