using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using Linguistics;

namespace Paratext.Linguistics
{
	/// <summary>
	/// Class to assist in glossing lexemes from one language into another, as well as
	/// converting from a string in one language to a lexeme in another. Both directions
	/// use the input corpus (project texts), rather than the lexicon, as their main source
	/// of information.
	/// </summary>
	/// <remarks>
	/// This is an experimental API, created for testing glossing and string to lexeme
	/// conversion from a morphologically analysed vernacular text.
	/// 
	/// Conversion from Project to Model language (i.e. GuessGlosses) caches the gloss
	/// guesses found for each source lexeme.
	/// </remarks>
	public class LexemeGlossingEngine : LexemeGlossGuesser
	{
		/// <summary>
		/// A cache of language engines with weak references
		/// </summary>
		private static readonly WeakMRUCache<string, LexemeGlossingEngine> cachedEngines =
			new WeakMRUCache<string, LexemeGlossingEngine>(0);

		/// <summary>
		/// Get or create a cached instance of the glossing engine for a source-target language pair using a project
		/// textual corpus as the input as well as the lexicon
		/// </summary>
		/// <param name="prjText">the source project</param>
		/// <param name="mdlText">the target project</param>
		public static LexemeGlossingEngine Get(ScrText prjText, ScrText mdlText)
		{
			return Get(prjText, mdlText, ParatextLexicalAnalyser.Get(prjText, true), ParatextLexicalAnalyser.Get(mdlText, false));
		}

		/// <summary>
		/// Get or create a cached instance of the glossing engine for a source-target language pair using a project
		/// textual corpus as the input as well as the lexicon
		/// </summary>
		public static LexemeGlossingEngine Get(ScrText prjText, ScrText mdlText, LexicalAnalyser prjAnalyser,
			LexicalAnalyser mdlAnalyser)
		{
			// The key includes both project GUIDs and the concrete analyser types, so the same
			// text pair analysed by different analyser classes gets separate engines; analysers of
			// the same type share an entry regardless of their settings.
			var key = $"{prjText.Guid}-{mdlText.Guid}-{prjAnalyser.GetType()}-{mdlAnalyser.GetType()}";
			// The factory runs only on a cache miss, and building an engine loads and analyses
			// both texts, so a miss is expensive.
			return cachedEngines.Get(key, k => new LexemeGlossingEngine(prjText, mdlText, prjAnalyser, mdlAnalyser));
		}

		/*****************************************************************************************************/
		/*                            ***** BEGINNING OF PUBLIC DECLARATIONS *****                            */
		/*****************************************************************************************************/

		/// <summary>
		/// Glosses the specified lexeme into the model language.
		/// </summary>
		/// <param name="lexeme">The lexeme to gloss.</param>
		/// <returns>
		/// A collection of gloss guesses, in model language, ordered by decreasing score.
		/// </returns>
		public IEnumerable<GlossGuess> GuessGlosses(Lexeme lexeme)
		{
			return GuessPrjToMdlGlosses(lexeme);
		}

		/// <summary>
		/// Converts model language text to a lexeme.
		/// </summary>
		/// <param name="str">The transcribed text, in model language</param>
		/// <param name="generalize">if <c>true</c>, stems and words are also considered</param>
		/// <returns>
		/// The most frequently attested lexeme corresponding to the transcription.
		/// </returns>
		public Lexeme ConvertModelStringToLexeme(string str, bool generalize)
		{
			// With deep analysis on, one string can yield several clusters, each holding several
			// lexemes, so all of their morphology is flattened and ranked by how often it appears
			// in the model text.
			var results = new List<LexemeCluster>(mdlAnalyser.AnalyseText(str, true));
			Lexeme winningLexeme = null;
			// Starting at -1 lets a lexeme with a count of 0 still win, so the result is null only
			// when nothing is eligible.
			var count = -1;

			// If deep investigation is enabled, we may get more lexemes
			// than we are expecting. Take the best.
			foreach (var lexeme in results.SelectMany(lc => lc.Morphology))
			{
				var iVal = GetMdlLexemeCount(lexeme);

				switch (lexeme.Type)
				{
					case LexemeType.Prefix:
					case LexemeType.Suffix:
						// Prefixes and suffixes always compete. The strict comparison keeps the
						// first lexeme seen when counts tie.
						if (iVal > count)
						{
							winningLexeme = lexeme;
							count = iVal;
						}

						break;
					case LexemeType.Stem:
					case LexemeType.Word:
						// Stems and words compete only when generalize is set, so without it a
						// string that analyses only to stems or words returns null. Other lexeme
						// types never win.
						if (generalize && iVal > count)
						{
							winningLexeme = lexeme;
							count = iVal;
						}

						break;
				}
			}

			return winningLexeme;
		}

