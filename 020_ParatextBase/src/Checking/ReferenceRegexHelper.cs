using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;

namespace Paratext.Base.Checking
{
	/// <summary>
	/// Some helpers for creating a regular expression that will match all references based on the versification
	/// and recognized book names.
	/// </summary>
	public sealed class ReferenceRegexHelper
	{
		/// <summary>
		/// Character-class body without a leading bracket, so it can be placed inside a larger
		/// class. The "-[|]" is .NET class subtraction and keeps the vertical bar out of the set.
		/// </summary>
		private const string punctWithoutVbar = @"\p{P}\p{S}-[|]";
		private const string allPunct = @"\p{P}\p{S}";
		private const string xoFinal = @":?\s*";

		/// <summary>
		/// Shared regex to identify "punctuation" characters in a book name.
		/// </summary>
		private static readonly Regex punctuationRegex = new Regex("[" + punctWithoutVbar + "]", RegexOptions.Compiled);

		/// <summary> A <see cref="Regex"/> that matches a string made up only of whitespace and punctuation </summary>
		public static readonly Regex punctuationOrWhiteSpaceRegex = new Regex($"^[\\s{punctWithoutVbar}]*$", RegexOptions.Compiled);

		/// <summary>
		/// Maps scriptures to their regex helper instances
		/// </summary>
		private static readonly WeakMRUCache<HexId, ReferenceRegexHelper> cache = new(3);

		private readonly string extraRegex;
		private readonly string versesRegex;
		private readonly string fullReferenceRegex;
		private readonly string originReferenceRegex;
		private readonly ScrText scrText;
		private readonly Dictionary<BookNameSource, Regex> sourceToReferenceRegex = new();
		private readonly Dictionary<BookNameSource, Regex> sourceToOriginRegex = new();
		private Regex majorRefDividerRegex;
		private readonly object majorRefSyncObj = new();

		static ReferenceRegexHelper()
		{
			WriteLockManager.Default.AddPriorityChangeListener(ChangeListener, false, WriteScope.AllProjects(), WriteLockManager.ListenerScopeTypes.None, 10, false);
		}

		private ReferenceRegexHelper(ScrText scrText)
		{
			this.scrText = scrText;
			var settings = scrText.Settings;

			extraRegex = CreateExtraRegexPattern(scrText, false);
			versesRegex = scrText.Language.VerseRegexPattern;

			var chapRangeSeparators = string.Join(@"|", settings.ChapterRangeSeparatorList.Select(Regex.Escape));
			var notExtraMaterial = $"(?!{GetExtraMaterial(scrText, true)})";

			// BOOK_NAMES is a placeholder that ReferenceRegex and OriginRegex later replace with
			// the escaped book names for one name source. The second branch accepts any run of
			// non-digit, non-punctuation characters with optional leading digits, but stops before
			// extra material.
			var bookRegex = $"{NegativeLookaheadForAlphaSeparators(scrText)}BOOK_NAMES|\\d*(({notExtraMaterial}\\s*[^\\d\\s{allPunct}])+)";
			// Separator between book and chapter: optional punctuation runs that never begin a
			// chapter range separator, so a range such as "3-4" is not eaten as a book/chapter
			// gap.
			var sepAndSpace = $@"\s*((?!{chapRangeSeparators})[{punctWithoutVbar}])*\s*";

			var chapterValidRegex =
					$@"\d+({notExtraMaterial}[^\d\s{allPunct}{string.Join("", AllNonPuncuationSeparators(scrText).Select(Regex.Escape))}])*";
			// Verse range and sequence separators that are also chapter range separators are
			// dropped here, so they remain free to split major references in fullReferenceRegex.
			var verseSeparatorRegex = string.Join("|",
					settings.VerseRangeSeparatorList.Concat(settings.VerseSequenceSeparatorList).Distinct()
							.Where(s => !settings.ChapterRangeSeparatorList.Contains(s)).Select(Regex.Escape))
				+ "|" + sepAndSpace;

			var chapterRegex = $@"\d+({notExtraMaterial}[^\d\s{allPunct}])*";

			var verseRegex = $@"(?<vSep>)(?<verse2>)(?<verse1>{chapterValidRegex})((?<vSep>{verseSeparatorRegex})(?<verse2>{chapterValidRegex}))*";

			// The reference is built from named groups because the Regex is created with
			// ExplicitCapture, so only named groups capture.
			var referenceRegex =
				$@"(?<wholeRef>(?<extra1>{extraRegex})(?<book>{bookRegex})?((?<bookChapSep>{sepAndSpace})(?<chap>{chapterRegex})((?<chapVersSep>{Regex.Escape(settings.ChapterVerseSeparator)}|{sepAndSpace}){verseRegex})?)?(?<extra2>{ CreateExtraRegexPattern(scrText, true)}))";

			// One or more references joined by chapter range separators, with optional trailing
			// separator punctuation at end of input captured as "final".
			fullReferenceRegex = $@"{referenceRegex}((?<majorRangeSep>\s*{chapRangeSeparators}\s*){referenceRegex})*(?<final>({sepAndSpace}$)?)";

			var segmentRegex = scrText.Language.VerseSegRegexPattern;
			if (string.IsNullOrEmpty(segmentRegex))
			{
				originReferenceRegex = fullReferenceRegex + xoFinal;
			}
			else
			{
				var seg = $"(?<seg>{segmentRegex})";
				var segmentFirst = $"{seg}{xoFinal}";
				// When the language defines verse segments, the origin text may be a segment
				// alone, or a full reference optionally followed by a segment.
				originReferenceRegex = $"{segmentFirst}|{fullReferenceRegex}{xoFinal}({seg})?";
			}
		}

