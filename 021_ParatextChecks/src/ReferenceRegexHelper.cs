using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;

namespace Paratext.Checks
{
	// We do compile regexes to improve performance.
	public sealed class ReferenceRegexHelper
	{
		private static readonly Regex punctuationRegex = new Regex("[" + punctWithoutVbar + "]", RegexOptions.Compiled);
		public static readonly Regex punctuationOrWhiteSpaceRegex = new Regex(string.Format("^[\\s{0}]*$", punctWithoutVbar), RegexOptions.Compiled);
		/// <summary>
		/// Class subtraction syntax: all punctuation and symbols except "|".
		/// </summary>
		private const string punctWithoutVbar = "\\p{P}\\p{S}-[|]"; // Not same as allPunct because "|" used as markup delimiter rather than actual punctuation
		private const string allPunct = "\\p{P}\\p{S}";
		private const string xoFinal = ":?\\s*";
		/// <summary>
		/// Keeps helpers for the three most recently used projects, keyed by project id.
		/// </summary>
		static WeakMRUCache<HexId, ReferenceRegexHelper> cache = new WeakMRUCache<HexId, ReferenceRegexHelper>(3);

		private readonly Dictionary<BookNameSource, Regex> sourceToReferenceRegex = new Dictionary<BookNameSource, Regex>();
		private readonly Dictionary<BookNameSource, Regex> sourceToOriginRegex = new Dictionary<BookNameSource, Regex>();
		private readonly object majorRefSyncObj = new object();

		private readonly string versesRegex;
		private readonly string fullReferenceRegex;
		private readonly string originReferenceRegex;
		private readonly string bookRegex;
		private readonly ScrText scrText;
		private readonly ProjectSettings settings;
		private readonly BookNames bookNames;
		private Regex majorRefDividerRegex;

		static ReferenceRegexHelper()
		{
			// Any write to a project's files drops its cached helper, since separators and book
			// names may have changed.
			WriteLockManager.Default.AddPriorityChangeListener(ChangeListener, writescope: WriteScope.AllProjects(), priority: 10);
		}

