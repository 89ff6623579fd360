using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data.Filters;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Data.Find
{
	/// <summary>
	/// Finds and replaces text in the books of a project. Each book is read verse by verse; a search looks in the
	/// verse's USFM, or (ignoring markers) in its text alone, of the kinds of text the options allow. A search text
	/// starting with "regex:" is a regular expression.
	/// </summary>
	public class FindReplaceInFiles : FindReplaceSource
	{
		private const string regexPrefix = "regex:";
		private const int contextLength = 40;

		public FindReplaceInFiles(ScrText scrText, bool useSpecification, bool includeStudyBibleAdditions)
			: base(scrText)
		{
		}

		public override int DoFind(string findText, SelectedPassages passages, FindReplaceOptions options, bool showInContext,
			List<VerseListItem> items)
		{
			var matcher = new Matcher(findText, options, false, scrText.CharacterCategorizer);
			int found = 0;
			foreach (VerseSearchText verse in GetVerseTexts(passages, options))
			{
				foreach (FoundText match in matcher.Matches(verse.SearchText))
				{
					items.Add(CreateItem(verse, match, showInContext));
					found++;
				}
			}
			return found;
		}

		public override int DoFind(string findText1, string findText2, string findText3, string findText4, string findText5,
			string findText6, SelectedPassages passages, FindReplaceOptions options, bool showInContext, List<VerseListItem> items)
		{
			List<Matcher> group1 = CreateMatchers(options, findText1, findText2, findText3);
			List<Matcher> group2 = CreateMatchers(options, findText4, findText5, findText6);
			int found = 0;
			foreach (VerseSearchText verse in GetVerseTexts(passages, options))
			{
				FoundText first = FirstMatchOfAll(group1, verse.SearchText) ?? FirstMatchOfAll(group2, verse.SearchText);
				if (first == null)
					continue;
				items.Add(CreateItem(verse, first, showInContext));
				found++;
			}
			return found;
		}

		public override int DoReplace(string findText, string replaceText, FindReplaceOptions options, SelectedPassages passages,
			bool isRegex, bool showProgress, bool suspendNotifications)
		{
			return DoReplaceOperation(scrText, findText, replaceText, options, isRegex, passages, showProgress, suspendNotifications);
		}

		/// <summary>
		/// Replaces each match of the text in the chapters of the passages (books that may be written), and writes the books that
		/// changed. Returns the number of replacements.
		/// </summary>
		/// <param name="isRegex">the find text is a regular expression (also without "regex:" before it)</param>
		/// <param name="showProgress">show the progress book by book</param>
		/// <param name="suspendNotifications">tell those listening for changes once, after all books are written</param>
		public static int DoReplaceOperation(ScrText scrText, string findText, string replaceText, FindReplaceOptions options,
			bool isRegex, SelectedPassages passages, bool showProgress, bool suspendNotifications)
		{
			var matcher = new Matcher(findText, options, isRegex, scrText.CharacterCategorizer);
			var books = passages.BooksWithSelection.Where(b => scrText.BookPresent(b) &&
				(scrText.Writable(b) || options.AdminRunWithEditPermissions && !scrText.IsResourceProject)).ToList();
			int replaced = 0;
			IProgressSession progress = showProgress ? Progress.Mgr.StartTask(0, books.Count) : null;
			if (suspendNotifications)
				scrText.SuspendNotifications();
			try
			{
				foreach (int bookNum in books)
				{
					string oldText = scrText.GetText(bookNum);
					int count = 0;
					string newText = options.IgnoreUsfmMarkers
						? ReplaceInText(scrText, bookNum, oldText, matcher, replaceText, options, passages, ref count)
						: ReplaceInChapters(scrText, bookNum, oldText, matcher, replaceText, passages, ref count);
					if (count > 0)
					{
						scrText.PutText(bookNum, 0, false, newText, null);
						replaced += count;
					}
					progress?.Incr();
				}
			}
			finally
			{
				if (suspendNotifications)
					scrText.ResumeNotifications();
				progress?.Dispose();
			}
			return replaced;
		}

		/// <summary>
		/// The text of each verse of a book's USFM: the verse's USFM, or its text alone when markers are ignored
		/// </summary>
		public IEnumerable<VerseSearchText> GetVerseText(string bookId, string usfm, bool ignoreUsfmMarkers)
		{
			int bookNum = Canon.BookIdToNumber(bookId);
			var options = new FindReplaceOptions { IgnoreUsfmMarkers = ignoreUsfmMarkers };
			return ReadVerses(scrText, bookNum, usfm, options);
		}

		private IEnumerable<VerseSearchText> GetVerseTexts(SelectedPassages passages, FindReplaceOptions options)
		{
			foreach (int bookNum in passages.BooksWithSelection.Where(scrText.BookPresent))
			{
				foreach (VerseSearchText verse in ReadVerses(scrText, bookNum, GetBookText(bookNum), options))
				{
					if (passages.IsChapterSelected(verse.VerseRef))
						yield return verse;
				}
			}
		}

		/// <summary>The USFM of the book searched</summary>
		protected virtual string GetBookText(int bookNum)
		{
			return scrText.GetText(bookNum);
		}

		private static VerseListItem CreateItem(VerseSearchText verse, FoundText match, bool showInContext)
		{
			var selection = new ScriptureSelection(verse.VerseRef.Clone(), match.Value, verse.UsfmOffset(match.Index));
			if (showInContext)
			{
				int start = Math.Max(0, match.Index - contextLength);
				int end = Math.Min(verse.SearchText.Length, match.Index + match.Length + contextLength);
				selection.ContextBefore = verse.SearchText.Substring(start, match.Index - start);
				selection.ContextAfter = verse.SearchText.Substring(match.Index + match.Length, end - match.Index - match.Length);
			}
			return new VerseListItem(selection, "", VerseListItemType.Normal);
		}

		private List<Matcher> CreateMatchers(FindReplaceOptions options, params string[] findTexts)
		{
			return findTexts.Where(t => !string.IsNullOrEmpty(t))
				.Select(t => new Matcher(t, options, false, scrText.CharacterCategorizer)).ToList();
		}

		/// <summary>The first match of the first matcher when every matcher matches the text; null otherwise</summary>
		private static FoundText FirstMatchOfAll(List<Matcher> matchers, string text)
		{
			if (matchers.Count == 0)
				return null;
			var firstMatches = matchers.Select(m => m.Matches(text).FirstOrDefault()).ToList();
			return firstMatches.All(m => m != null) ? firstMatches[0] : null;
		}

		/// <summary>Whether the text the parser is at is searched, given the options</summary>
		private static bool InScope(UsfmParserState state, FindReplaceOptions options)
		{
			if (options.MatchOnlyInPublishableText && !state.IsPublishable)
				return false;
			switch (options.MatchOnlyIn)
			{
				case MatchInOption.VerseText:
					return state.IsVerseText;
				case MatchInOption.ExtendedNotes:
				case MatchInOption.IntroductionsSidebars:
				case MatchInOption.AdvanceableContent:
					return state.InStudyBibleContent;
				default:
					return true;
			}
		}

		private static IEnumerable<VerseSearchText> ReadVerses(ScrText scrText, int bookNum, string usfm, FindReplaceOptions options)
		{
			ScrStylesheet stylesheet = scrText.ScrStylesheet(bookNum);
			var parser = new UsfmParser(stylesheet, UsfmToken.Tokenize(stylesheet, usfm),
				new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));
			VerseSearchText verse = null;
			while (parser.ProcessToken())
			{
				UsfmParserState state = parser.State;
				if (verse == null || !state.VerseRef.Equals(verse.VerseRef) || state.VerseOffset == 0 && verse.UsfmLength > 0)
				{
					if (verse != null)
						yield return verse;
					verse = new VerseSearchText(state.VerseRef.Clone(), options.IgnoreUsfmMarkers);
				}
				UsfmToken token = parser.Token;
				verse.Add(token.ToUsfm(false, true), token.Type == UsfmTokenType.Text && InScope(state, options));
			}
			if (verse != null)
				yield return verse;
		}

		/// <summary>Replaces the matches within the book's USFM (markers too), in the chapters selected</summary>
		private static string ReplaceInChapters(ScrText scrText, int bookNum, string usfm, Matcher matcher, string replaceText,
			SelectedPassages passages, ref int count)
		{
			if (passages.CombinedPassages.Any(p => p.BookNum == bookNum && p.IsWholeBook))
				return matcher.Replace(usfm, replaceText, ref count);
			List<string> chapters = ScrText.SplitIntoChapters(scrText.Name, bookNum, usfm);
			for (int i = 0; i < chapters.Count; i++)
			{
				if (passages.IsChapterSelected(new VerseRef(bookNum, i + 1, 0, scrText.Settings.Versification)))
					chapters[i] = matcher.Replace(chapters[i], replaceText, ref count);
			}
			return string.Concat(chapters);
		}

		/// <summary>Replaces the matches within the text (not the markers) of the book's USFM, in the chapters selected</summary>
		private static string ReplaceInText(ScrText scrText, int bookNum, string usfm, Matcher matcher, string replaceText,
			FindReplaceOptions options, SelectedPassages passages, ref int count)
		{
			ScrStylesheet stylesheet = scrText.ScrStylesheet(bookNum);
			List<UsfmToken> tokens = UsfmToken.Tokenize(stylesheet, usfm);
			var parser = new UsfmParser(stylesheet, tokens, new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));
			int before = count;
			while (parser.ProcessToken())
			{
				UsfmToken token = parser.Token;
				if (token.Type == UsfmTokenType.Text && token.Text != null && InScope(parser.State, options) &&
					passages.IsChapterSelected(parser.State.VerseRef))
					token.Text = matcher.Replace(token.Text, replaceText, ref count);
			}
			return count == before ? usfm : UsfmToken.ToUsfm(tokens) + "\r\n";
		}

		/// <summary>Text found: where it starts in the text searched, its length and the text itself</summary>
		internal sealed class FoundText
		{
			public FoundText(string text, int index, int length)
			{
				Index = index;
				Length = length;
				Value = text.Substring(index, length);
			}

			public int Index { get; }

			public int Length { get; }

			public string Value { get; }
		}

		/// <summary>
		/// Matches a search text in text the way the options say: case, diacritics, white space and word boundaries.
		/// </summary>
		internal sealed class Matcher
		{
			private readonly Regex regex;
			private readonly FindReplaceOptions options;
			private readonly CharacterCategorizer categorizer;
			private readonly bool ignoreDiacritics;

			public Matcher(string findText, FindReplaceOptions options, bool isRegex, CharacterCategorizer categorizer)
			{
				this.options = options;
				this.categorizer = categorizer;
				RegexOptions regexOptions = options.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
				string pattern;
				if (isRegex || findText.StartsWith(regexPrefix, StringComparison.Ordinal))
				{
					pattern = isRegex ? findText : findText.Substring(regexPrefix.Length);
				}
				else
				{
					ignoreDiacritics = options.IgnoreDiacritics;
					var builder = new StringBuilder();
					string text = ignoreDiacritics ? RemoveDiacritics(findText) : findText;
					for (int i = 0; i < text.Length; i++)
					{
						if (options.IgnoreWhitespaceDifferences && char.IsWhiteSpace(text[i]))
						{
							while (i + 1 < text.Length && char.IsWhiteSpace(text[i + 1]))
								i++;
							builder.Append(@"\s+");
							continue;
						}
						builder.Append(Regex.Escape(text[i].ToString()));
						if (ignoreDiacritics)
							builder.Append(@"\p{M}*");
					}
					pattern = builder.ToString();
				}
				try
				{
					regex = new Regex(pattern, regexOptions);
				}
				catch (ArgumentException e)
				{
					throw new SearchRegexInvalidException(pattern, e);
				}
			}

			/// <summary>The matches in the text (positions and values are those of the text as given)</summary>
			public IEnumerable<FoundText> Matches(string text)
			{
				if (!ignoreDiacritics)
				{
					return regex.Matches(text).Cast<Match>().Where(m => m.Length > 0 && AtWordBoundaries(text, m.Index, m.Length))
						.Select(m => new FoundText(text, m.Index, m.Length)).ToList();
				}

				// Letters are searched in their decomposed form, so a letter with diacritics matches the bare letter
				var decomposed = new StringBuilder();
				var map = new List<int>();
				for (int i = 0; i < text.Length; i++)
				{
					string part = text[i].ToString().Normalize(NormalizationForm.FormD);
					decomposed.Append(part);
					map.AddRange(Enumerable.Repeat(i, part.Length));
				}
				map.Add(text.Length);
				var matches = new List<FoundText>();
				foreach (Match m in regex.Matches(decomposed.ToString()))
				{
					int start = map[m.Index];
					int end = map[m.Index + m.Length];
					if (end > start && AtWordBoundaries(text, start, end - start))
						matches.Add(new FoundText(text, start, end - start));
				}
				return matches;
			}

			/// <summary>The text with each match replaced; adds the number of replacements to count</summary>
			public string Replace(string text, string replaceText, ref int count)
			{
				var matches = Matches(text).ToList();
				if (matches.Count == 0)
					return text;
				var result = new StringBuilder();
				int last = 0;
				foreach (FoundText m in matches)
				{
					result.Append(text, last, m.Index - last).Append(replaceText);
					last = m.Index + m.Length;
				}
				count += matches.Count;
				return result.Append(text, last, text.Length - last).ToString();
			}

			private bool AtWordBoundaries(string text, int start, int length)
			{
				if (options.MatchAtBeginningOfWord && start > 0 && categorizer.IsWordFormingCharacter(text[start - 1]))
					return false;
				int end = start + length;
				return !options.MatchAtEndOfWord || end >= text.Length || !categorizer.IsWordFormingCharacter(text[end]);
			}

			private static string RemoveDiacritics(string text)
			{
				return new string(text.Normalize(NormalizationForm.FormD)
					.Where(c => char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark &&
						char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.SpacingCombiningMark &&
						char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.EnclosingMark).ToArray());
			}
		}
	}
}