		public static ReferenceRegexHelper Get(ScrText scrText)
		{
			// Helpers are cached per project Guid. The cache holds at most 3 entries and is
			// cleared by ChangeListener whenever project files change.
			return cache.Get(scrText.Guid, scr => new ReferenceRegexHelper(scrText));
		}

		public static void ClearCache(ScrText scrText)
		{
			cache.RemoveKey(scrText.Guid);
		}

		/// <summary>
		/// Gets a <see cref="Regex"/> that will match any reference based on the recognized book names.
		/// This includes references that are not correct for this project.
		/// </summary>
		/// <param name="nameSource"></param>
		/// <returns>Reference regex</returns>
		public Regex ReferenceRegex(BookNameSource nameSource)
		{
			Regex r;
			lock (sourceToReferenceRegex)
			{
				if (sourceToReferenceRegex.TryGetValue(nameSource, out r))
					return r;

				const string book = "BOOK_NAMES";
				var bookNames = scrText.BookNames.GetBookNames(nameSource).Where(ShouldIncludeBookNameExplicitly).Select(Regex.Escape);
				var bookNamesRegex = string.Join("|", bookNames);
				// With no names the placeholder is removed together with its following "|".
				// Otherwise an empty alternative would let the book group match the empty string.
				var searchString = bookNamesRegex.Length > 0 ? book : $@"{book}|";
				r = CreateRegex(fullReferenceRegex.Replace(searchString, bookNamesRegex), true);
				sourceToReferenceRegex.Add(nameSource, r);
			}

			return r;
		}

		/// <summary>
		/// Gets a <see cref="Regex"/> that will match any reference based on the recognized book names.
		/// This includes references that are not correct for this project.
		/// </summary>
		/// <param name="nameSource"></param>
		/// <returns>Reference regex</returns>
		public Regex OriginRegex(BookNameSource nameSource)
		{
			Regex r;
			lock (sourceToOriginRegex)
			{
				if (sourceToOriginRegex.TryGetValue(nameSource, out r))
					return r;

				const string book = "BOOK_NAMES";
				// Unlike ReferenceRegex, only names containing punctuation or symbols are spliced
				// in explicitly. Other names are left to the generic book branch.
				var bookNames = scrText.BookNames.GetBookNames(nameSource).Where(name => punctuationRegex.IsMatch(name)).Select(Regex.Escape);
				var bookNamesRegex = string.Join("|", bookNames);
				var searchString = bookNamesRegex.Length > 0 ? book : $@"{book}|";
				r = CreateRegex(originReferenceRegex.Replace(searchString, bookNamesRegex), true);
				sourceToOriginRegex.Add(nameSource, r);
			}

			return r;
		}