		/// <summary>
		/// When earlier settings or book names are passed, the patterns are built from them instead
		/// of the current ones.
		/// </summary>
		private ReferenceRegexHelper(ScrText scrText, ProjectSettings prevProjectSettings = null, BookNames prevBookNames = null)
		{
			this.scrText = scrText;
			this.settings = prevProjectSettings ?? scrText.Settings;
			this.bookNames = prevBookNames ?? scrText.BookNames;
			var spaceOrExtra = CreateExtraRegexPattern(scrText, false, settings, bookNames);
			versesRegex = scrText.Language.VerseRegexPattern;
			string chapRangeSeparators = string.Join("|", settings.ChapterRangeSeparatorList.Select(Regex.Escape));
			var notExtra = string.Format("(?!{0})", GetExtraMaterial(scrText, true, settings, bookNames));
			// BOOK_NAMES is a placeholder later swapped for escaped book names by
			// ReplaceBookNames; the alternative matches a book as optional digits plus non-digit,
			// non-punctuation runs, e.g. "1Kgs".
			bookRegex = string.Format("{0}BOOK_NAMES|\\d*(({1}\\s*[^\\d\\s{2}])+)", NegativeLookaheadForAlphaSeparators(scrText), notExtra, allPunct);
			var verseRegx =
				string.Format("\\d+({0}[^\\d\\s{1}{2}])*", notExtra, allPunct, string.Join("", AllNonPuncuationSeparators(scrText).Select(Regex.Escape)));
			var chapterRangeRegex = CreateRegexForChapterRange(settings.ChapterRangeSeparatorList, allPunct);
			var whitespaceAndPunct = string.Format("\\s*((?!{0})[{1}])*\\s*",
				chapRangeSeparators, //Lookahead for specific scenario in Bible Introduction: "EXO 34:2–CHA 5:6" - chapters are punctuated with a chapterRangeSeparator instead of a versRangeSeperator.
				chapterRangeRegex ?? punctWithoutVbar);
			var verseRangesOrchaptersOrExtras = string.Format("{0}|{1}",
				string.Join("|",
					settings.VerseRangeSeparatorList
					.Concat(settings.VerseSequenceSeparatorList)
					.Distinct()
					.Where(s => !settings.ChapterRangeSeparatorList.Contains(s))
					.Select(Regex.Escape)), whitespaceAndPunct);
			var chapterRegx =
				string.Format("\\d+({0}[^\\d\\s{1}])*", notExtra, allPunct);
			// The empty vSep and verse2 groups come first so both groups always exist, even for a
			// single verse.
			var verses = string.Format("{0}(?<verse1>{1})((?<vSep>{2})(?<verse2>{1}))*", "(?<vSep>)(?<verse2>)", verseRegx, verseRangesOrchaptersOrExtras);
			var bookChap = "(?<wholeRef>(?<extra1>" + spaceOrExtra + ")(?<book>" + bookRegex +
								")?" + "((?<bookChapSep>" + whitespaceAndPunct + ")(?<chap>" + chapterRegx +
								")" + "((?<chapVersSep>" + Regex.Escape(settings.ChapterVerseSeparator) + "|" +
								whitespaceAndPunct + ")" + verses + ")?)?" + "(?<extra2>" +
								CreateExtraRegexPattern(scrText, true, settings, bookNames) + "))";
			// This regex makes sure to capture sequences as multiple SingleReferences
			// (including both the preceding and the initial separator).  It has to be
			// done this way, because each element has to be examined independently for
			// adjusting its parts that may have changed.
			fullReferenceRegex = bookChap +
			                 "((?<majorRangeSep>\\s*" + chapRangeSeparators + "\\s*)" + bookChap + ")*" +
			                 "(?<final>(" + whitespaceAndPunct + "$)?)";

			// Since ignoring spaces generally causes issues, we will replace all spaces with a generic space \s.
			fullReferenceRegex = ReplaceSpecificWhitespaceWithGeneric(fullReferenceRegex);

			// If this is an origin supplement, we don't want to replace direct text from the base text,
			// thus we'll need an extra matching group. We also need to allow :x.
			// Note that it is assumed that if there is a verse segment string provided for the language, the origin
			// reference always begins with that verse segment.
			string verseSegmentPattern;
			if (settings.IsStudyBibleAdditions)
			{
				verseSegmentPattern = (settings.TranslationInfo.BaseScrText?.Language ?? scrText.Language).VerseSegRegexPattern;
			}
			else
			{
				verseSegmentPattern = scrText.Language.VerseSegRegexPattern;
			}

			// Without a segment pattern an origin reference is just a full reference with an
			// optional colon and trailing space.
			if (String.IsNullOrEmpty(verseSegmentPattern))
			{
				originReferenceRegex = fullReferenceRegex + xoFinal;
			}
			else
			{
				var verseSegRegex = "(?<seg>" + verseSegmentPattern + ")";
				// Either a bare verse segment, or a full reference optionally followed by a
				// segment.
				originReferenceRegex = verseSegRegex + ":?\\s*" +
										"|" +
										fullReferenceRegex + ":?\\s*" +
										"(" + verseSegRegex + ")?";
			}
		}

		private string VerseLookahead
		{
			get
			{
				// Lookahead scenario 1: "GEN 1:1-2, 3"... part after comma becomes surrounded by chapter seperators
				var brokenVerseLookahead = scrText.Settings.VerseRangeSeparatorList
					.Concat(scrText.Settings.VerseSequenceSeparatorList).Distinct().ToList();
				// Separators that also divide chapters are removed so they are not treated as
				// verse separators here.
				foreach (var chapSeporator in scrText.Settings.ChapterRangeSeparatorList
					.Concat(scrText.Settings.ChapterSeparatorList))
				{
					brokenVerseLookahead.Remove(chapSeporator);
				}

				// Lookahead scenario 2: "1Thess 1:1; 3:2" breaks if VerseRegex contains nothing like "\d+(-\d+)?"
				var verseSeparatorLookahead = "";
				if (brokenVerseLookahead.Any())
				{
					// Refuses to start a chapter match where a verse range like "2, 3" follows, so
					// its parts are not read as chapters.
					verseSeparatorLookahead = "(?!\\d+(" + GetNonEmptySeparators(brokenVerseLookahead) + ")\\d+)";
				}

				return verseSeparatorLookahead;
			}
		}