		/// <summary>
		/// Guesses how a specified lexeme, in model language, is translated in the project text.
		/// </summary>
		/// <param name="lexeme">The lexeme to translate.</param>
		/// <returns>
		/// Translation guesses in the project text, one for each verse where the lexeme occurs in the model.
		/// </returns>
		public List<TranslationGuess> GuessMdlToPrjTranslation(Lexeme lexeme)
		{
			var lexemeItem = new LexemeItem(lexeme);
			// A null result from the finder is treated as no junctures, which yields guesses with
			// no winning instance rather than an exception.
			var juncs = mdlToPrjJfinder.FindJunctures(lexemeItem) ?? new List<Juncture>();

			// Score all of the junctures, and hash 'em by their target items
			var scoredJuncHash = new Dictionary<Item, ScoredJuncture>(juncs.Count);
			foreach (var j in juncs)
			{
				// Add throws if two junctures share a target item, so this relies on the finder
				// returning at most one juncture per target.
				scoredJuncHash.Add(j.TrgtItem, new ScoredJuncture(j, ScoreAdjust(j, revScorer.Score(j))));
			}

			// Now derive verse translations for each place the lexeme occurs in the model
			var verseTranslations = new List<TranslationGuess>();
			// One guess is made for each model verse containing the lexeme, and the verse id from
			// the model catalog is used to index the project corpus. This works because the
			// constructor intersects the two corpora.
			foreach (var verseSeqId in mdlCatSet[typeof(LexemeItem)].Reverse.LookupItemVerseSeqIds(lexemeItem))
			{
				verseTranslations.Add(GuessSingleVerseTranslation(lexeme, scoredJuncHash, verseSeqId));
			}

			return verseTranslations;
		}

		/// <summary>
		/// Guesses how a specified lexeme, in model language, is translated in the project text,
		/// at a specified verse reference.
		/// </summary>
		/// <param name="lexeme">The lexeme to translate.</param>
		/// <param name="verseRef">The verse reference.</param>
		/// <returns></returns>
		public TranslationGuess GuessMdlToPrjTranslation(Lexeme lexeme, VerseRef verseRef)
		{
			var lexemeItem = new LexemeItem(lexeme);
			var juncs = mdlToPrjJfinder.FindJunctures(lexemeItem) ?? new List<Juncture>();

			// Score all of the junctures, and hash 'em by their target items
			var scoredJuncHash = new Dictionary<Item, ScoredJuncture>(juncs.Count);
			foreach (var j in juncs)
			{
				scoredJuncHash.Add(j.TrgtItem, new ScoredJuncture(j, ScoreAdjust(j, revScorer.Score(j))));
			}

			// Now derive the translation at the given verse
			return GuessSingleVerseTranslation(lexeme, scoredJuncHash,
				prjCatSet.Corpus.LookupVerseSeqId(verseRef.ToString()));
		}

		/// <summary>
		/// Gets the number of times that a specified lexeme in model langauge is
		/// attested in the model text.
		/// </summary>
		/// <param name="lexeme">The lexeme.</param>
		/// <returns>
		/// The number of times that a specified lexeme in model langauge is
		/// attested in the model text.
		/// </returns>
		public int GetMdlLexemeCount(Lexeme lexeme)
		{
			var lexemeItem = new LexemeItem(lexeme);
			var mLexemeEntry = mdlCatSet[typeof(LexemeItem)].GetEntryByItem(lexemeItem);
			// Entries dropped by LexemeEntryFilter are not found, so lexemes too rare to keep
			// count as 0 here.
			return mLexemeEntry != null ? mLexemeEntry.Count : 0;
		}

		/*****************************************************************************************************/
		/*                          ***** BEGINNING OF EXTENSION PROPERTIES *****                             */
		/*****************************************************************************************************/

		public LexicalAnalyser MdlAnalyser => mdlAnalyser;