		/// <summary>
		/// Gets a <see cref="Regex"/> that will match any correctly-formed reference,
		/// regardless of whether the book name corresponds to an existing book.
		/// The capture groups are: book, chap, and verse.
		/// </summary>
		/// <returns>Reference regex</returns>
		public Regex WellFormedReferenceRegex()
		{
			var chapterRegex = versesRegex;
			// The atomic groups (?>...) prevent backtracking into separators. This keeps a
			// sequence separator from being reread as part of a range.
			var verseRegex = $@"{chapterRegex}(?>(?>{GetNonEmptySeparators(scrText.Settings.VerseRangeSeparatorList)}){chapterRegex})?";
			var verseListRegex = $@"{verseRegex}(?>(?>{GetNonEmptySeparators(scrText.Settings.VerseSequenceSeparatorList)}){verseRegex})*";
			var fullChapterRegex = $@"\d+(?>(?>{Regex.Escape(scrText.Settings.ChapterVerseSeparator)}){verseListRegex})?";
			var chapterRangeRegex = $@"{fullChapterRegex}(?>(?>{GetNonEmptySeparators(scrText.Settings.ChapterRangeSeparatorList)}){fullChapterRegex})?";
			var fullRefRegex = $@"{chapterRangeRegex}(?>(?>{GetNonEmptySeparators(scrText.Settings.ChapterSeparatorList)}){chapterRangeRegex})*";
			var bookRegex = @"(" + GetNonEmptySeparators(scrText.BookNames.GetCanonicalBookNames(BookNameSource.Common).Concat(scrText.BookNames.GetCanonicalBookNames(BookNameSource.Simple)).Where(name => name.Length > 0)) + @")";

			// This has to be (at least) one space (since it's required in order for the reference to be a full reference)
			// This means if the verse does not follow a space, the fullRefRegex will not register the verse as part of the reference.
			if (scrText.Settings.NoSpaceBetweenBookAndChapter)
				bookRegex += $@"(?>(?>{VerseLookahead}{fullRefRegex})|{verseListRegex})?";
			else
				bookRegex += $@"( (?>(?>{VerseLookahead}{fullRefRegex})|{verseListRegex}))?";

			var regexStr = string.Empty;
			var verseRangeSeparators = GetNonEmptySeparators(scrText.Settings.VerseRangeSeparatorList);
			var verseSequenceSeparators = GetNonEmptySeparators(scrText.Settings.VerseSequenceSeparatorList);

			if (scrText.Settings.ExtraMaterialList.Any())
			{
				// Extra material, such as "ff", may precede or follow a reference. When it is
				// absent, a word boundary is required instead.
				var startExtraRegex = $@"(((" + GetExtraMaterial(scrText, false) + ")\\s?)+|\\b)";
				var endExtraRegex = @"((\s?(" + GetExtraMaterial(scrText, false)+ "))+|\\b)";
				// The negative lookbehind rejects matches that follow "\v " or a verse separator,
				// so a number after a range or list separator is not taken as a new reference.
				regexStr = $@"(?<!(\\v |({verseRangeSeparators})|({verseSequenceSeparators})))({startExtraRegex})(({bookRegex})|({VerseLookahead}{fullRefRegex})|({verseListRegex})){endExtraRegex}";
			}
			else
			{
				regexStr = $@"(?<!(\\v |({verseRangeSeparators})|({verseSequenceSeparators})))\b(({bookRegex})|({VerseLookahead}{fullRefRegex})|({verseListRegex}))\b";
			}

			return new Regex(regexStr, RegexOptions.Compiled);
		}