		public static ReferenceRegexHelper Get(ScrText scrText, ProjectSettings prevProjectSettings = null, BookNames prevBookNames = null)
		{
			// Helpers for earlier settings or book names are never cached, so they cannot replace
			// the one built from current settings.
			if (prevProjectSettings != null || prevBookNames != null)
				return new ReferenceRegexHelper(scrText, prevProjectSettings, prevBookNames);

			return cache.Get(scrText.Guid, scr => new ReferenceRegexHelper(scrText));
		}

		public static void ClearCache(ScrText scrText)
		{
			cache.RemoveKey(scrText.Guid);

			// clear regexes for study bible additions that are based on this text
			foreach (var sbAdditionsScrText in ScrTextCollection.ScrTexts(IncludeProjects.Everything).Where(s => s.Settings.IsStudyBibleAdditions && s.Settings.TranslationInfo.BaseScrText == scrText))
			{
				cache.RemoveKey(sbAdditionsScrText.Guid);
			}
		}

		public Regex ReferenceRegex(BookNameSource nameSource)
		{
			Regex regex;
			// Lock guards the lazy per-source fill; each source's regex is compiled only once.
			lock (sourceToReferenceRegex)
			{
				if (sourceToReferenceRegex.TryGetValue(nameSource, out regex))
					return regex;

				regex = CreateRegex(ReplaceBookNames(fullReferenceRegex, nameSource), true);
				sourceToReferenceRegex.Add(nameSource, regex);
			}
			return regex;
		}

		public Regex OriginRegex(BookNameSource nameSource)
		{
			Regex regex;
			lock (sourceToOriginRegex)
			{
				if (sourceToOriginRegex.TryGetValue(nameSource, out regex))
					return regex;

				regex = CreateRegex(ReplaceBookNames(originReferenceRegex, nameSource), true);
				sourceToOriginRegex.Add(nameSource, regex);
			}
			return regex;
		}

		public Regex WellFormedReferenceRegex()
		{
			var verses = versesRegex;
			var verseRegex = string.Format("{0}(?>(?>{1}){0})?", verses,
				GetNonEmptySeparators(settings.VerseRangeSeparatorList));
			var verseSequence = string.Format("{0}(?>(?>{1}){0})*", verseRegex,
				GetNonEmptySeparators(settings.VerseSequenceSeparatorList));
			var chapterReference = string.Format("{0}(?>(?>{1}){2})?", "\\d+",
				Regex.Escape(settings.ChapterVerseSeparator), verseSequence);
			var chapterRange = string.Format("{0}(?>(?>{1}){0})?",
				chapterReference, GetNonEmptySeparators(settings.ChapterRangeSeparatorList));
			var chapterSequence = string.Format("{0}(?>(?>{1}){0})*",
				chapterRange, GetNonEmptySeparators(settings.ChapterSeparatorList));

			// Book names should never have been empty, but they somhow got that way in ProjectInfo's bookNames,
			// so just skip empty book names here as they may have been added inadvertently...
			var bookNamePattern = "(" + GetNonEmptySeparators(bookNames.GetCanonicalBookNames(BookNameSource.Abbreviation).Concat(bookNames.GetCanonicalBookNames(BookNameSource.ShortName)).Concat(bookNames.GetCanonicalBookNames(BookNameSource.LongName)).Where(name => name.Length > 0)) + ")";
			if (settings.NoSpaceBetweenBookAndChapter)
				bookNamePattern += "(?>(?>" + VerseLookahead + chapterSequence +")|" + verseSequence + ")?";
			else
				bookNamePattern += "( (?>(?>" + VerseLookahead + chapterSequence +")|" + verseSequence + "))?";

			string regexPattern;
			if (settings.ExtraMaterialList.Any())
			{
				var extraBefore = "(((" + GetExtraMaterial(scrText, false, settings, bookNames) + ")\\s?)+|\\b)";
				var extraAfter = "((\\s?(" + GetExtraMaterial(scrText, false, settings, bookNames) + "))+|\\b)";
				// Rejects a match directly after "\v " or after a verse range or sequence
				// separator, so verse numbers and mid-list numbers are not taken as references.
				var hasNoCrossVersesNegativeLookbehind = "(?<!(\\\\v |(" + GetNonEmptySeparators(settings.VerseRangeSeparatorList) + ")|(" + GetNonEmptySeparators(settings.VerseSequenceSeparatorList) + ")))";
				regexPattern = hasNoCrossVersesNegativeLookbehind + "(" +
				                extraBefore + ")((" +
				                bookNamePattern + ")|(" +
				                VerseLookahead + chapterSequence + ")|(" +
				                verseSequence + "))" + extraAfter;
			}
			else
			{
				var hasNoCrossVersesNegativeLookbehind = @"(?<!(\\v |(" + GetNonEmptySeparators(settings.VerseRangeSeparatorList) + ")|(" + GetNonEmptySeparators(settings.VerseSequenceSeparatorList) + ")))";
				regexPattern = hasNoCrossVersesNegativeLookbehind + @"\b((" + bookNamePattern + 
								")|(" + 
								VerseLookahead + chapterSequence + ")|(" +
								verseSequence +  @"))\b";
			}

			return new Regex(regexPattern, RegexOptions.Compiled);
		}