		public ScrText MdlScrText => mdlText;

		/*****************************************************************************************************/
		/*                              ***** BEGINNING OF PRIVATE STUFF *****                                */
		/*****************************************************************************************************/
		private readonly Dictionary<Lexeme, List<GlossGuess>> prjToMdlGuessCache =
			new Dictionary<Lexeme, List<GlossGuess>>();

		private readonly ScrText prjText;
		private readonly ScrText mdlText;
		private readonly CatalogSet prjCatSet;
		private readonly CatalogSet mdlCatSet;
		private readonly JunctureFinder mdlToPrjJfinder;
		private readonly JunctureFinder prjToMdlJfinder;
		private readonly Scorer scorer;
		private readonly Scorer revScorer;

		private readonly LexicalAnalyser mdlAnalyser;

		private LexemeGlossingEngine(ScrText prjText, ScrText mdlText,
			LexicalAnalyser prjAnalyser, LexicalAnalyser mdlAnalyser)
		{
			this.prjText = prjText;
			this.mdlText = mdlText;
			this.mdlAnalyser = mdlAnalyser;

			// Load corpora
			Corpus prjTempCorp, mdlTempCorp, prjCorp, mdlCorp;
			using (var session =
				PtxUtils.Progress.Progress.Mgr.StartTask(0, 2, NetLoc.Localizer.Str("LexemeGlossingEngine_1", "Loading texts")))
			{
				// Both texts are loaded in the project's versification so that the same verse
				// string identifies the same verse in each corpus before they are intersected.
				prjTempCorp = LoadCorpus(prjText, prjText.Settings.Versification);
				session.Incr(1);
				mdlTempCorp = LoadCorpus(mdlText, prjText.Settings.Versification);

				// After intersection only verses present in both texts remain, which keeps verse
				// sequence ids aligned between prjCatSet and mdlCatSet.
				Corpus.IntersectCorpuses(prjTempCorp, mdlTempCorp, out prjCorp, out mdlCorp);
			}

			Profiling.Mark("Corpus loads");

			// Create lexical catalogs
			using (var session =
				PtxUtils.Progress.Progress.Mgr.StartTask(0, 2, NetLoc.Localizer.Str("LexemeGlossingEngine_2", "Analysing texts")))
			{
				prjCatSet = CreateLexicalCatalog(prjCorp, prjAnalyser);
				session.Incr(1);

				// Now do the model
				mdlCatSet = CreateLexicalCatalog(mdlCorp, mdlAnalyser);
			}

			scorer = new BetaInvScorer();

			// Scorer for the reverse direction
			revScorer = new ReverseScorer(scorer);

			prjToMdlJfinder = new JunctureFinder(prjCatSet, mdlCatSet, scorer);
			mdlToPrjJfinder = new JunctureFinder(mdlCatSet, prjCatSet, revScorer);
		}

		/// <summary>
		/// Guesses how a given lexeme translates.
		/// </summary>
		/// <param name="lexeme">The lexeme to gloss.</param>
		/// <returns>
		/// The gloss guesses that we have, in the model language, for the project lexeme.
		/// </returns>
		private List<GlossGuess> GuessPrjToMdlGlosses(Lexeme lexeme)
		{
			// The cache key is the Lexeme, so it depends on Lexeme equality and hashing. The cache
			// is never cleared, so results stay fixed for the engine's lifetime.
			if (prjToMdlGuessCache.TryGetValue(lexeme, out var ret))
			{
				return ret;
			}

			var lexemeItem = new LexemeItem(lexeme);
			var juncs = prjToMdlJfinder.FindJunctures(lexemeItem) ?? new List<Juncture>();

			// Sorting comes before Distinct, and GlossGuess equality compares only the gloss, so
			// each gloss keeps its highest score. Take(8) then limits the list, e.g. twelve
			// junctures with five repeated glosses give 7 guesses.
			ret = juncs
				.Select(j => new { j, score = ScoreAdjust(j, scorer.Score(j)) })
				.OrderByDescending(a => a.score)
				.Select(a => new GlossGuess(((LexemeItem)a.j.TrgtItem).Lexeme.LexicalForm, a.score))
				.Distinct()
				.Take(8)
				.ToList();

			prjToMdlGuessCache[lexeme] = ret;

			return ret;
		}