		// This uses the differences between the verse vs chapter separators to make sure that there is no confusion between the two.
		private string VerseLookahead
		{
			get
			{
				// Only verse separators that are not also chapter separators can tell the two
				// apart. If none remain, no lookahead is added.
				var list = scrText.Settings.VerseRangeSeparatorList.Concat(scrText.Settings.VerseSequenceSeparatorList).Distinct().ToList();
				foreach (var item in scrText.Settings.ChapterRangeSeparatorList.Concat(scrText.Settings.ChapterSeparatorList))
				{
					list.Remove(item);
				}

				var lookAheadRegex = "";
				if (list.Any())
					lookAheadRegex = $@"(?!\d+({GetNonEmptySeparators(list)})\d+)";
				return lookAheadRegex;
			}
		}

		/// <summary>
		/// Gets a <see cref="Regex"/> that will match the book separators.
		/// </summary>
		/// <returns>Reference regex</returns>
		public Regex BookSeperatorRegex()
		{
			return new Regex($@"({GetNonEmptySeparators(scrText.Settings.BookSeparatorList)})");
		}

		/// <summary>
		/// Creates a <see cref="Regex"/> that will match any Major Reference Divider.
		/// </summary>
		/// <returns>Major Reference Divider Regex</returns>
		public Regex CreateMajorReferenceDividerRegex(BookNameSource nameSource)
		{
			// The result is cached on first call for whichever nameSource is passed. Later calls
			// return it regardless of their nameSource argument.
			lock (majorRefSyncObj)
			{
				if (majorRefDividerRegex != null)
					return majorRefDividerRegex;

				// Find out if any majorSeps are also chapterSeps.  If so they won't be considered majorSeps
				// when we look for references.
				var settings = scrText.Settings;
				// When a chapter separator is also a verse sequence separator, a major separator
				// counts as a divider only if it is not followed by a verse number. That verse
				// number may be followed by extra material and then end of text or another
				// separator.
				if (settings.ChapterSeparatorList.Intersect(settings.VerseSequenceSeparatorList).Any())
				{
					var refColl = settings.VerseRangeSeparatorList.Concat(settings.VerseSequenceSeparatorList).Concat(settings.MajorSeparatorList);

					var referenceFinalPunctuation = !string.IsNullOrEmpty(settings.ReferenceFinalPunctuation)
						? Regex.Escape(settings.ReferenceFinalPunctuation) + "?"
						: string.Empty;
					var regexString = MajorReferenceSeparator(scrText, nameSource) + @"(?!" + versesRegex + extraRegex + @"(?:" + referenceFinalPunctuation + @"$|" + GetSeparators(refColl) + @"))";
					majorRefDividerRegex = CreateRegex(regexString);
				}
				else
				{
					majorRefDividerRegex = CreateRegex(MajorReferenceSeparator(scrText, nameSource));
				}
			}

			return majorRefDividerRegex;
		}

		/// <summary>
		/// Creates a regex based on the expression and passed in optional parameter
		/// </summary>
		/// <param name="expression">Regex expression to create</param>
		/// <param name="explicitCaptureOnly">Only capture the matches if it is a named capture group.</param>
		/// <returns>A regex</returns>
		public static Regex CreateRegex(string expression, bool explicitCaptureOnly = false)
		{
			return new Regex(expression, RegexOptions.Compiled | (explicitCaptureOnly ? RegexOptions.ExplicitCapture : RegexOptions.None));
		}

		private static void ChangeListener(WriteLock writelock, WriteScope writescope)
		{
			var project = writescope.Project;
			// If this change involved the project files, we need to invalidate the caches that might be affected
			if (project != null && writescope.Overlaps(WriteScope.ProjectFiles(project)))
			{
				ClearCache(project);
			}
		}