		public Regex BookSeparatorRegex()
		{
			return new Regex("(" + GetNonEmptySeparators(scrText.Settings.BookSeparatorList) + ")");
		}

		/// <summary>
		/// The result is cached on first call regardless of nameSource; later calls with another
		/// source get the first regex.
		/// </summary>
		public Regex CreateMajorReferenceDividerRegex(BookNameSource nameSource)
		{
			lock (majorRefSyncObj)
			{
				if (majorRefDividerRegex != null)
					return majorRefDividerRegex;

				// When one separator both divides chapters and sequences verses, the divider needs
				// context to tell them apart.
				if (settings.ChapterSeparatorList.Intersect(settings.VerseSequenceSeparatorList).Any())
				{
					var separators = settings.VerseRangeSeparatorList
						.Concat(settings.VerseSequenceSeparatorList)
						.Concat(settings.MajorSeparatorList);

					// Book name abbreviations are included in extra material.
					// They also need to be used to determine a NON-major separator.
					var nonMajorSepDeterminingExtraRegexString = CreateExtraRegexPattern(scrText, false, settings, bookNames, false);

					// Extra material can also include spaces, so remove that so spaces can be made optional
					var containsSpaceSeperator = settings.MajorSeparatorList.Any(sep => sep.All(char.IsWhiteSpace));
					if (containsSpaceSeperator)
						nonMajorSepDeterminingExtraRegexString = Regex.Replace(nonMajorSepDeterminingExtraRegexString, @"(?<=\|)\\\s|(?<=\()\\\s", "");

					string optionalFinalPunctuation = !string.IsNullOrEmpty(settings.ReferenceFinalPunctuation)
						? Regex.Escape(settings.ReferenceFinalPunctuation) + "?"
						: "";
					// A major separator counts only when it does not follow a book name and is not
					// followed by verses plus extra material, end of text or another separator.
					var regex = "(?<!"+ bookRegex + ")" +
								// major separators cannot be preceded by a book name
								MajorReferenceSeparator(nameSource) +
								"(?!" + versesRegex + // major sep not divide a verse's number
								"(" + (nonMajorSepDeterminingExtraRegexString.Length > 0 ? nonMajorSepDeterminingExtraRegexString + "|" : "") +
								"(?:" + optionalFinalPunctuation + "$|" + GetSeparators(separators) + "))" +
								(nonMajorSepDeterminingExtraRegexString.Length > 0 ? "|" + nonMajorSepDeterminingExtraRegexString : "") + ")";

					regex = ReplaceBookNames(regex, nameSource);
					majorRefDividerRegex = CreateRegex(ReplaceSpecificWhitespaceWithGeneric(regex));
				}
				else
				{
					majorRefDividerRegex = CreateRegex(ReplaceSpecificWhitespaceWithGeneric(MajorReferenceSeparator(nameSource)));
				}
			}

			return majorRefDividerRegex;
		}

		public static Regex CreateRegex(string expression, bool explicitCaptureOnly = false)
		{
			return new Regex(expression, RegexOptions.Compiled | (explicitCaptureOnly ? RegexOptions.ExplicitCapture : RegexOptions.None));
		}

