using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>
	/// Contains tokens corresponding to a Scripture book.
	/// </summary>
	public class MarbleBookTokens
	{
		/// <summary>
		/// Leaves Tokens null; the members below read Tokens without a check, so it must be set
		/// before any of them is called.
		/// </summary>
		public MarbleBookTokens()
		{
		}

		public MarbleBookTokens(List<MarbleToken> tokens)
		{
			Tokens = tokens;
		}

		public List<MarbleToken> Tokens;

		/// <summary>
		/// Finds the token with the given id.
		/// </summary>
		/// <returns>A marble token, or null.</returns>
		public MarbleToken FindById(string id)
		{
			return Tokens.FirstOrDefault(t => t.Id == id);
		}

		/// <summary>
		/// This gets all text links which are lexical links
		/// </summary>
		/// <param name="filterClickOrigin">the origin of the click which invoked the filtering</param>
		public IEnumerable<MarbleToken> GetAllLexicalLinks(MarbleForm.FilterOrigin filterClickOrigin = MarbleForm.FilterOrigin.ScripturePane)
		{
			foreach (MarbleToken token in Tokens)
			{
				if (token.Type == MarbleTokenType.TextLink &&
					token.Matches(MarbleLinkType.Lexical, null, filterClickOrigin))
				{
					yield return token;
				}
			}
		}

		/// <summary>
		/// This gets those tokens (text links) which are in scope from the currently selected location
		/// in Scripture Text, of the specified type of link, and filtered using the specified filter.
		/// </summary>
		/// <param name="linkType">consult only links of the specified kind (lexical, the most common,
		/// is the default)</param>
		/// <param name="filterText">optional text with which to filter the list</param>
		/// <param name="filterSenses">lexical links with which to filter the list (we only want
		/// exact matches of this list, not just matching lemmas)</param>
		/// <param name="filterClickOrigin">the origin of the click which invoked the filtering</param>
		public IEnumerable<MarbleToken> GetLinksInScope(VerseRef currentRef, MarbleForm.Scope currentScope,
			MarbleLinkType linkType, string filterText, string filterSenses,
			MarbleForm.FilterOrigin filterClickOrigin = MarbleForm.FilterOrigin.ScripturePane)
		{
			// Verse, section and chapter scopes all require the chapter to match; any other scope
			// filters by neither verse nor chapter.
			bool verseMustMatch = currentScope == MarbleForm.Scope.CurrentVerse;
			bool chapterMustMatch = verseMustMatch
									|| currentScope == MarbleForm.Scope.CurrentSection
									|| currentScope == MarbleForm.Scope.CurrentChapter;
			// The -1 values stay in place outside section scope, where these bounds are never
			// read.
			int startVerseNum = -1;
			int endVerseNum = -1;
			// For the section scope we instead capture and use the boundary verse numbers
			if (currentScope == MarbleForm.Scope.CurrentSection)
			{
				string startVerse, endVerse;
				GetSectionBoundaries(currentRef, out startVerse, out endVerse);
				// Both boundaries come from GetSectionBoundaries as the first number of any
				// bridge. If either is not a plain integer, nothing is yielded.
				if (!int.TryParse(startVerse, out startVerseNum))
				{
					System.Diagnostics.Trace.TraceError("Unable to parse verse number: " + startVerse);
					yield break;
				}
				if (!int.TryParse(endVerse, out endVerseNum))
				{
					System.Diagnostics.Trace.TraceError("Unable to parse verse number: " + endVerse);
					yield break;
				}
			}

			string chapter = null;

			// VerseRef parses verse bridges and segments, converting strings of single verses like "1"
			// or ranges like "2-4" into consistent numbers with which the scopes can be checked.
			VerseRef verseReference = new VerseRef(currentRef.Versification) { Book = currentRef.Book };

			// Counts only chapter tokens with no value. Such a token is numbered by how many
			// valueless chapter tokens came before it, e.g. the third one gets "3".
			int chapterCount = 0;

			foreach (MarbleToken token in Tokens)
			{
				// A chapter token does not reset the verse, so following tokens keep the previous
				// verse number until the next verse token arrives.
				if (token.Type == MarbleTokenType.Chapter)
				{
					chapter = string.IsNullOrEmpty(token.Value)
						? (++chapterCount).ToString()
						: token.Value;
					verseReference.Chapter = chapter;
				}
				if (token.Type == MarbleTokenType.Verse)
				{
					verseReference.Verse = token.Value;
					// An invalid verse stops the whole enumeration; tokens already yielded stay
					// yielded.
					if (!verseReference.Valid)
					{
						System.Diagnostics.Trace.TraceError(
							"Unable to parse verse number: " + verseReference.ToString());
						break;
					}
				}
				// Tokens before the first verse token of the book are never yielded.
				if (string.IsNullOrEmpty(verseReference.Verse))
					continue;
				if (verseMustMatch
					&& !VerseRef.AreOverlappingVersesRanges(verseReference, currentRef))
				{
					continue;
				}
				if (chapterMustMatch && chapter != currentRef.Chapter)
					continue;

				// If we're using section scope and this token is not within the then-current verse range then we can't care about it,
				// no matter what it contains and we certainly aren't going to bother to yield it
				if (currentScope == MarbleForm.Scope.CurrentSection && verseReference.VerseNum < startVerseNum)
					continue;
				// If the current verse is beyond what we're going to consider for this section, we can end parsing the whole set
				// of tokens in pursuit of verse links to display
				if (currentScope == MarbleForm.Scope.CurrentSection && verseReference.VerseNum > endVerseNum)
					break;

				if (token.Type == MarbleTokenType.TextLink)
				{
					// When lexical links are filtered from the Scripture pane by the given senses,
					// only tokens whose lexical links exactly match those senses are wanted.
					if (linkType == MarbleLinkType.Lexical &&
						token.Type == MarbleTokenType.TextLink &&
						filterClickOrigin == MarbleForm.FilterOrigin.ScripturePane &&
						filterSenses != null)
					{
						// The whole links string must be equal, so the same links in a different
						// order or with different spacing do not match.
						if (token.LexicalLinks == filterSenses)
							yield return token;
					}
					else if (token.Matches(linkType, filterText, filterClickOrigin))
					{
						yield return token;
					}
				}
			}
		}

		/// <summary>
		/// Provides the starting and ending verse of the section indicated by the focussed verse
		/// </summary>
		public void GetSectionBoundaries(VerseRef currentRef, out string startVerse, out string endVerse)
		{
			// Sections are counted by paragraph tokens whose value starts with "s" or "S". Such
			// tokens only count once a verse has been seen, so headings before the first verse
			// start no section.
			startVerse = "";
			string curVerse = "";

			// We need to know which section we are in
			int curSection = 0;
			// Stops at the verse token whose value equals currentRef.Verse exactly, so a bridge
			// "2-4" is found only by "2-4". If no token matches, every section in the book is
			// counted.
			foreach (MarbleToken token in Tokens)
			{
				if (token.Type == MarbleTokenType.Verse && token.Value == currentRef.Verse)
					break;
				if (token.Type == MarbleTokenType.Verse)
				{
					curVerse = token.Value;
				}
				if (curVerse != "" && token.Type == MarbleTokenType.ParagraphStart && token.Value.StartsWith("s", System.StringComparison.InvariantCultureIgnoreCase))
				{
					curSection++;
				}
			}

			int iSec = 0;   // Loop index on the section we are under consideration
										 // Locate the starting verse number
			curVerse = "";
			foreach (MarbleToken token in Tokens)
			{
				if (token.Type == MarbleTokenType.Verse)
				{
					curVerse = (token.Value ?? "").Split('-')[0];
				}
				if (curVerse != "" && token.Type == MarbleTokenType.ParagraphStart && token.Value.StartsWith("s", System.StringComparison.InvariantCultureIgnoreCase))
				{
					iSec++;
					continue;
				}
				if (iSec < curSection)
					continue;
				if (iSec > curSection)
					break;
				if (startVerse == "")
				{
					startVerse = curVerse == "" ? "1" : curVerse;
					// Example: a heading after verse 7 leaves curVerse at "7", so the section
					// starts at "8".
					if (curSection > 0 && int.TryParse(curVerse, out var x))
					{
						// The last verse seen belongs to the previous section
						startVerse = (x + 1).ToString();
					}
				}
			}
			// Falls back to "1" when no verse token was seen.
			endVerse = curVerse == "" ? "1" : curVerse;
		}
	}
}