		/// <summary>
		/// Checks whether a <paramref name="bookName"/> contains punctuation, whether it contains any
		/// extra material regex pattern, or whether it contains a digit. If any of those are true, then we
		/// know that it will be unique enough to put into our full <see cref="Regex"/> based on book names.
		/// However if we have a book name that is made up purely of digits, then that would create too
		/// greedy of an issue, and <see cref="CreateExtraRegexPattern"/> would be run instead to catch those sorts
		/// of partial book names made out of purely digits.
		/// </summary>
		/// <returns><c>True</c>, if the book name should be included explicitly; <c>false</c> if <see cref="CreateExtraRegexPattern"/> should be run instead.</returns>
		private bool ShouldIncludeBookNameExplicitly(string bookName)
		{
			return punctuationRegex.IsMatch(bookName) // BOOKNAME with numbers or punctuation
				|| scrText.Settings.ExtraMaterialList.Any(s => bookName.Contains(s.Trim())) // "Book 1" - contains extra material
				|| bookName.Any(char.IsDigit); // "1"
		}

		private static string MajorReferenceSeparator(ScrText scrText, BookNameSource nameSource)
		{
			var majorSeparatorList = scrText.Settings.MajorSeparatorList.ToArray();
			// Longest first, because .NET alternation takes the first branch that matches. For
			// example, ";;" must be tried before ";".
			var majorSep = string.Join("|", majorSeparatorList.OrderByDescending(part => part.Length).Select(Regex.Escape));

			// If any of the major separator strings end with book names (i.e. "MATT 1:5-6:4; MARK 2:4 - 6:4;"), those book names need to
			// be prepended to the regex.  Otherwise the dividing
			// "MATT 1:5-6:4; MARK" is not found, since, if the ';' is a
			// MajorSeparator, then since the MajorSeparator (ending with two
			// spaces) receives precedence over the VerseRange, only the
			// "; MARK" will be selected, and not the "MATT", which causes
			// subsequent process to get out of sync, ignoring the first of
			// the major references.
			// If they didn't include any book info, e.g. "MATT 1:5-6:4; 2:4 - 6:4;"    the books "MATT 1:5-6:4" are separate and there are no problems.
			var booksEndingWithRangeSeparators = GetBooksEndingWithRangeSeparators(majorSeparatorList, scrText, nameSource);

			// The next lines fix the problem.
			if (booksEndingWithRangeSeparators.Count > 0)
			{
				var joinedBookAndRangesSeparators = string.Join("|", booksEndingWithRangeSeparators);
				// The lookbehind stops a major separator from matching where it only forms the
				// tail of a book name.
				return $@"(?<!({joinedBookAndRangesSeparators}))({majorSep})";
			}
			return $@"({majorSep})";
		}

		private static string GetExtraMaterial(ScrText scrText, bool addChapRangeSeparators)
		{
			var list = scrText.Settings.ExtraMaterialList.ToList();
			if (addChapRangeSeparators)
				list.AddRange(scrText.Settings.ChapterRangeSeparatorList);
			var projectOnlyExpectsLeadingPunctuation = scrText.BookNames.HasComplexCapitalization;
			// Sort them so that the longest strings are first (OSWEB-1453).
			IEnumerable<string>
				allStrings = list.OrderByDescending(part => part.Length).Select(part => { return !projectOnlyExpectsLeadingPunctuation ? Regex.Escape(part) : scrText.CharacterCategorizer.CreateCaseInsensitiveRegex(part); });
			return string.Join("|", allStrings);
		}