		/// <summary>
		/// Replace the whitespace in <paramref name="regex"/> with generic whitespace.
		/// Note that this can fail if the string has been passed through Regex.Escape
		/// so call it before a call to Regex.Escape or make sure the string hasn't been escaped
		/// </summary>
		public static string ReplaceSpecificWhitespaceWithGeneric(string regex)
		{
			var fixedString = new StringBuilder(regex.Length); // resultant string should be the same size give or take a little
			var start = 0;
			var idxWs = NextWhitespace(regex, start);
			while (idxWs >= 0) // idxWs == index of whitespace, or -1 if no more whitespace
			{
				fixedString.Append(regex.Substring(start, idxWs - start)); // append everything until whitespace
				// An escaped space "\ " becomes "\s" by adding only "s" after the existing
				// backslash.
				if (idxWs > 0 && regex[idxWs - 1] == '\\')
					fixedString.Append('s'); // if the whitespace is escaped, only escape the s; if anything else is escaped this will fail
				else
					fixedString.Append("\\s"); // otherwise just use a generic space character
				start = idxWs + 1; // update start point
				idxWs = NextWhitespace(regex, start);
			}
			fixedString.Append(regex.Substring(start, regex.Length - start)); // append the rest (if any)
			return fixedString.ToString();
		}

		private static int NextWhitespace(string text, int index)
		{
			for (; index < text.Length && !char.IsWhiteSpace(text[index]); ++index) {}
			return index >= text.Length ? -1 : index;
		}

		static void ChangeListener(WriteLock writelock, WriteScope writescope)
		{
			var scrText = writescope.Project;
			if (scrText != null && writescope.Overlaps(WriteScope.ProjectFiles(scrText)))
				ClearCache(scrText);
		}

		private string ReplaceBookNames(string regex, BookNameSource nameSource)
		{
			var bnPattern = string.Join("|", bookNames.GetBookNames(nameSource).Where(ShouldIncludeBookNameExplicitly).Select(Regex.Escape));
			// With no names the trailing "|" goes too, so no empty alternative is left that
			// matches anything.
			var toBeReplaced = bnPattern.Length > 0 ? "BOOK_NAMES" : "BOOK_NAMES|";
			return regex.Replace(toBeReplaced, bnPattern);
		}

		private bool ShouldIncludeBookNameExplicitly(string bookName)
		{
			// Only names the generic book pattern could misread are listed: names with
			// punctuation, extra material or digits.
			return punctuationRegex.IsMatch(bookName) ||
				scrText.Settings.ExtraMaterialList.Any(s => bookName.Contains(s.Trim()))	|| // Note: Trimming extra material makes this more inclusive
				bookName.Any(char.IsDigit); // Numbers could be confused with chapter numbers
		}

		private string MajorReferenceSeparator(BookNameSource nameSource)
		{
			var majorSeparatorList = settings.MajorSeparatorList.ToArray();
			// Longest first so a longer separator wins over its own prefix, e.g. "; " before ";".
			var patternToCheckForMajorSep = string.Join("|", majorSeparatorList.OrderByDescending(part => part.Length).Select(Regex.Escape));

			var fullPreceidingExtraRegexString = GetBooksEndingWithRangeSeparators(majorSeparatorList, nameSource);

			if (fullPreceidingExtraRegexString.Count > 0)
				return "(?<!(" + string.Join("|", fullPreceidingExtraRegexString) + "))" + "(" + patternToCheckForMajorSep + ")"; // be sure to include these in the separator
			else
				return "(" + patternToCheckForMajorSep + ")";
		}

		private static string GetExtraMaterial(ScrText scrText, bool addChapRangeSeparators, ProjectSettings settings, BookNames bookNames)
		{
			var orderedExtraMaterialAndOptionalChapRangeSeparators = settings.ExtraMaterialList.ToList();
			if (addChapRangeSeparators)
				orderedExtraMaterialAndOptionalChapRangeSeparators.AddRange(settings.ChapterRangeSeparatorList);

			var hasComplexCapitalization = bookNames.HasComplexCapitalization;
			var cmntRef = orderedExtraMaterialAndOptionalChapRangeSeparators
				.OrderByDescending(part => part.Length)
				.Select(part => hasComplexCapitalization ? scrText.CharacterCategorizer.CreateCaseInsensitiveRegex(part) : Regex.Escape(part));
			return string.Join("|", cmntRef);
		}