		private TranslationGuess GuessSingleVerseTranslation(Lexeme modelLexeme, Dictionary<Item, ScoredJuncture> sjuncHash, int verseSeqId)
		{
			// A negative id means the verse is not in the intersected corpus; every field then
			// keeps its default, including ClusterIndex 0 and a null PrjVerse.
			if (verseSeqId < 0)
			{
				return new TranslationGuess();
			}

			var maxWinningScore = 0.0;
			Instance winningInstance = null;

			foreach (var i in prjCatSet[typeof(LexemeItem)].GetVerseInstances(verseSeqId))
			{
				if (!sjuncHash.TryGetValue(i.Entry.Item, out var sj))
				{
					continue;
				}

				// Only a strictly higher score replaces the winner, so on a tie the earliest
				// instance in the verse is kept. A first match with score 0 still wins.
				if (winningInstance != null && sj.Score <= maxWinningScore)
				{
					continue;
				}

				maxWinningScore = sj.Score;
				winningInstance = i;
			}

			Lexeme lexeme = null;
			Lexeme generalLexeme = null;
			Lexeme specificLexeme = null;
			if (winningInstance != null)
			{
				lexeme = ((LexemeItem)winningInstance.Entry.Item).Lexeme;

				// Look through the instances covering the same text range as the winning
				// instance to find both a specific and a general lexeme for it.
				foreach (var coincInst in prjCatSet[typeof(LexemeItem)].GetVerseInstances(verseSeqId))
				{
					// Only instances over exactly the same text span as the winner count; one
					// analysed cluster can hold several lexemes at the same index and length.
					if (coincInst.Index != winningInstance.Index ||
						coincInst.Length != winningInstance.Length)
					{
						continue;
					}

					var testLexeme = ((LexemeItem)coincInst.Entry.Item).Lexeme;
					switch (testLexeme.Type)
					{
						case LexemeType.Prefix:
						case LexemeType.Suffix:
							// If several lexemes of a kind share the span, the last one listed
							// wins.
							specificLexeme = testLexeme;
							break;
						case LexemeType.Stem:
						case LexemeType.Word:
							generalLexeme = testLexeme;
							break;
					}
				}

				// When the span has no lexeme of a kind, the winning lexeme fills both slots, so
				// both are non-null whenever a winner exists.
				specificLexeme = specificLexeme ?? lexeme;
				generalLexeme = generalLexeme ?? lexeme;
			}

			return new TranslationGuess
			{
				PrjVerse = new VerseRef(prjCatSet.Corpus.Verses[verseSeqId].VerseRef as string, prjText.Settings.Versification),
				VerseText = prjCatSet.Corpus.Verses[verseSeqId].Text,
				ClusterIndex = winningInstance != null ? winningInstance.Index : -1,
				ClusterLength = winningInstance?.Length ?? -1,
				Lexeme = lexeme,
				GeneralLexeme = generalLexeme,
				SpecificLexeme = specificLexeme,
				Score = maxWinningScore,
				ModelLexeme = modelLexeme
			};
		}

