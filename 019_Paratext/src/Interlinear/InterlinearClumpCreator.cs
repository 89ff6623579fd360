using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using PtxUtils;

namespace Paratext.Interlinear
{
	/// <summary>
	/// A clump is a phrase of words lexified as a single entity, where some of the glosses are
	/// naturally ours, and the rest glossed with the parse words.
	/// </summary>
	public class InterlinearClump : InterlinearItem
	{
		public InterlinearLexemeCluster Phrase;
		public List<InterlinearClumpWord> Words;
		public List<string> Gaps;

		public StringRange TextRange
		{
			// A single-word clump has no phrase, so its range comes from its only word; Words must
			// hold at least one entry.
			get { return Phrase != null ? Phrase.Cluster.TextRange : Words[0].Word.Cluster.TextRange; }
		}
	}

	public class InterlinearClumpWord
	{
		public InterlinearLexemeCluster Word;
		public string Text;
		public InterlinearLexemeCluster Parse;
	}

	public class InterlinearClumpCreator
	{
		private readonly LexiconV2 lexicon;
		private readonly List<Lexeme> forcedPhrases;
		private readonly string glossLanguage;
		private readonly bool relatedLanguages;

		public InterlinearClumpCreator(LexiconV2 lexicon, List<Lexeme> forcedPhrases, string glossLanguage, bool relatedLanguages)
		{
			this.lexicon = lexicon;
			this.forcedPhrases = forcedPhrases;
			this.glossLanguage = glossLanguage;
			this.relatedLanguages = relatedLanguages;
		}

		public List<InterlinearClump> Create(string text, IEnumerable<InterlinearLexemeCluster> ilcs)
		{
			// first, get the words
			List<InterlinearClumpWord> words = ilcs.Where(ilc => ilc.Cluster.Type == LexemeClusterType.Single)
				.Select(ilc => new InterlinearClumpWord {Word = ilc, Text = ilc.Cluster.TextRange.Substring(text)}).ToList();
			ILookup<StringRange, InterlinearLexemeCluster> parses = ilcs.Where(ilc => ilc.Cluster.Type == LexemeClusterType.Parse).ToLookup(ilc => ilc.Cluster.TextRange);
			foreach (InterlinearClumpWord word in words)
			{
				// find parse that covers this word
				word.Parse = parses[word.Word.Cluster.TextRange].OrderByDescending(GetParsePriority).FirstOrDefault();
				if (word.Parse != null)
				{
					InterlinearLexeme parseLexeme = word.Word.Lexemes[0];
					// For related languages an unglossed word may take the parse's lexeme glosses
					// joined with no separator, but only if every parse lexeme has a gloss.
					if (relatedLanguages && parseLexeme.GlossText == "")
					{
						if (word.Parse.Lexemes.All(l => l.GlossText != ""))
						{
							parseLexeme.GlossText = String.Join("", word.Parse.Lexemes.Select(l => l.GlossText));
							int i = 0;
							// Only the first piece keeps its casing, so a capitalised word yields
							// a capitalised joined gloss.
							parseLexeme.CasedGlossText = String.Join("", word.Parse.Lexemes.Select(l => i++ == 0 ? l.CasedGlossText : l.GlossText));
							// need a higher score that phrase lexeme so they don't get overridden, but lower than affixes so they do
							parseLexeme.Score = 0.5;
							continue;
						}
					}

					// get the analyzed gloss in correct language
					LanguageText gloss = word.Parse.Cluster.Morphology.GetAnalysisGloss(glossLanguage);
					if (!String.IsNullOrEmpty(gloss?.Text))
					{
						parseLexeme.GlossText = gloss.Text;
						parseLexeme.CasedGlossText = gloss.Text;
					}
					else
					{
						// find root lexeme
						InterlinearLexeme root = word.Parse.Lexemes.FirstOrDefault(il => il.Lexeme.Type == LexemeType.Root);
						// A root gloss replaces the word's own only when the root scores more than
						// twice as high, and the stored score is then halved; a root at 0.8 over a
						// word at 0.3 leaves the word at 0.4.
						if (root != null && root.Score > parseLexeme.Score * 2)
						{
							parseLexeme.GlossText = root.GlossText;
							parseLexeme.CasedGlossText = root.CasedGlossText;
							parseLexeme.Score = root.Score / 2;
						}
					}
				}
			}

			// now, collect all the phrase lexemes, in priority order
			List<InterlinearLexemeCluster> phrases = ilcs.Where(ilc => ilc.Cluster.Type == LexemeClusterType.Phrase
				&& (forcedPhrases.Contains(ilc.Lexemes[0].Lexeme)
				|| lexicon[ilc.Lexemes[0].Lexeme.Id] != null
				&& lexicon[ilc.Lexemes[0].Lexeme.Id].Senses.Any(s => s.Glosses.Any(g => g.Language == glossLanguage)))).OrderByDescending(ilc => GetPhrasePriority(ilc)).ToList();

			// now, we're going to remove any phrases that are completely covered by other higher scoring phrases
			var finalPriorityPhrases = new List<InterlinearLexemeCluster>();
			foreach (InterlinearLexemeCluster phrase in phrases)
			{
				// Any overlap, not just full coverage, drops the lower-priority phrase, so kept
				// phrases never share text.
				if (!finalPriorityPhrases.Any(ph => ph.Cluster.TextRange.Overlaps(phrase.Cluster.TextRange)))
				{
					finalPriorityPhrases.Add(phrase);
				}
			}

			var clumps = new List<InterlinearClump>();
			foreach (InterlinearLexemeCluster phrase in finalPriorityPhrases)
			{
				List<InterlinearClumpWord> phraseWords = words.Where(cw => cw.Word.Cluster.TextRange.Overlaps(phrase.Cluster.TextRange)).ToList();
				var phraseGaps = new List<string>();
				// Gaps hold the text between consecutive phrase words, one fewer than the words.
				for (int i = 0; i < phraseWords.Count - 1; i++)
				{
					phraseGaps.Add(text.Substring(phraseWords[i].Word.Cluster.TextRange.End,
						phraseWords[i + 1].Word.Cluster.TextRange.Index - phraseWords[i].Word.Cluster.TextRange.End));
				}
				clumps.Add(new InterlinearClump {Phrase = phrase, Words = phraseWords, Gaps = phraseGaps});
				// Words taken by a phrase are removed so each word lands in exactly one clump.
				words.RemoveAll(cw => cw.Word.Cluster.TextRange.Overlaps(phrase.Cluster.TextRange));
			}

			// now, we're going to add all the "normal" words
			clumps.AddRange(words.Select(cw => new InterlinearClump {Words = new List<InterlinearClumpWord> {cw}, Gaps = new List<string>()}));
			// now sort by their start offset
			return clumps.OrderBy(cl => cl.TextRange.Index).ToList();
		}

		private static int GetParsePriority(InterlinearLexemeCluster parseIlc)
		{
			if (parseIlc.Selected)
				return 1000;

			return parseIlc.Lexemes.Sum(il => (int) il.GlossState);
		}

		private static int GetPhrasePriority(InterlinearLexemeCluster phraseIlc)
		{
			if (phraseIlc.Selected)
				return 1000000;

			return phraseIlc.Lexemes.Sum(il => (int) il.GlossState) * 1000 + phraseIlc.Lexemes[0].Lexeme.LexicalForm.Length;
		}
	}
}
