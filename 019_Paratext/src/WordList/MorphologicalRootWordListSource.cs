/*
 * Lists the words of a text that the lexical analyser can neither analyse nor guess an acceptable
 * analysis for. Load stores the text and replaces the inherited word list with the sorted result
 * of GetWords, and GetWordsNoLongerInList applies the same test to find listed words that would
 * drop out. GetWords first collects the affix strings seen in known analyses, and AcceptAnalysis
 * then accepts only guesses whose affixes were among them. GetSpellingStatuses reads the text
 * stored by Load, so Load must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Linguistics;
using Paratext.Data.Words;
using Paratext.LexicalContracts;
using NetLoc;

namespace Paratext.WordList
{
	/// <summary>
	/// Source for words the morphology cannot account for
	/// </summary>
	public class MorphologicalRootWordListSource : WordListSource
	{
		/// <summary>
		/// Set by Load and read by GetSpellingStatuses.
		/// </summary>
		private ScrText scrText;
		private readonly ParatextLexicalAnalyser lexicalAnalyser;

		/// <summary>
		/// Initializes a new instance of the <see cref="MorphologicalRootWordListSource"/> class.
		/// </summary>
		public MorphologicalRootWordListSource(ParatextLexicalAnalyser lexicalAnalyser)
		{
			this.lexicalAnalyser = lexicalAnalyser;
		}

		/// <summary>
		/// Loads the words that have no analysis and no acceptable guessed analysis.
		/// </summary>
		public override Dictionary<string, WordOccurrences> Load(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, bool appendWords = false)
		{
			this.scrText = scrText;
			words.Clear();
			words.AddRange(GetWords(wordOccs));
			words.Sort();
			return wordOccs;
		}

		/// <summary>
		/// Gets the listed words that would no longer be listed for the given occurrences.
		/// </summary>
		public IEnumerable<string> GetWordsNoLongerInList(Dictionary<string, WordOccurrences> wordOccs)
		{
			// Set difference: listed words that no longer pass the test, with duplicates removed.
			return words.Except(GetWords(wordOccs));
		}

		private IEnumerable<string> GetWords(Dictionary<string, WordOccurrences> wordOccs)
		{
			HashSet<string> prefixesFound = new HashSet<string>();
			HashSet<string> suffixesFound = new HashSet<string>();
			foreach (string word in wordOccs.Keys)
			{
				PtxUtils.Progress.Progress.Mgr.EndProgressIfCancelled();
				foreach (WordAnalysis analysis in lexicalAnalyser.GetWordAnalyses(word))
				{
					// The string forms of all prefix lexemes are joined with no separator, so a
					// combination of prefixes is recorded as one entry.
					string prefix = string.Join("", analysis.Where(lex => lex.Type == LexemeType.Prefix));
					if (!string.IsNullOrEmpty(prefix))
						prefixesFound.Add(prefix);
					string suffix = string.Join("", analysis.Where(lex => lex.Type == LexemeType.Suffix));
					if (!string.IsNullOrEmpty(suffix))
						suffixesFound.Add(suffix);
				}
			}
			// A word is listed only when it has no analysis and no accepted guess.
			return wordOccs.Keys.Where(word => !lexicalAnalyser.GetWordAnalyses(word).Any() &&
				!AcceptAnalysis(lexicalAnalyser.GuessWordAnalyses(word), prefixesFound, suffixesFound));
		}

		private bool AcceptAnalysis(IEnumerable<WordAnalysis> analysis, HashSet<string> prefixes, HashSet<string> suffixes)
		{
			bool foundAny = false;
			bool accepted = false;
			foreach (WordAnalysis wordAnalysis in analysis)
			{
				foundAny = true;
				// A guess whose joined prefix or suffix never appeared in a known analysis is
				// skipped.
				if (prefixes != null && suffixes != null)
				{
					string prefix = string.Join("", wordAnalysis.Where(lex => lex.Type == LexemeType.Prefix));
					string suffix = string.Join("", wordAnalysis.Where(lex => lex.Type == LexemeType.Suffix));
					if (!string.IsNullOrEmpty(prefix) && !prefixes.Contains(prefix) ||
						!string.IsNullOrEmpty(suffix) && !suffixes.Contains(suffix))
						continue;
				}
				// The first remaining guess with at least one prefix or suffix is accepted; a
				// guess of a bare root is not.
				if (wordAnalysis.Any(lexeme => lexeme.Type == LexemeType.Prefix || lexeme.Type == LexemeType.Suffix))
				{
					accepted = true;
					break;
				}
			}
			// False when there are no guesses or none passed.
			return foundAny & accepted;
		}

		/// <summary>
		/// Gets the spelling statuses.
		/// </summary>
		/// <param name="baseStatuses"></param>
		/// <returns></returns>
		public override ISpellingStatuses GetSpellingStatuses(bool baseStatuses)
		{
			// With baseStatuses set, the statuses come from the settings text rather than this
			// text.
			ScrText scr = baseStatuses ? scrText.SettingsScrText : scrText;
			return SpellingStatuses.Get(scr);
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		public override string Title
		{
			get { return Localizer.Str("WordListSource_12", "Spell Check by Morphology"); }
		}
	}
}