		private Corpus LoadCorpus(ScrText scrText, ScrVers versification)
		{
			var corp = new Corpus(scrText.Guid, scrText.Settings.FullName, scrText.DisplayLanguageName,
				scrText.Language.FontName, scrText.Language.FontSize, DateTime.Now);
			foreach (var bkId in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
			{
				// Non-canonical books are skipped, so only canonical books make up the corpus.
				if (!Canon.IsCanonical(bkId))
				{
					continue;
				}

				foreach (var v in scrText.Parser.VerseText(bkId, 0, true))
				{
					var vr = v.VerseRef;
					if (vr.Versification != versification)
					{
						vr = v.VerseRef.Clone();
						// The clone is converted so the parser's own VerseRef is left unchanged.
						// Converting with ranges can map one verse onto a range string.
						vr.ChangeVersificationWithRanges(versification);
					}

					corp.AddVerse(vr.ToString(), v.Text, null);
				}
			}

			// Sealing completes the corpus before it is intersected and cataloged.
			corp.Seal();

			return corp;
		}

		/// <summary>
		/// Create a lexical analysis catalog based on the given text corpus and lexical
		/// analyzer.
		/// </summary>
		private CatalogSet CreateLexicalCatalog(Corpus corp, LexicalAnalyser lexicalAnalyzer)
		{
			var cs = new CatalogSet(corp);

			var catalog = new Catalog(corp, typeof(LexemeItem));
			// One milestone per verse
			using (var session =
				PtxUtils.Progress.Progress.Mgr.StartTask(0, catalog.Corpus.Verses.Count, null))
			{
				foreach (var v in catalog.Corpus.Verses)
				{
					var iList = new List<Instance>();
					foreach (var lc in lexicalAnalyzer.AnalyseText(v.Text, true))
					{
						foreach (var lex in lc.Morphology)
						{
							var lexItem = new LexemeItem(lex);
							var chainEntry = catalog.GenerateEntry(lexItem);
							// Every lexeme in a cluster gets the cluster's text range, which is
							// what lets GuessSingleVerseTranslation find coinciding instances.
							iList.Add(new Instance(chainEntry, lc.TextRange.Index, lc.TextRange.Length));
						}
					}

					// Instances are filed under the verse's sequence id, which is the id later
					// passed to GetVerseInstances.
					catalog.AddVerseInstances(v.SeqId, iList);
					session.Incr(1);
				}

				// Trim off any bad bits
				catalog.Seal(LexemeEntryFilter);

				// Generate 'reverse' indexing
				catalog.GenerateReverse();

				// Add the catalog to the catalog set
				cs.AddCatalog(catalog);
			}

			return cs;
		}

		/// <summary>
		/// This filter function removes entries with low counts. The limit depends
		/// on the type of the lexeme.
		/// </summary>
		private bool LexemeEntryFilter(Entry entry)
		{
			// Suffixes are always kept; stems need at least 2 occurrences, while words, phrases,
			// lemmas and prefixes need at least 6, and any other type needs at least 11.
			var lex = ((LexemeItem)entry.Item).Lexeme;
			switch (lex.Type)
			{
				case LexemeType.Suffix:
					return true;

				case LexemeType.Word:
					return entry.Count > 5;

				case LexemeType.Phrase:
				case LexemeType.Lemma:
					return entry.Count > 5;

				case LexemeType.Stem:
					return entry.Count > 1;

				case LexemeType.Prefix:
					return entry.Count > 5;

				default:
					return entry.Count > 10;
			}
		}

		private double ScoreAdjust(Juncture junc, double score)
		{
			var srcLex = ((LexemeItem)junc.SrcItem).Lexeme;
			var trgtLex = ((LexemeItem)junc.TrgtItem).Lexeme;

			// A juncture with a prefix on either side keeps three quarters of its score, e.g. 0.8
			// becomes 0.6.
			if (srcLex.Type == LexemeType.Prefix || trgtLex.Type == LexemeType.Prefix)
				return score * 0.75;

			return score;
		}
	}

	public sealed class GlossGuess
	{
		public GlossGuess(string gloss, double score)
		{
			Gloss = gloss;
			Score = score;
		}

		public readonly string Gloss;

		public readonly double Score;

		public override bool Equals(object obj)
		{
			// Equality and hashing use only Gloss and ignore Score, which lets Distinct remove
			// duplicate glosses. A null Gloss would make GetHashCode throw.
			return obj is GlossGuess guess && guess.Gloss == Gloss;
		}

		public override int GetHashCode()
		{
			return Gloss.GetHashCode();
		}
	}

	public sealed class TranslationGuess
	{
		public VerseRef PrjVerse;

		public string VerseText;

		public int ClusterIndex;

		public int ClusterLength;

		public Lexeme Lexeme;

		public Lexeme GeneralLexeme;

		public Lexeme SpecificLexeme;

		public double Score;

		public Lexeme ModelLexeme;
	}

	/// <summary>
	/// Class that wraps a lexeme in an object that is lexically comparable
	/// </summary>
	internal class LexemeItem : Item
	{
		public readonly Lexeme Lexeme;

		public LexemeItem(Lexeme lexeme)
		{
			Lexeme = lexeme;
		}
		
		public override bool Equals(object obj)
		{
			// Equality is delegated to Lexeme so that separately built items for the same lexeme
			// find the same catalog entry and dictionary key.
			return obj is LexemeItem item && item.Lexeme.Equals(Lexeme);
		}

		public override int GetHashCode()
		{
			return Lexeme.GetHashCode();
		}

		public override string ToString()
		{
			return Lexeme.DisplayString;
		}
	}
}
