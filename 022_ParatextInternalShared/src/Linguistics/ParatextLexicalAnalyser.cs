/*
 * Splits scripture text into words and yields lexeme clusters for each one: the whole word, its
 * stored or guessed morphological analyses, its lemma, and multi-word phrases. Guesses come from a
 * regex built from the lexicon's prefixes, stems and suffixes. Before matching, each word is
 * rewritten by a morphophonemic rule engine trained on every stored analysis, and results are
 * cached per word. Adding a lexeme or an analysis clears these caches so the regexes are rebuilt
 * on next use. Analysers are cached per project and dropped when that project's data is written.
 * Analyses typed by a user are parsed with '+' marking affix boundaries and '<…>' or '+…+' marking
 * infixes inside a morph.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;
using SIL.Scripture;
using Linguistics;
using PtxUtils.Progress;

namespace Paratext.Data.Linguistics
{
	public partial class ParatextLexicalAnalyser : LexicalAnalyser, WordAnalyses
	{
		private readonly ScrText scrText;
		private readonly VerseParser wordParser;
		private readonly Lexicon lexicon;
		private readonly WordAnalyses wordAnalyses;
		private readonly LemmaList lemmaList;
		/// <summary>
		/// Guess results keyed by normalized word, including empty lists; accessed only under a
		/// lock on itself.
		/// </summary>
		private readonly Dictionary<string, List<WordAnalysis>> morphCache = new Dictionary<string, List<WordAnalysis>>();
		/// <summary>
		/// Ensures the word-parsing alert is shown at most once per analyser instance.
		/// </summary>
		private bool alreadyWarned;
		/// <summary>
		/// Built lazily by GuessWordAnalyses from lexicon lexemes and set back to null by
		/// ClearCache.
		/// </summary>
		private Regex morphRegex;
		/// <summary>
		/// Lexicon phrase forms longer than three words, built lazily by AnalyseText and reset by
		/// ClearCache.
		/// </summary>
		private List<string> phrases;
		/// <summary>
		/// Must be replaced before the prompting AddWordAnalysis overload is called, since the
		/// default throws InvalidOperationException; it receives the project, the initial text and
		/// a validator returning an error message.
		/// </summary>
		public static Func<ScrText, string, Func<string, string>, string> DefaultPromptUserForString = (scrText, s, func) => { throw new InvalidOperationException(); };

		/// <summary>
		/// May be null; CreateForText computes it only when the project has no lemma list.
		/// </summary>
		private readonly Dictionary<string, List<WordAnalysis>> morphGuesses;
		private readonly Regex infixWithinMorphmeme;
		private readonly StringChangeRuleEngine morphophonemicEngine;
		private Regex strictMorphRegex;

		/// <summary>
		/// Registers the listener once per process so cached analysers are evicted when their
		/// project's data is written.
		/// </summary>
		static ParatextLexicalAnalyser()
		{
			WriteLockManager.Default.AddChangeListener(EntireProjectChangeListener, false, new WriteScope(), WriteLockManager.ListenerScopeTypes.DataUnit);
		}

		/// <summary>
		/// Keyed by project Guid; entries are removed by EntireProjectChangeListener.
		/// </summary>
		private static readonly WeakMRUCache<HexId, ParatextLexicalAnalyser> lexicalAnalyserCache =
			new WeakMRUCache<HexId, ParatextLexicalAnalyser>(0);

		/// <summary>
		/// Trains the morphophonemic engine on every existing analysis before FinishTraining, then
		/// subscribes to LexemeAdded so lexicon growth invalidates the guess caches.
		/// </summary>
		public ParatextLexicalAnalyser(ScrText scrText, Lexicon lexicon, WordAnalyses wordAnalyses, LemmaList lemmaList,
			Dictionary<string, List<WordAnalysis>> morphGuesses)
		{
			this.scrText = scrText;
			this.lexicon = lexicon;
			this.wordAnalyses = wordAnalyses;
			this.lemmaList = lemmaList;
			this.morphGuesses = morphGuesses;
			wordParser = new VerseParser(scrText);
			// Matches a word wrapped in angle brackets or plus signs, e.g. "<b>" in "a<b>c", which
			// GetInfixes strips out as an infix.
			infixWithinMorphmeme = new Regex($@"(\<({scrText.CharacterCategorizer.WordRegex})\>)|(\+({scrText.CharacterCategorizer.WordRegex})\+)", RegexOptions.Compiled);
			morphophonemicEngine = new StringChangeRuleEngine { CreateNoChangeRules = false };
			foreach (var analysis in wordAnalyses.WordAnalyses)
				TrainMorphophonemic(analysis);
			morphophonemicEngine.FinishTraining();
			lexicon.LexemeAdded += lexicon_LexemeAdded;
		}

		/// <summary>
		/// Returns the cached analyser for this project or builds one through CreateForText.
		/// </summary>
		public static ParatextLexicalAnalyser Get(ScrText scrText)
		{
			return lexicalAnalyserCache.Get(scrText.Guid, s => CreateForText(scrText));
		}

		/// <summary>
		/// Returns null when the project does not match based on stems.
		/// </summary>
		public static ParatextLexicalAnalyser GetBTAnalyserForProject(ScrText scrText)
		{
			if (!scrText.Settings.MatchBasedOnStems)
				return null;

			return GetWhileHandlingErrors(scrText);
		}

		/// <summary>
		/// Returns null if loading is cancelled through the progress dialog.
		/// </summary>
		public static ParatextLexicalAnalyser GetWhileHandlingErrors(ScrText scrText)
		{
			ParatextLexicalAnalyser lexicalAnalyser = null;
			try
			{
				ProgressUtils.Execute(Localizer.Str("Loading morphology data"), CancelModes.None, 
					() => { lexicalAnalyser = Get(scrText); });
			}
			catch (ProgressCancelledException)
			{
			}
			return lexicalAnalyser;
		}

		/// <summary>
		/// For each word yields, in order, the homograph-group cluster, then stored analyses (or,
		/// only if none exist, guesses flagged true), then a stem-group cluster for its lemma; if
		/// requested, phrase clusters follow.
		/// </summary>
		public IEnumerable<LexemeCluster> AnalyseText(string text, bool analysePhrases)
		{
			var charCat = scrText.CharacterCategorizer;
			// The normalized lowercase copy supplies word strings; the original text supplies the
			// ranges attached to clusters.
			string niceText = scrText.Normalize(charCat.ToLower(text), true);
			var sb = new StringBuilder(niceText);
			for (int i = 0; i < sb.Length; i++)
				if (charCat.IsPhraseMedialGap(sb[i]))
					sb[i] = ' ';
			// Two passes collapse runs of up to four spaces to one, e.g. four spaces become two,
			// then one.
			niceText = sb.ToString().Trim(' ').Replace("  ", " ").Replace("  ", " "); // Needed for check below to find weird cases where GetWords returns different numbers of word strings.
			StringRange[] wordRanges = wordParser.ParseWords(text);
			StringRange[] niceWordRanges = wordParser.ParseWords(niceText);
			// When the two parses disagree, the first differing word is traced, and both range
			// arrays are emptied so nothing at all is yielded for this text.
			if (wordRanges.Length != niceWordRanges.Length)
			{
				// report but don't crash if words and niceWord ranges are not consistent.
				int index = 0;
				// Advances to the first position whose normalized, lowercased original word
				// differs from the nice word.
				while (index < wordRanges.Length && index < niceWordRanges.Length && niceWordRanges[index].Substring(niceText) ==
					charCat.ToLower(scrText.Normalize(wordRanges[index].Substring(text), true)))
				{
					index++;
				}
				string wordDiff = "";
				string niceWordDiff = "";
				if (index < wordRanges.Length)
					wordDiff = wordRanges[index].Substring(text);
				if (index < niceWordRanges.Length)
					niceWordDiff = niceWordRanges[index].Substring(niceText);
				Trace.TraceInformation("### {0}", "There was an error parsing the words for the Interlinearizer.");
				Trace.TraceInformation("scrText={0}, text=\"{1}\"", scrText.Name, text);
				Trace.TraceInformation("wordRanges.Length={0}, niceWordRanges.Length={1}, index={2}, wordDiff={3}, niceWordDiff={4}",
					wordRanges.Length, niceWordRanges.Length, index, wordDiff, niceWordDiff);
				if (!alreadyWarned)
				{
					Alert.ShowLater(string.Format(Localizer.Str("There was an error parsing the words for the Interlinearizer.  You should check the {0} language settings."),
						scrText.Name),
						Localizer.Str("Paratext Interlinearizer"), AlertLevel.Warn);
					alreadyWarned = true;
				}
				niceWordRanges = wordRanges = new StringRange[0];
			}

			for (int wordIndex = 0; wordIndex < wordRanges.Length; wordIndex++)
			{
				string word = niceText.Substring(niceWordRanges[wordIndex].Index, niceWordRanges[wordIndex].Length);
				var wordRange = wordRanges[wordIndex];
				yield return new LexemeCluster(CreateWordAnalysis(word, new[] { lexicon.FindOrCreateLexeme(LexemeType.HomographGroup, word) }), wordRange);

				// Stored analyses take precedence; guessing runs only when there are none.
				var analyses = new List<LexemeCluster>(GetWordAnalyses(word).Select(la => new LexemeCluster(la, wordRange, false)));
				if (analyses.Count == 0)
					analyses.AddRange(GuessWordAnalyses(word).Select(la => new LexemeCluster(la, wordRange, true)));
				foreach (LexemeCluster cluster in analyses)
					yield return cluster;

				if (lemmaList != null)
				{
					string lemma = lemmaList[word];
					if (lemma != null)
						yield return new LexemeCluster(CreateWordAnalysis(lemma, new[] { lexicon.FindOrCreateLexeme(LexemeType.StemGroup, lemma) }), wordRange);
				}
			}
			if (analysePhrases)
			{
				// Here wordIndex is the phrase length, so two-word and then three-word phrases are
				// built from every run of adjacent words.
				for (int wordIndex = 2; wordIndex <= 3; wordIndex++)
				{
					for (int startWord = 0; startWord <= wordRanges.Length - wordIndex; startWord++)
					{
						bool containsNonAdjacentWords = false;
						// A phrase is rejected if any character between its words is not a
						// phrase-medial gap.
						for (int index = startWord; index < startWord + wordIndex - 1; index++)
						{
							string betweenWords = text.Substring(wordRanges[index].Index + wordRanges[index].Length,
								wordRanges[index + 1].Index - wordRanges[index].Index - wordRanges[index].Length);
							for (int i = 0; i < betweenWords.Length; i++)
							{
								char ch = betweenWords[i];
								if (!charCat.IsPhraseMedialGap(ch))
									containsNonAdjacentWords = true;
							}
						}
						if (!containsNonAdjacentWords)
						{
							var phraseBuilder = new StringBuilder();
							for (int index = startWord; index < startWord + wordIndex; index++)
							{
								if (index > startWord)
									phraseBuilder.Append(' ');
								phraseBuilder.Append(niceText.Substring(niceWordRanges[index].Index, niceWordRanges[index].Length));
							}
							// Spans from the first word's start to the last word's end in the
							// original text, e.g. words at 0–3 and 4–7 give Index 0, Length 7.
							var phraseRange = new StringRange
							{
								Index = wordRanges[startWord].Index,
								Length = wordRanges[startWord + wordIndex - 1].End - wordRanges[startWord].Index
							};
							yield return new LexemeCluster(CreateWordAnalysis(phraseBuilder.ToString(),
								new[] { lexicon.FindOrCreateLexeme(LexemeType.PhraseGroup, phraseBuilder.ToString()) }), phraseRange);
						}
					}
				}
				// Phrases longer than three words are not built from adjacency; known ones are
				// found by ordinal search in the nice text.
				if (phrases == null)
				{
					phrases = lexicon.Lexemes.Where(l => l.Type == LexemeType.PhraseGroup && l.LexicalForm.Split(' ').Length > 3)
										.Select(l => l.LexicalForm).ToList();
				}
				if (phrases.Count > 0)
				{
					foreach (string word in phrases)
					{
						int startWord;
						int wordIndex = 0;
						do
						{
							// Searching resumes one character past the previous hit, so
							// overlapping occurrences are also found.
							startWord = niceText.IndexOf(word, wordIndex, StringComparison.Ordinal);
							if (startWord >= 0)
							{
								wordIndex = startWord + 1;
								int i = 0;
								// A hit counts only if it starts exactly at a word boundary; hits
								// inside a word are skipped.
								while (i < niceWordRanges.Length && niceWordRanges[i].Index < startWord)
									i++;
								if (i < niceWordRanges.Length && niceWordRanges[i].Index == startWord)
								{
									var phraseRange = new StringRange { Index = wordRanges[i].Index};
									// Such a phrase has at least four words, so its last word is
									// at least three further on; it must also end exactly on a
									// word end.
									i += 3;
									while (i < niceWordRanges.Length && niceWordRanges[i].End < startWord + word.Length)
										i++;
									if (i < niceWordRanges.Length && niceWordRanges[i].End == startWord + word.Length)
									{
										phraseRange.Length = (short)(wordRanges[i].End - phraseRange.Index);
										yield return new LexemeCluster(CreateWordAnalysis(word,
											new[] { lexicon.FindOrCreateLexeme(LexemeType.PhraseGroup, word) }), phraseRange);
									}
								}
							}
						} while (startWord >= 0 && wordIndex < niceText.Length);
					}
				}
			}
		}

		public WordAnalysis CreateWordAnalysis(string word, IEnumerable<Lexeme> lexemes)
		{
			return wordAnalyses.CreateWordAnalysis(word, lexemes);
		}

		/// <summary>
		/// Results depend on the current lexicon and engine rules and are cached until ClearCache
		/// runs.
		/// </summary>
		public IEnumerable<WordAnalysis> GuessWordAnalyses(string word)
		{
			word = scrText.Normalize(word, true);
			List<WordAnalysis> analyses;
			lock (morphCache)
			{
				if (morphCache.TryGetValue(word, out analyses))
					return analyses;
			}
			analyses = new List<WordAnalysis>();
			// Matching uses the rewritten word, but each analysis is recorded under the normalized
			// unshifted word.
			string shiftedWord = ApplyMorphophonemicShift(word);
			if (morphRegex == null)
			{
				// Each alternative list is ordered longest first so the regex tries longer forms
				// before their prefixes.
				var stems = lexicon.Lexemes.Where(l => l.Type == LexemeType.Stem)
					.Distinct()
					.OrderByDescending(l => l.LexicalForm.Length)
					.ToList();
				var prefixes = lexicon.Lexemes.Where(l => l.Type == LexemeType.Prefix && l.LexicalForm.Length > 0)
					.Distinct()
					.OrderByDescending(l => l.LexicalForm.Length)
					.ToList();
				var suffixes = lexicon.Lexemes.Where(l => l.Type == LexemeType.Suffix && l.LexicalForm.Length > 0)
					.Distinct()
					.OrderByDescending(l => l.LexicalForm.Length)
					.ToList();
				// Anchored at both ends, so Matches yields at most one match; with prefixes "un",
				// stem "do" and suffix "ing", "undoing" captures ["un"], "do", ["ing"].
				string analysisPattern = string.Format("^({0})*?({1})({2})*?$",
					string.Join("|", prefixes.Select(p => Regex.Escape(p.LexicalForm))),
					string.Join("|", stems.Select(p => Regex.Escape(p.LexicalForm))),
					string.Join("|", suffixes.Select(p => Regex.Escape(p.LexicalForm))));
				morphRegex = new Regex(analysisPattern);
			}
			foreach (Match match in morphRegex.Matches(shiftedWord))
			{
				var lexemes = new List<Lexeme>();
				// Repeated groups keep one capture per repetition, giving each affix in
				// left-to-right order.
				foreach (Capture capture in match.Groups[1].Captures)
					lexemes.Add(lexicon.FindOrCreateLexeme(LexemeType.Prefix, capture.Value));
				foreach (Capture capture in match.Groups[2].Captures)
					lexemes.Add(lexicon.FindOrCreateLexeme(LexemeType.Stem, capture.Value));
				foreach (Capture capture in match.Groups[3].Captures)
					lexemes.Add(lexicon.FindOrCreateLexeme(LexemeType.Suffix, capture.Value));
				analyses.Add(CreateWordAnalysis(word, lexemes));
			}
			// Statistical guesses are used only when the regex found nothing.
			if (morphGuesses != null && analyses.Count == 0 && morphGuesses.TryGetValue(word, out var list))
				analyses.AddRange(list);
			// When other analyses exist, the whole word as a single stem is appended as an
			// alternative unless already present; when none exist the list stays empty.
			var entireWordStem = new[] { lexicon.FindOrCreateLexeme(LexemeType.Stem, word) };
			if (analyses.Count > 0 && !analyses.Any(ls => ls.SequenceEqual(entireWordStem)))
				analyses.Add(CreateWordAnalysis(word, entireWordStem));
			lock (morphCache)
			{
				morphCache[word] = analyses;
			}
			return analyses;
		}

		/// <summary>
		/// Offers the first stored or guessed analysis (or the bare word) for editing, validating
		/// input with ParseAnalysis, whose message is null when the input parses.
		/// </summary>
		public WordAnalysis AddWordAnalysis(string word, bool allowOnlyOne)
		{
			var selectedAnalysis = GetWordAnalyses(word).Concat(GuessWordAnalyses(word)).FirstOrDefault();
			string selectedAnalysisStr = selectedAnalysis == null ? word : selectedAnalysis.InterlinearDisplayString();
			Func<string, string> analysisFunc = str =>
			{
				string message;
				ParseAnalysis(str, out message);
				return message;
			};
			string input = DefaultPromptUserForString(scrText, selectedAnalysisStr, analysisFunc);
			return AddWordAnalysis(word, input, allowOnlyOne);
		}

		/// <summary>
		/// Returns null when data is null or fails to parse; with allowOnlyOne every existing
		/// analysis of the word is removed first, copied with ToList before removal.
		/// </summary>
		public WordAnalysis AddWordAnalysis(string word, string data, bool allowOnlyOne)
		{
			if (data == null)
				return null;

			string message;
			List<Lexeme> lexemes = ParseAnalysis(data, out message);
			if (lexemes == null || !lexemes.Any())
				return null;

			if (allowOnlyOne)
			{
				foreach (WordAnalysis analysis in wordAnalyses.GetWordAnalyses(word).ToList())
					wordAnalyses.RemoveWordAnalysis(analysis);
			}
			var wa = CreateWordAnalysis(word, lexemes);
			AddWordAnalysis(wa);
			return wa;
		}

		public IEnumerable<WordAnalysis> GetWordAnalyses(string word)
		{
			return wordAnalyses.GetWordAnalyses(word);
		}

		/// <summary>
		/// Unknown lexemes join the lexicon first; the engine is retrained and caches cleared
		/// because both guess regexes and shifts depend on the stored analyses.
		/// </summary>
		public void AddWordAnalysis(WordAnalysis lexemes)
		{
			foreach (Lexeme lexeme in lexemes)
			{
				if (lexicon[lexeme.Id] == null)
					lexicon.AddLexeme(lexeme);
			}
			wordAnalyses.AddWordAnalysis(lexemes);
			TrainMorphophonemic(lexemes);
			morphophonemicEngine.FinishTraining();
			ClearCache();
		}

		public void RemoveWordAnalysis(WordAnalysis lexemes)
		{
			wordAnalyses.RemoveWordAnalysis(lexemes);
		}

		public IEnumerable<WordAnalysis> WordAnalyses
		{
			get { return wordAnalyses.WordAnalyses; }
		}

		public void Save()
		{
			wordAnalyses.Save();
		}

		private void lexicon_LexemeAdded(object sender, LexemeAddedEventArgs e)
		{
			ClearCache();
		}

		/// <summary>
		/// Progress has two steps; statistical guesses are computed only when no lemma list exists.
		/// </summary>
		private static ParatextLexicalAnalyser CreateForText(ScrText scrText)
		{
			using (var progress = Progress.Mgr.StartTask(0, 2))
			{
				var lexicon = LexiconManager.GetInternal(scrText);
				var wordAnalyses = WordAnalysesManager.GetInternal(scrText);
				Progress.Mgr.EndProgressIfCancelled();
				var lemmaList = LemmaList.LoadLemmaList(scrText);
				Progress.Mgr.EndProgressIfCancelled();
				progress.Incr();

				Dictionary<string, List<WordAnalysis>> morphGuesses = null;
				if (lemmaList == null)
					morphGuesses = StatisticalMorphGuesser.FindGuesses(scrText, lexicon, wordAnalyses);

				return new ParatextLexicalAnalyser(scrText, lexicon, wordAnalyses, lemmaList, morphGuesses);
			}
		}

		/// <summary>
		/// Space-separated morphs: "x+" is a prefix, "+x" a suffix, bare "x" a stem; "un+ do +ing"
		/// gives prefix un, stem do, suffix ing. Prefixes must precede and suffixes follow a stem,
		/// and at least one stem is required.
		/// </summary>
		private List<Lexeme> ParseAnalysis(string analysisForm, out string errorMessage)
		{
			errorMessage = null;
			var lexemes = new List<Lexeme>();
			bool foundStem = false;
			string normalizedAnalysisForm = scrText.Normalize(analysisForm, true);
			string[] morphs = normalizedAnalysisForm.Split(new [] {' '}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string morph in morphs)
			{
				LexemeType formType;
				if (morph.StartsWith("+", StringComparison.Ordinal) && !morph.EndsWith("+", StringComparison.Ordinal) && morph.Length > 1)
				{
					formType = LexemeType.Suffix;
					if (!foundStem)
					{
						errorMessage = Localizer.Str("Suffixes must come after a stem.");
						return null;
					}
				}
				else if (!morph.StartsWith("+", StringComparison.Ordinal) && morph.EndsWith("+", StringComparison.Ordinal) && morph.Length > 1)
				{
					formType = LexemeType.Prefix;
					if (foundStem)
					{
						errorMessage = Localizer.Str("Prefixes must come before a stem.");
						return null;
					}
				}
				else if (!morph.StartsWith("+", StringComparison.Ordinal) && !morph.EndsWith("+", StringComparison.Ordinal))
				{
					formType = LexemeType.Stem;
					foundStem = true;
				}
				else
				{
					errorMessage = string.Format(Localizer.Str("Invalid analysis format: {0}"), morph);
					return null;
				}
				List<Lexeme> lst = HandleInfixes(morph, formType, out errorMessage);
				if (lst == null)
					return null;
				lexemes.AddRange(lst);
			}

			if (!foundStem)
			{
				errorMessage = Localizer.Str("Analysis must contain a stem.");
				return null;
			}
			return lexemes;
		}

		/// <summary>
		/// Returns infix lexemes before the primary lexeme; "a&lt;b&gt;c" as a stem yields infix
		/// "b" then stem "ac".
		/// </summary>
		private List<Lexeme> HandleInfixes(string str, LexemeType primaryType, out string errorMessage)
		{
			if (str.EndsWith(">", StringComparison.Ordinal))
			{
				errorMessage = Localizer.Str("Infix can not occur at the end of a stem, prefix or suffix.");
				return null;
			}

			var ret = new List<Lexeme>();
			// if it has infixes, handle them
			string rstr;
			string root = str.Trim('+');
			if (root.Contains('<') || root.Contains('>') || root.Contains('+'))
			{
				List<string> infixes = GetInfixes(root, out rstr, out errorMessage);
				if (infixes == null)
					return null;
				for (int i = 0; i < infixes.Count; i++)
				{
					ret.Add(lexicon.FindOrCreateLexeme(LexemeType.Infix, infixes[i].Substring(0, infixes[i].Length)));
				}
			}
			else
				rstr = str.Trim('+');

			Lexeme primaryLexeme = lexicon.FindOrCreateLexeme(primaryType, rstr);
			ret.Add(primaryLexeme);

			errorMessage = null;
			return ret;
		}

		/// <summary>
		/// Matches are removed from last to first so earlier match indices stay valid, while
		/// Insert(0) keeps infixes in left-to-right order.
		/// </summary>
		private List<string> GetInfixes(string str, out string remainingStr, out string errorMessage)
		{
			var infixes = new List<string>();
			MatchCollection matches = infixWithinMorphmeme.Matches(str);
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				infixes.Insert(0, matches[i].Value.Trim('<', '>', '+'));
				str = str.Remove(matches[i].Index, matches[i].Length);
			}

			// Last, remaining string is not infix? Done; return it for remaining processing.
			remainingStr = str;
			// Any bracket or plus left after removing matched infixes means the input was
			// malformed.
			if (remainingStr.Contains('<') || remainingStr.Contains('>'))
			{
				errorMessage = Localizer.Str("Analysis has an unmatched '<' or '>'.");
				return null;
			}
			if (remainingStr.Contains('+'))
			{
				errorMessage = Localizer.Str("Analysis has missing space before or after '+'.");
				return null;
			}

			errorMessage = null;
			return infixes;
		}

		/// <summary>
		/// Keys are collected first so the cache is not modified while its entries are enumerated.
		/// </summary>
		private static void EntireProjectChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			List<HexId> ids = new List<HexId>();
			foreach (var entry in lexicalAnalyserCache.Entries)
			{
				if (writeScope.Contains(WriteScope.ProjectData(entry.Value.scrText)))
				{
					ids.Add(entry.Key);
				}
			}
			foreach (HexId key in ids)
				lexicalAnalyserCache.RemoveKey(key);
		}

		/// <summary>
		/// Pairs the surface word with its lexical forms joined without separators, so the engine
		/// learns rewrites that let morphRegex match surface words.
		/// </summary>
		private void TrainMorphophonemic(WordAnalysis lexemes)
		{
			string lf = string.Join("", lexemes.Select(l => l.LexicalForm));
			morphophonemicEngine.Train(lexemes.Word, lf);
		}

		internal string ApplyMorphophonemicShift(string word)
		{
			return morphophonemicEngine.ApplyRules(word);
		}

		private void ClearCache()
		{
			lock (morphCache)
			{
				morphCache.Clear();
			}
			// strictMorphRegex is reset too, so it is rebuilt from the current analyses.
			strictMorphRegex = null;
			// Both are rebuilt lazily on next use from the updated lexicon.
			morphRegex = null;
			phrases = null;
		}

		/// <summary>
		/// Unlike guessing, allows at most one prefix and one suffix, and only forms taken from
		/// stored analyses.
		/// </summary>
		public bool HasStrictWordAnalyses(string word)
		{
			word = scrText.Normalize(word, true);
			string shiftedWord = ApplyMorphophonemicShift(word);
			if (strictMorphRegex == null)
				strictMorphRegex = BuildStrictMorphRegex();
			return strictMorphRegex.Matches(shiftedWord).Count > 0;
		}

		private Regex BuildStrictMorphRegex()
		{
			string analysisPattern = string.Format("^({0})?({1})({2})?$",
				string.Join("|", GetStrictForms(LexemeType.Prefix)),
				string.Join("|", GetStrictForms(LexemeType.Stem)),
				string.Join("|", GetStrictForms(LexemeType.Suffix)));
			return new Regex(analysisPattern);
		}

		private IEnumerable<string> GetStrictForms(LexemeType lexemeType)
		{
			// Per analysis, all lexemes of the type are concatenated, e.g. prefixes "re" and "un"
			// give "reun"; the dictionary removes duplicates.
			var forms = new Dictionary<string, int>();
			foreach (WordAnalysis analysis in wordAnalyses.WordAnalyses)
			{
				string form = "";
				foreach (Lexeme lexeme in analysis)
				{
					if (lexeme.Type == lexemeType)
						form += lexeme.LexicalForm;
				}
				if (form != "")
					forms[form] = 1;
			}
			// Longest first so the alternation prefers longer forms; escaped so regex characters
			// match literally.
			return forms.Keys.OrderByDescending(form => form.Length).Select(Regex.Escape);
		}
	}
}
