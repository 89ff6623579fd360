using SIL.Scripture;
using Paratext.Data;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.ProjectComments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Paratext.Base.ProjectComments
{
	/// <summary>
	/// Class containing methods to convert the scripture links in comments to creates embedded links
	/// </summary>
	public static class ScriptureLinksHelper
	{
		/// <summary>
		/// PRJ_SEGMENTS and PRJ_RANGE are placeholders replaced per project in Initialize, e.g. a
		/// verse like 12a-14b.
		/// </summary>
		private const string verseRegEx =
			@"(?<verse>\d{1,3}(PRJ_SEGMENTS)?((-|PRJ_RANGE)\d{1,3}(PRJ_SEGMENTS)?)?)";

		// Reference: If followed by a character that is not a digit then the character can be used to end the reference. Without this characters
		// can be lost as only some are actually used as part of a reference.
		private const string refEndRegEx = @"(?=(\D|$))";

		/// <summary>
		/// Standard book ids come first; project book names are appended through PRJ_BOOKNAMES.
		/// </summary>
		private static readonly string bookIds = string.Join("|", Canon.AllBookIds);

		// Commenting Note: I had a lot of trouble with the different forms of space and also that the rich text editor adds nbsp; after certain
		// characters. So I removed the space before the verse/chapter from the refRegex.
		// 1. A Single verse reference without chapter/book, v12 12, V12, v 12, V 12
		// 2. A Chapter and verse reference without book. 2:3
		// 3. A Chapter and verse and book. GEN 2:3, GEN2:3, GEN  2:3
		static readonly string refRegex =
			@"(((?<book>(" + bookIds + @"PRJ_BOOKNAMES))\s?)?(?<chapter>\d{1,3})(\:|PRJ_CHAP_VERSE_SEP)"
			+ verseRegEx + refEndRegEx
			+ @")|((?<chapter>\d{1,3})(\:|PRJ_CHAP_VERSE_SEP)"
			+ verseRegEx + refEndRegEx
			+ @")|([vV]" + verseRegEx + refEndRegEx + ")";

		// Split the existing comment text into the links and the bits in between them.
		static readonly Regex linkFinder = new Regex(@"<a[^>]*?>.*?<\/a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// One compiled pattern per project Guid; every access takes a lock on this dictionary
		/// because Initialize may run alongside link creation.
		/// </summary>
		private static readonly Dictionary<HexId, Regex> scrTextRefRegEx = new Dictionary<HexId, Regex>();

		public static void Initialize(IEnumerable<ScrText> scrTexts)
		{
			lock (scrTextRefRegEx)
			{
				// Projects without a Guid get no pattern, so CreateScriptureLinks returns their
				// text unchanged.
				foreach (var scrtext in scrTexts.Where(s => s.Guid != null))
				{
					string dynamicParts = refRegex
						.Replace("PRJ_RANGE", string.Join("|", scrtext.Settings.VerseRangeSeparatorList.Select(Regex.Escape)))
						.Replace("PRJ_CHAP_VERSE_SEP", Regex.Escape(scrtext.Settings.ChapterVerseSeparator));
					var shortNames = scrtext.BookNames
						.GetBookNames(ProjectSettingsAccess.BookNameSource.ShortName).Where(bk => bk.Length > 0)
						.Select(Regex.Escape).ToList();
					var longNames = scrtext.BookNames
						.GetBookNames(ProjectSettingsAccess.BookNameSource.LongName).Where(bk => bk.Length > 0).Select(Regex.Escape).ToList();
					// Longest names first so the alternation prefers a full name over a shorter
					// prefix of it, e.g. a long name before its abbreviation.
					var bkNamesAndAbbreviations = shortNames.Concat(longNames)
						.OrderByDescending(bk => bk.Length).ToList();

					dynamicParts = bkNamesAndAbbreviations.Any()
						? dynamicParts.Replace("PRJ_BOOKNAMES", "|" +
							string.Join("|", bkNamesAndAbbreviations))
						: dynamicParts.Replace("PRJ_BOOKNAMES", "");

					var segments = scrtext.Language.VerseSegmentList.Select(Regex.Escape).ToArray();
					dynamicParts = segments.Length > 0 ? dynamicParts.Replace("PRJ_SEGMENTS",
							string.Join("|", segments))
						: dynamicParts.Replace("(PRJ_SEGMENTS)?", "");
					// Re-initializing a project replaces its earlier pattern.
					scrTextRefRegEx[scrtext.Guid] = new Regex(dynamicParts);
				}
			}
		}

		public static string CreateScriptureLinks(ScrText scrText, string noteRefStr, string threadId, string commentText)
		{
			// A null commentText throws here rather than being returned.
			if (scrText?.Guid == null || string.IsNullOrEmpty(commentText.Trim()))
				return commentText;

			MatchCollection existLinks = linkFinder.Matches(commentText);
			var result = new StringBuilder(commentText);
			VerseRef defaultVerseRef = new VerseRef();
			BookNames bookNames = null;

			MatchCollection matches;
			lock (scrTextRefRegEx)
			{
				// A project not yet passed to Initialize gets no links.
				if (!scrTextRefRegEx.TryGetValue(scrText.Guid, out var scrTextRefRegex))
					return commentText;
				matches = scrTextRefRegex.Matches(commentText);
			}

			// Working backwards keeps the indexes of earlier matches valid after each replacement
			// lengthens the text.
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				// If this match doesn't conflict with any existing match do the replace
				if (!MatchesConflict(matches[i], existLinks))
				{
					if (bookNames == null) // Lazy loading allows the caller to not pay the price loading the project
					{
						// Book and chapter default to those of the note's own reference when the
						// match omits them.
						defaultVerseRef = new VerseRef(noteRefStr, scrText.Settings.Versification);
						bookNames = scrText.BookNames;
					}

					Match match = matches[i];
					var book = match.Groups["book"].ToString();
					var chapter = match.Groups["chapter"].ToString();
					var verse = match.Groups["verse"].ToString();
					if (string.IsNullOrEmpty(book))
						book = defaultVerseRef.Book;
					// In some cases the returned book id is a "fake" case a book name abbreviated too far (e.g. "P" is the
					// fake book id returned by BookIdValidator for "Ps").
					else if (Canon.BookIdToNumber(book) == 0)
					{
						var bookNum = bookNames.GetBookNumFromName(book);
						if (bookNum == 0)
							bookNum = bookNames.GetBookNumFromName(book, false, ProjectSettingsAccess.BookNameSource.LongName);
						if (bookNum == 0)
							continue; // This match doesn't map to a book
						book = Canon.BookNumberToId(bookNum);
					}

					if (string.IsNullOrEmpty(chapter))
						chapter = defaultVerseRef.Chapter;

					// Invalid references, such as a verse beyond the chapter's end, are left as
					// plain text.
					VerseRef linkVerseRef = new VerseRef(book, chapter, verse, scrText.Settings.Versification);
					if (linkVerseRef.Valid)
					{
						string refReference = match.Value.Trim();
						// The thread id after the pipe ties the link back to the comment thread it
						// appears in.
						string replacement = $"<a href=\"goto:{book.ToUpperInvariant()} {chapter}:{verse}|{threadId}\">{refReference}</a>";

						// Replace the text
						result.Remove(match.Index, match.Length);
						result.Insert(match.Index, replacement);
					}
				}
			}

			// Once all matches are done return the appropriately updated text.
			return result.ToString();
		}

		public static string CreateScriptureLinks(ScrText scrtext, VerseRef currRef, string articleText)
		{
			if (scrtext?.Guid == null || string.IsNullOrEmpty(articleText.Trim()))
				return articleText;
			var result = new StringBuilder(articleText);
			BookNames bookNames = null;

			MatchCollection matches;
			lock (scrTextRefRegEx)
			{
				if (!scrTextRefRegEx.TryGetValue(scrtext.Guid, out var scrTextRefRegex))
					return articleText;
				matches = scrTextRefRegex.Matches(articleText);
			}

			for (int i = matches.Count - 1; i >= 0; i--)
			{
				// Lazy loading allows the caller to not pay the price for book names unless needed before the loop.
				bookNames = scrtext.BookNames;
				Match match = matches[i];
				var book = match.Groups["book"].ToString();
				var chapter = match.Groups["chapter"].ToString();
				var verse = match.Groups["verse"].ToString();
				if (string.IsNullOrEmpty(book))
					book = currRef.Book;
				// In some cases the returned book id is a "fake" case a book name abbreviated too far (e.g. "P" is the
				// fake book id returned by BookIdValidator for "Ps").
				else if (Canon.BookIdToNumber(book) == 0)
				{
					var bookNum = bookNames.GetBookNumFromName(book);
					if (bookNum == 0)
						bookNum = bookNames.GetBookNumFromName(book, false, ProjectSettingsAccess.BookNameSource.LongName);
					if (bookNum == 0)
						continue; // This match doesn't map to a book
					book = Canon.BookNumberToId(bookNum);
				}
				// If the book isn't present skip it
				if (!scrtext.BooksPresentSet.IsSelected(Canon.BookIdToNumber(book, true)))
					continue;
				if (string.IsNullOrEmpty(chapter))
					chapter = currRef.Chapter;
				VerseRef linkVerseRef = new VerseRef(book, chapter, verse, scrtext.Settings.Versification);
				if (linkVerseRef.Valid)
				{
					string refReference = match.Value.Trim();
					string replacement = $"<a href=\"goto:{book.ToUpperInvariant()} {chapter}:{verse}\">{refReference}</a>";

					// Replace the text
					result.Remove(match.Index, match.Length);
					result.Insert(match.Index, replacement);
				}
			}

			// Once all matches are done return the appropriately updated text.
			return result.ToString();
		}

		private static bool MatchesConflict(Match match, MatchCollection matches)
		{
			// We only want to perform the match if the current match doesn't fall within existing
			// values.
			var matchStart = match.Index;
			var matchEnd = matchStart + match.Length;

			for (var n = 0; n < matches.Count; ++n)
			{
				var existStart = matches[n].Index;
				var existEnd = existStart + matches[n].Length;
				// A match counts as conflicting only when wholly inside an existing link; partial
				// overlaps are still replaced.
				if (matchStart >= existStart && matchEnd <= existEnd)
					return true;
			}
			return false;
		}
	}
}
