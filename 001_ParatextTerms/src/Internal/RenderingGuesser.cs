/*
 * Guesses target-language renderings for biblical terms by statistically glossing the project's
 * own text. The constructor splits the project corpus into New Testament, Old Testament and
 * remaining-book corpora, each with its own catalog set and glossing engine sharing one scorer.
 * GuessAll walks the biblical terms list and filters it by category. For each kept term, GuessTerm
 * asks GetGuessesForTerm for candidates: it picks the engine from the term's first reference,
 * gathers the verses to gloss, and sends proper names to GlossName and other terms to
 * GlossNonName. Guesses are stored as renderings marked as guesses, then saved once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Linguistics;
using Linguistics.Morph;
using Paratext.Base.Plugins;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.InternalShared.Terms;
using PtxUtils.Progress;
using SIL.Scripture;
using Item = Linguistics.Item;
using LemmaList = Linguistics.LemmaList;
using Localizer = NetLoc.Localizer;
using TextLoader = Linguistics.TextLoader;
using ScrText = Paratext.Data.ScrText;

namespace Paratext.Terms.Internal
{
	internal class RenderingGuesser : IRenderingsGuesser
	{
		private readonly ScrText scrText;
		private readonly CatalogSet ntCatSet;
		private readonly CatalogSet otCatSet;
		private readonly CatalogSet dcCatSet;
		private readonly GlossingEngine ntEngine;
		private readonly GlossingEngine otEngine;
		private readonly GlossingEngine dcEngine;
		private readonly TermRenderings renderings;
		private readonly TermRenderings modelRenderings;
		private readonly BetaInvScorer scorer;
		/// <summary>
		/// Each of the three LoadText calls overwrites this out value, so it holds the one from the
		/// last, remaining-book load.
		/// </summary>
		private readonly MorphTypes morphologyType;

		public RenderingGuesser(ScrText scrText, ScrText modelScrText)
		{
			this.scrText = scrText;
			// build glosser
			Corpus corpus = Linguistics.Paratext.CreateCorpus(scrText);
			// A verse whose reference cannot be parsed fails all three filters and ends up in none
			// of the corpora.
			Corpus ntCorpus = corpus.FilterVerses(IsNTVerse);
			Corpus otCorpus = corpus.FilterVerses(IsOTVerse);
			Corpus dcCorpus = corpus.FilterVerses(IsDCVerse);
			var textLoader = new TextLoader();
			textLoader.LoadText(ntCorpus, null, 2, scrText, out ntCatSet, out morphologyType);
			textLoader.LoadText(otCorpus, null, 2, scrText, out otCatSet, out morphologyType);
			textLoader.LoadText(dcCorpus, null, 2, scrText, out dcCatSet, out morphologyType);
			scorer = new BetaInvScorer {PhrasePenalty = 0.5 };
			// Each engine wraps the same scorer in a ReverseScorer, while GlossName passes the
			// unwrapped scorer to NameGlosser.
			ntEngine = new GlossingEngine(ntCatSet, new ReverseScorer(scorer));
			otEngine = new GlossingEngine(otCatSet, new ReverseScorer(scorer));
			dcEngine = new GlossingEngine(dcCatSet, new ReverseScorer(scorer));

			renderings = TermRenderings.GetTermRenderings(scrText);
			// modelRenderings stays null without a model text, and GlossName then falls back to
			// the term's own gloss.
			if ((modelScrText != null))
			{
				modelRenderings = TermRenderings.GetTermRenderings(modelScrText);
			}
		}

		public void GuessAll(List<string> categories)
		{
			var terms = BiblicalTerms.GetBiblicalTerms(scrText.Settings.BiblicalTermsListInfo).Terms.ToList();
			using (renderings.UpdateLock(true))
			{
				using (IProgressSession progSession = Progress.Mgr.StartTask(0, terms.Count, Localizer.Str("Guessing renderings")))
				{
					foreach (Term term in terms)
					{
						// An empty category list means every term is guessed; otherwise a term
						// needs at least one matching category id.
						bool categoryEnabled = categories.Count == 0;
						if (!categoryEnabled)
						{
							foreach (string category in categories)
							{
								if (term.CategoryIds.Contains(category))
								{
									categoryEnabled = true;
									break;
								}
							}
						}
						if (categoryEnabled)
							GuessTerm(term);
						progSession.Incr();
						// Cancelling stops the loop but still reaches Save, so guesses made so far
						// are kept.
						if (progSession.Cancelled)
							break;
					}
				}
			}

			// Save runs after the update lock is released.
			renderings.Save();
		}

		public List<string> GetGuessesForTerm(Term term)
		{
			TermRendering renderingEntry = renderings.GetRendering(term.Id);
			// A non-guess entry that already has search strings was set by the user, so null tells
			// GuessTerm to leave it alone.
			if (!renderingEntry.Guess && renderingEntry.GetMatcher().SearchStrings.Any())
				return null;
			if (term.References.Count == 0)
				return null;

			GlossingEngine glossingEngine;
			CatalogSet catSet;
			// Only the first reference decides the testament, so a term is glossed with a single
			// engine even if its references span books.
			if (Canon.IsBookNT(term.References[0].VerseRef.Book))
			{
				glossingEngine = ntEngine;
				catSet = ntCatSet;
			}
			else if (Canon.IsBookOT(term.References[0].VerseRef.Book))
			{
				glossingEngine = otEngine;
				catSet = otCatSet;
			}
			else
			{
				glossingEngine = dcEngine;
				catSet = dcCatSet;
			}

			// Keying by VerseRef removes duplicates when several terms add the same verse.
			var allRefs = new Dictionary<VerseRef, VerseRef>(term.References.Count);
			foreach (Paratext.Data.Terms.Verse t in term.References)
				allRefs[t.VerseRef] = t.VerseRef;
			if ((term.CategoryIds.Contains("PN") && IsNumberedLemma(term.Lemma)))
			{
				// if the term is a numbered person or place, then include all other terms
				// with the same base lemma in the gloss ref list
				foreach (Term t in BiblicalTerms.GetBiblicalTerms(scrText.Settings.BiblicalTermsListInfo).Terms)
				{
					if (t.Id != term.Id && t.CategoryIds.Contains("PN") &&
						IsNumberedLemma(t.Lemma) &&
						GetUnnumberedLemma(t.Lemma) == GetUnnumberedLemma(term.Lemma))
					{
						foreach (Paratext.Data.Terms.Verse reference in t.References)
							allRefs[reference.VerseRef] = reference.VerseRef;
					}
				}
			}

			var glossRefs = new List<VerseRef>(allRefs.Keys.Count);
			foreach (VerseRef verseRef in allRefs.Keys)
			{
				if (!verseRef.Valid)
					continue;

				// The clone keeps ChangeVersification from altering the term's own reference; the
				// catalog is looked up in English versification, but the unconverted reference is
				// what gets kept.
				VerseRef glossVerseRef = verseRef.Clone();
				if (glossVerseRef.Versification != ScrVers.English)
					glossVerseRef.ChangeVersification(ScrVers.English);
				// make sure that the verse exists in the catalog
				if (catSet.Corpus.LookupVerse(glossVerseRef.ToString()) == null)
					continue;
				glossRefs.Add(verseRef.Clone());
			}
			return !term.CategoryIds.Contains("PN") ? GlossNonName(glossingEngine, glossRefs) : GlossName(term, catSet, glossRefs);
		}

		private static bool IsNTVerse(Linguistics.Verse verse)
		{
			VerseRef verseRef;
			try
			{
				verseRef = new VerseRef(verse.VerseRef.ToString());
			}
			catch
			{
				return false;
			}
			return Canon.IsBookNT(verseRef.Book);
		}

		private static bool IsOTVerse(Linguistics.Verse verse)
		{
			VerseRef verseRef;
			try
			{
				verseRef = new VerseRef(verse.VerseRef.ToString());
			}
			catch
			{
				return false;
			}
			return Canon.IsBookOT(verseRef.Book);
		}

		private static bool IsDCVerse(Linguistics.Verse verse)
		{
			VerseRef verseRef;
			try
			{
				verseRef = new VerseRef(verse.VerseRef.ToString());
			}
			catch
			{
				return false;
			}
			return !Canon.IsBookNT(verseRef.Book) && !Canon.IsBookOT(verseRef.Book);
		}

		private void GuessTerm(Term term)
		{
			List<string> guesses = GetGuessesForTerm(term);
			if (guesses != null && guesses.Count > 0)
			{
				TermRendering renderingEntry = renderings.GetRendering(term.Id);
				try
				{
					renderingEntry.RenderingsEntries = guesses;
					renderingEntry.Guess = true;
				}
				catch (ArgumentException) // Can occur in some bizarre cases
				{ }
			}
		}

		/// <summary>
		/// The pattern is unanchored and needs a hyphen followed by digits, so "abc-12" counts as
		/// numbered.
		/// </summary>
		private static bool IsNumberedLemma(string str)
		{
			return Regex.IsMatch(str, ".+-[0-9]+");
		}

		private static string GetUnnumberedLemma(string str)
		{
			// LastIndexOf cuts at the final hyphen, so "a-b-3" gives "a-b" and "abc-12" gives
			// "abc".
			return str.Substring(0, str.LastIndexOf('-'));
		}

		private List<string> GlossName(Term term, CatalogSet catSet, List<VerseRef> glossRefs)
		{
			TermRendering modelRendering = null;
			if (modelRenderings != null)
				modelRendering = modelRenderings.GetRendering(term.Id);
			string str;
			// The first search string of the model project's rendering is the name to look for, if
			// there is one; otherwise the English gloss is used.
			if (modelRendering != null && modelRendering.GetMatcher().SearchStrings.Any())
				str = modelRendering.GetMatcher().SearchStrings.First();
			else
				str = term.Gloss;
			double score;
			Item item = NameGlosser.GlossName(catSet, scorer, glossRefs, str, out score);
			var entries = new List<string>();
			// Only a match scoring above 0.1 is kept, so at most one entry is returned, and the
			// list may be empty.
			if ((item != null) && (score > 0.1))
			{
				string entry = ItemToRendering(item);
				if (entry != null)
				{
					entry = FindBestCase(glossRefs, entry);
					entries.Add(entry);
				}
			}
			return entries;
		}

		/// <summary>
		/// Returns the guess spelled with the casing found in the text, taken from the first
		/// whole-word match in the earliest gloss verse that has one, and falls back to the guess
		/// unchanged if none is found.
		/// </summary>
		private string FindBestCase(List<VerseRef> glossRefs, string glossItemStr)
		{
			CharacterCategorizer categorizer = scrText.CharacterCategorizer;
			foreach (VerseRef glossRef in glossRefs)
			{
				string text = scrText.Parser.GetVerseText(glossRef);
				int index = -1;
				do
				{
					// The search starts at index + 1, so it begins at 0 and then resumes one
					// character past each rejected hit.
					index = text.IndexOf(glossItemStr, index + 1, StringComparison.OrdinalIgnoreCase);
					// A hit counts only when the characters on both sides are not word-forming.
					// For example, "john" in "John said" returns "John", but a hit inside
					// "Johnson" is skipped.
					if (index >= 0 && (index == 0 || !categorizer.IsWordFormingCharacter(text[index - 1])) &&
						(index + glossItemStr.Length == text.Length || !categorizer.IsWordFormingCharacter(text[index + glossItemStr.Length])))
					{
						return text.Substring(index, glossItemStr.Length);
					}
				} while (index >= 0);
			}
			return glossItemStr;
		}

		private List<string> GlossNonName(GlossingEngine engine, List<VerseRef> glossRefs)
		{
			List<VerseResult> verseResults = engine.GlossVerses(glossRefs);
			// Sorting by descending score makes the strongest verse come first, which sets the
			// order of the returned guesses.
			verseResults.Sort((x, y) => y.Score.CompareTo(x.Score));
			var sigInstances = new List<Instance>();
			foreach (VerseResult verseResult in verseResults)
			{
				if (verseResult.Score > 0.1)
					sigInstances.Add(verseResult.Instance);
			}
			// get unique glosses
			var result = new List<string>();
			foreach (Instance instance in sigInstances)
			{
				string str = ItemToRendering(instance.Entry.Item);
				// A null rendering, such as a morph group with an unhandled morphology type, is
				// dropped, and so is a repeat of an earlier rendering.
				if (str == null || result.Contains(str))
					continue;
				result.Add(str);
			}
			return result;
		}

		private string ItemToRendering(Item item)
		{
			string rendering = null;
			if (item is WordItem)
			{
				rendering = (item as WordItem).Str;
			}
			else if (item is PhraseItem)
			{
				// The words of a phrase are joined with single spaces, and Trim removes the
				// trailing space.
				rendering = string.Empty;
				foreach (WordItem wordItem in (item as PhraseItem).Items)
					rendering += wordItem.Str + " ";
				rendering = rendering.Trim();
			}
			else if (item is MorphGroup)
			{
				// The '*' wildcard marks where affixes may attach. Prefix puts it before the
				// stem and Suffix after it. Any other morphology type leaves the rendering
				// null, and callers drop it.
				var root = (StemRoot) (item as MorphGroup).Root;
				if (morphologyType == MorphTypes.Prefix)
					rendering = "*" + root.Stem;
				else if (morphologyType == MorphTypes.Affix)
					rendering = "*" + root.Stem + "*";
				else if (morphologyType == MorphTypes.Suffix)
					rendering = root.Stem + "*";
			}
			return rendering;
		}
	}
}