		private static string NegativeLookaheadForAlphaSeparators(ScrText scrText)
		{
			var separators = AllNonPuncuationSeparators(scrText);

			if (separators.Count == 0)
				return "";

			// Stops a book match from starting with a word separator, such as an alphabetic range
			// word.
			return "(?!(" + string.Join("|", separators.Select(Regex.Escape)) + "))";
		}

		private static List<string> AllNonPuncuationSeparators(ScrText scrText)
		{
			List<string> separators = new List<string>();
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

		private static string CreateExtraRegexPattern(ScrText scrText, bool nonGreedySpace, ProjectSettings settings,
			BookNames bookNames, bool includeOptionalSpace = true)
		{
			// The lazy "\s??" form is used for trailing extra material so it gives up the space
			// when it can.
			var spaceOrExtra = !includeOptionalSpace ? "" : (nonGreedySpace ? @"\s??" : @"\s?");
			if (!settings.ExtraMaterialList.Any())
				return spaceOrExtra;

			if (spaceOrExtra.Length > 0)
				spaceOrExtra = "|" + spaceOrExtra;

			return "(" + GetExtraMaterial(scrText, false, settings, bookNames) + spaceOrExtra + ")";
		}

		private List<string> GetBooksEndingWithRangeSeparators(string[] majorSeparatorList, BookNameSource nameSource)
		{
			var bookNamesToCheck = new List<string>();
			foreach (var bookNum in bookNames.BookNumsWithNames(nameSource))
			{
				string bookName = bookNames.GetName(bookNum, nameSource);
				if (!string.IsNullOrEmpty(bookName))
				{
					// The appended space lets a separator at the end of the name, such as "; ",
					// still split it.
					bookName += " "; //to match spaces in canonical book names
					var splitBooks = bookName.Split(majorSeparatorList, StringSplitOptions.None);
					if (splitBooks.Length > 1)
						bookNamesToCheck.AddRange(splitBooks.Select(n => Regex.Escape(n.Trim())).Where(n => !string.IsNullOrEmpty(n.Trim())));
				}
			}

			return bookNamesToCheck;
		}

		private static string GetSeparators(IEnumerable<string> separatorList)
		{
			return String.Join("|", separatorList.Distinct().OrderByDescending(sep => sep.Length).Select(Regex.Escape));
		}

		private static string CreateRegexForChapterRange(IEnumerable<string> chapterRangeSeparators, string allPunct)
		{
			var chapterRangeSeparatorsHavingSpacesOrArePunct = String.Join("",
				chapterRangeSeparators
					.Where(item => item.StartsWith(" ") || item.EndsWith(" "))
					.Select(item => EscapeForCharacterClass(item.Trim())));

			if (!string.IsNullOrEmpty(chapterRangeSeparatorsHavingSpacesOrArePunct))
			{
				chapterRangeSeparatorsHavingSpacesOrArePunct += Regex.Escape("|");
				// Punctuation minus the trimmed spaced separators and "|", so those separators are
				// not eaten as punctuation.
				return allPunct + "-[" + chapterRangeSeparatorsHavingSpacesOrArePunct + "]";
			}
			return null;
		}

		/// <summary>
		/// Escape a string for use anywhere a character class escape is legal.
		/// '\' turns into '\\'
		/// ']' turns into '\]'
		/// '[' turns into '\['
		/// '-' turns into '\-'
		/// '^' turns into '\^'
		/// Other characters are unaffected.
		/// </summary>
		/// <returns>A string that represents the characters literly when used inside a regex character class.</returns>
		private static string EscapeForCharacterClass(String input)
		{
			var outStr = new StringBuilder();
			const String cc2Escape = "\\-[]^"; //-[]^ are always escaped

			foreach (Char c in input)
			{
				if (cc2Escape.Contains(c))
				{
					outStr.Append('\\');
				}
				outStr.Append(c);
			}

			// return the translated string
			return outStr.ToString();
		}

		public static string GetNonEmptySeparators(IEnumerable<string> separatorList)
		{
			var separators = GetSeparators(separatorList);
			if (String.IsNullOrWhiteSpace(separators))
				separators = @"$^";
			return separators;
		}
	}
}