		/// <summary>
		/// If a separator is not punctuation, then we want make sure it is not part of a word or some other character group
		/// before accepting the reference.
		/// </summary>
		/// <param name="scrText">The scrText</param>
		/// <returns>An empty regex or a negative lookahead which will be used as a prefix for the bookname regex.</returns>
		/// <remarks>The '&' isn't translatable, so we have to explicitly override the non punctuation separator check</remarks>
		private static string NegativeLookaheadForAlphaSeparators(ScrText scrText)
		{
			var separators = AllNonPuncuationSeparators(scrText);

			// all separators are punctuation, so no negative lookahead required
			if (separators.Count == 0)
				return string.Empty;

			return $@"(?!({string.Join("|", separators.Select(Regex.Escape))}))";
		}

		private static List<string> AllNonPuncuationSeparators(ScrText scrText)
		{
			var separators = new List<string>();
			separators.AddRange(NonPunctuationSeparators(scrText.Settings.ChapterRangeSeparatorList));
			separators.AddRange(NonPunctuationSeparators(scrText.Settings.ChapterSeparatorList));
			separators.AddRange(NonPunctuationSeparators(scrText.Settings.VerseRangeSeparatorList));
			separators.AddRange(NonPunctuationSeparators(scrText.Settings.VerseSequenceSeparatorList));
			return separators;
		}


		private static IEnumerable<string> NonPunctuationSeparators(IEnumerable<string> settingsList)
		{
			return settingsList.Where(s => !punctuationOrWhiteSpaceRegex.IsMatch(s));
		}

		private static string CreateExtraRegexPattern(ScrText scrText, bool nonGreedySpace)
		{
			if (!scrText.Settings.ExtraMaterialList.Any()) 
				return (nonGreedySpace) ? @"\s??" : @"\s?";
			return $@"({GetExtraMaterial(scrText, false)}|{((nonGreedySpace) ? @"\s??" : @"\s?")})";
		}

		/// <summary>
		/// Gets the list of books that are in the canon and end with a range separator.
		/// </summary>
		/// <param name="majorSeparatorList"></param>
		/// <param name="scrText"></param>
		/// <param name="nameSource"></param>
		private static List<string> GetBooksEndingWithRangeSeparators(string[] majorSeparatorList, ScrText scrText, BookNameSource nameSource)
		{
			var booksEndingWithRangeSeparators = new List<string>();
			foreach (var bookNum in scrText.BookNames.BookNumsWithNames(nameSource))
			{
				var name = scrText.BookNames.GetName(bookNum, nameSource);
				if (string.IsNullOrEmpty(name))
					continue;
				// Need to add a space to make sure we catch "MATT 1:2 - 3:4", which was giving problems for OSWEB-775
				name += " ";
				// The trailing space added above lets a separator that ends with a space, such as
				// "; ", also split at the end of the name.
				var nameParts = name.Split(majorSeparatorList, StringSplitOptions.None);
				if (nameParts.Length > 1)
					booksEndingWithRangeSeparators.AddRange(nameParts.Select(n => Regex.Escape(n.Trim())).Where(n => !string.IsNullOrEmpty(n.Trim())));
			}

			return booksEndingWithRangeSeparators;
		}

		private static string GetSeparators(IEnumerable<string> separatorList)
		{
			// OSWEB-4327: Books that contain punctuation will require a longer string match, but for shorter string matches we need the twice seperator to come first.
			return string.Join("|", separatorList.Distinct().OrderByDescending(sep => sep.Length)
				.Select(Regex.Escape));
		}

		/// <summary>
		/// Gets a string that can be used in a regex as a non-capturing group, ie (?>separatorList)
		/// </summary>
		/// <param name="separatorList"></param>
		/// <returns>string to use in forming regexes.</returns>
		public static string GetNonEmptySeparators(IEnumerable<string> separatorList)
		{
			var separatorsString = GetSeparators(separatorList);
			// If someone sets every verse separator to be whitespace (way back in the way back machine), then just use the no-match regex.
			if (string.IsNullOrWhiteSpace(separatorsString))
			{
				// "$^" can never match in the default multiline-off mode. An empty alternation, in
				// contrast, would match everywhere.
				separatorsString = "$^"; // Use a never-match regex.
			}
			return separatorsString;
		}
	}
}
