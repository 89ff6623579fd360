using System;
using System.Linq;
using Paratext;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Marble;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>
	/// Stores info about the rendering status of a target language term in a book or verse
	/// (and whether it is a guess).
	/// </summary>
	internal class TermRenderingStatus
	{
		/// <summary>Indication of how to display this rendering</summary>
		internal TermRenderingStatusCode Code;
		/// <summary>The text that was matched by searching in the project text</summary>
		internal string FoundRendering;
		/// <summary>Target language term (if there is one matching the verse and lexicon entry)</summary>
		internal Term Term;
		/// <summary>Flag to indicate whether the return value is from guessing</summary>
		internal bool IsGuess;

		/// <summary>
		/// Get the linked term rendering text for a given lexical entry in the Given verse
		/// </summary>
		/// <param name="trackedProject"></param>
		/// <param name="termsList"></param>
		/// <param name="renderings"></param>
		/// <param name="analyzer"></param>
		/// <param name="link">lexical links from marble data</param>
		/// <param name="verseRef">Verse Reference</param>
		/// <param name="targetLinks">Semi-colon separated text of biblical term glosses for the reference</param>
		internal TermRenderingStatus(ScrText trackedProject, BiblicalTerms termsList, TermRenderings renderings,
			LexicalAnalyser analyzer, MarbleLexicalLink link, VerseRef verseRef, string targetLinks,
			bool lemmaIsFromER = true)
		{
			// Without a tracked project, a terms list and renderings there is nothing to compare
			// against, so stop with NoTrackedProject.
			if (trackedProject == null || termsList == null || renderings == null)
			{
				Code = TermRenderingStatusCode.NoTrackedProject;
				return;
			}

			if (link == null)
			{
				Code = TermRenderingStatusCode.NoLink;
				return;
			}

			bool foundByCaller;
			Term = termsList.GetTerm(BiblicalTerms.ParseReferenceList(targetLinks), link.Lemma, verseRef, out foundByCaller, lemmaIsFromER);

			if (Term != null)
			{
				var entry = MarbleDataAccess.Default.GetEntry(link.DbKey);
				if (entry == null)
					termsList.GetMatchingTerm(link.Lemma, verseRef, out foundByCaller, lemmaIsFromER);
			}
			else
			{
				// The first lookup found no term, so Term is replaced by a match on
				// the lemma for this verse.
				Term = termsList.GetMatchingTerm(link.Lemma, verseRef, out foundByCaller, lemmaIsFromER);

				if (foundByCaller == false)
				{
					var entry = MarbleDataAccess.Default.GetEntry(link.DbKey);
					if (entry == null)
					{
						Code = TermRenderingStatusCode.NoDictionaryEntry;
						return;
					}

					// Try each alternate lemma of the dictionary entry and stop at the first one
					// that yields a term. Any alternate that reports found counts as found.
					bool allLemmasFoundByCaller = false;
					foreach (var lemma in entry.AlternateLemmas)
					{
						Term = termsList.GetMatchingTerm(lemma, verseRef, out foundByCaller, lemmaIsFromER);
						allLemmasFoundByCaller |= foundByCaller;
						if (Term != null)
							break;
					}

					foundByCaller |= allLemmasFoundByCaller;
				}
			}

			if (Term == null)
			{
				// foundByCaller separates a known lemma with no term for this verse from a lemma
				// absent from the biblical terms list.
				Code = foundByCaller ? TermRenderingStatusCode.NotInVerse : TermRenderingStatusCode.NotTermInProject;
				return;
			}

			// Map the reference into the tracked project's versification before reading its text,
			// or the wrong verse could be read.
			verseRef.ChangeVersificationWithRanges(trackedProject.Settings.Versification);
			string text = trackedProject.Parser.GetVerseTextAllSegments(verseRef);
			if (String.IsNullOrEmpty(text))
			{
				Code = TermRenderingStatusCode.NoVerseText;
				return;
			}

            TermRendering termRenderings = renderings.GetRendering(Term.Id);

			// With no renderings defined, a denial keyed by this verse's BBBCCCVVV turns "not
			// found" into "denied".
			if (!termRenderings.HasRenderingsDefined)
            {
                Code = termRenderings.Denials.Contains(verseRef.BBBCCCVVV) ? TermRenderingStatusCode.RenderingDeniedInVerse : TermRenderingStatusCode.NoRenderingsEntered;
                return;
            }

            IsGuess = termRenderings.Guess;

            var stringMatcher = termRenderings.GetMatcher();
			// Only the text of the first match is kept as the found rendering.
			FoundRendering = stringMatcher.GetAllMatches(text, analyzer, trackedProject, true).FirstOrDefault().Substring(text);
			if (!string.IsNullOrEmpty(FoundRendering))
            {
                Code = termRenderings.Guess ? TermRenderingStatusCode.GuessedRendingFound : TermRenderingStatusCode.RenderingFound;
                return;
			}

            // No rendering matched in this verse. A denial recorded for the verse marks this as
            // denied rather than missing.
            Code = termRenderings.Denials.Contains(verseRef.BBBCCCVVV) ? TermRenderingStatusCode.RenderingDeniedInVerse : TermRenderingStatusCode.RenderingMissingInVerse;
        }
	}
}
