/*
 * Edits the interlinear record of one verse. It stores which lexeme clusters (normal words,
 * phrases, word parses) and senses are chosen in a VerseData, adds and removes phrase lexemes in a
 * LexiconV2, and records word analyses. It also keeps the caller's list of forced phrases.
 * LinkPhrase and UnlinkPhrase build new phrases through SelectPhrase, which goes through
 * SelectCluster. SelectCluster replaces any overlapping stored cluster of the same type.
 * Selections, approvals of word parses and gloss removal clear verseData.Hash, and only
 * ApproveVerse sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;

namespace Paratext.Interlinear
{
    public class InterlinearController
    {
        private readonly LexiconV2 lexicon;
        private readonly VerseData verseData;
        private readonly WordAnalyses wordAnalyses;
        private readonly string glossLanguage;
        /// <summary>
        /// The caller's list itself is held, not a copy, so the Add and Remove calls in
        /// SelectPhrase and RemovePhrase change the caller's list.
        /// </summary>
        private readonly List<Lexeme> forcedPhrases;

		public InterlinearController(LexiconV2 lexicon, VerseData verseData, WordAnalyses wordAnalyses, string glossLanguage, List<Lexeme> forcedPhrases)
		{
			this.lexicon = lexicon;
			this.verseData = verseData;
			this.wordAnalyses = wordAnalyses;
			this.glossLanguage = glossLanguage;
			this.forcedPhrases = forcedPhrases;
		}

        /// <summary>
        /// Splits the first used phrase that overlaps the gap, then rebuilds a phrase from the
        /// normal words on each side that still has two or more words. For example, splitting "a b
        /// c d" between b and c gives "a b" and "c d". Splitting between a and b leaves "a" as a
        /// plain word and makes "b c d".
        /// </summary>
        public void UnlinkPhrase(InterlinearVerse interlinearVerse,StringRange gap)
        {
            var phraseIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
                ilc.Cluster.Type == LexemeClusterType.Phrase &&
                ilc.Cluster.TextRange.Overlaps(gap));

            if (phraseIlc == null)
                return;

            // Only the first lexeme's senses are checked, and only glosses in glossLanguage count;
            // glosses in other languages do not block the split.
            if (phraseIlc.Lexemes[0].Lexeme.Senses.Any(s => s.Glosses.Any(g => g.Language == glossLanguage)))
                throw new PhraseHasGlossesException(phraseIlc);

            // Despite its name, trailingWords holds the normal words from the phrase start up to
            // the gap, and leadingWords holds those from the gap end to the phrase end.
            var trailingWords = interlinearVerse.UsedInterlinearLexemeClusters
                .Where(ilc => ilc.Cluster.Type == LexemeClusterType.Normal &&
                             ilc.Cluster.TextRange.Index < gap.Index &&
                             ilc.Cluster.TextRange.Index >= phraseIlc.Cluster.TextRange.Index).ToList();
            
            var leadingWords = interlinearVerse.UsedInterlinearLexemeClusters
                .Where(ilc => ilc.Cluster.Type == LexemeClusterType.Normal &&
                              ilc.Cluster.TextRange.Index >= gap.End &&
                              ilc.Cluster.TextRange.Index < phraseIlc.Cluster.TextRange.End).ToList();

            if (trailingWords.Count > 1)
            {
                var phrase = string.Join(" ", trailingWords.Select(ilc => ilc.Lexemes[0].Lexeme.LexicalForm));
                // The length runs from the first word's start to the last word's end, so words at
                // 10–13 and 14–18 give StringRange(10, 8).
                var textRange = new StringRange(trailingWords[0].Cluster.TextRange.Index, 
                    trailingWords[trailingWords.Count - 1].Cluster.TextRange.End - trailingWords[0].Cluster.TextRange.Index);
                SelectPhrase(interlinearVerse, phrase, textRange);
            }

            if (leadingWords.Count > 1)
            {
                var phrase = string.Join(" ", leadingWords.Select(ilc => ilc.Lexemes[0].Lexeme.LexicalForm));
                var textRange = new StringRange(leadingWords[0].Cluster.TextRange.Index,
                    (leadingWords[leadingWords.Count - 1].Cluster.TextRange.End - leadingWords[0].Cluster.TextRange.Index));

                SelectPhrase(interlinearVerse, phrase, textRange);
            }

            // Because force is false, the old lexeme stays in the lexicon if it has senses in any
            // language, but it is always dropped from forcedPhrases.
            RemovePhrase(phraseIlc.Lexemes[0].Lexeme, false);
        }

        /// <summary>
        /// Reverses ExcludePhraseUsage by clearing Excluded on the matching stored cluster. It
        /// throws if no phrase overlaps the gap, and does nothing if no cluster data was stored.
        /// </summary>
        public void RelinkPhrase(InterlinearVerse interlinearVerse, StringRange gap)
        {
            var phraseIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
                ilc.Cluster.Type == LexemeClusterType.Phrase &&
                ilc.Cluster.TextRange.Overlaps(gap));

            if (phraseIlc == null)
                throw new ArgumentException("Gap is not a phrase");

			var removedUsage = verseData.Clusters.FirstOrDefault(cd => cd.Matches(phraseIlc.Cluster));
			if (removedUsage != null)
				removedUsage.Excluded = false;
		}

		/// <summary>
		/// Joins the cluster that ends at the gap start to the cluster that begins at the gap end.
		/// On each side a phrase is preferred over a normal word, so linking a phrase to a word
		/// extends the phrase's lexical form.
		/// </summary>
		public void LinkPhrase(InterlinearVerse interlinearVerse, StringRange gap)
		{
			var firstIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
				ilc.Cluster.Type == LexemeClusterType.Phrase && ilc.Cluster.TextRange.End == gap.Index);

			if (firstIlc == null)
			{
				firstIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
					ilc.Cluster.Type == LexemeClusterType.Normal && ilc.Cluster.TextRange.End == gap.Index);
			}

			if (firstIlc == null)
				throw new ArgumentException("Word before gap not found");

			var lastIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
				ilc.Cluster.Type == LexemeClusterType.Phrase && ilc.Cluster.TextRange.Index == gap.End);
			
			if (lastIlc == null)
			{
				lastIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
					ilc.Cluster.Type == LexemeClusterType.Normal && ilc.Cluster.TextRange.Index == gap.End);
			}

			if (lastIlc == null)
				throw new ArgumentException("Word after gap not found");
			
			var phrase = firstIlc.Lexemes[0].Lexeme.LexicalForm + " " + lastIlc.Lexemes[0].Lexeme.LexicalForm;
			var textRange = new StringRange(firstIlc.Cluster.TextRange.Index, lastIlc.Cluster.TextRange.End - firstIlc.Cluster.TextRange.Index);
			SelectPhrase(interlinearVerse, phrase, textRange);

			// This runs after SelectPhrase, so the new phrase is already selected. An old phrase
			// that has senses is left in both the lexicon and forcedPhrases.
			if (firstIlc.Cluster.Type == LexemeClusterType.Phrase && !firstIlc.Lexemes[0].Lexeme.Senses.Any())
				RemovePhrase(firstIlc.Lexemes[0].Lexeme, false);

			if (lastIlc.Cluster.Type == LexemeClusterType.Phrase && !lastIlc.Lexemes[0].Lexeme.Senses.Any())
				RemovePhrase(lastIlc.Lexemes[0].Lexeme, false);
		}

		/// <summary>
		/// If no data is stored for the cluster, it creates data with every sense null, so the
		/// exclusion is stored and RelinkPhrase can find it later.
		/// </summary>
		public void ExcludePhraseUsage(InterlinearLexemeCluster lexemeCluster)
        {
            var cluster = verseData.Clusters.FirstOrDefault(cd => cd.Matches(lexemeCluster.Cluster));
			if (cluster == null)
			{
				cluster = new ClusterData
				{
					TextRange = lexemeCluster.Cluster.TextRange,
					Lexemes = lexemeCluster.Cluster.Morphology.Select(lexeme => new LexemeData {LexemeId = lexeme.Id, SenseId = null}).ToList()
				};

				verseData.Clusters.Add(cluster);
            }

            cluster.Excluded = true;
        }

        /// <summary>
        /// The lexicon entry is deleted only when forced or when the phrase has no senses, but the
        /// forcedPhrases removal happens in every case.
        /// </summary>
        public void RemovePhrase(Lexeme phrase, bool force)
        {
            if (force || !phrase.Senses.Any())
            {
                lexicon.RemoveLexeme(phrase);
            }

            forcedPhrases.Remove(phrase);
        }

        public void SelectGloss(InterlinearVerse interlinearVerse, LexemeCluster cluster, int lexemeNum, string senseId)
        {
            // Builds one entry per morpheme with senseId only at lexemeNum. For three morphemes
            // and lexemeNum 1 this gives [null, id, null], and the nulls leave existing senses
            // unchanged.
            SelectCluster(interlinearVerse, cluster, Enumerable.Range(0, cluster.Morphology.Count()).Select(i => i == lexemeNum ? senseId : null).ToArray());

            UnapproveVerse();
        }

        /// <summary>
        /// senseIds needs at least as many entries as cluster.Morphology, or the loop indexes past
        /// its end. A null entry keeps the stored sense.
        /// </summary>
        public void SelectCluster(InterlinearVerse interlinearVerse, LexemeCluster cluster, string[] senseIds)
        {
            var conflictingClusters = interlinearVerse.AllInterlinearLexemeClusters
                .Where(ilc => ilc.Cluster.TextRange.Overlaps(cluster.TextRange) && ilc.Cluster.Type == cluster.Type && ilc.Cluster.Id != cluster.Id)
                .Select(ilc => ilc.Cluster).ToList();

			// Only clusters of the same type and a different Id are removed, so a phrase and the
			// normal words under it can both keep stored data.
			verseData.Clusters.RemoveAll(cd => conflictingClusters.Any(cd.Matches));

			var clusterData = verseData.Clusters.FirstOrDefault(cd => cd.Matches(cluster));

            if (clusterData == null)
            {
                clusterData = new ClusterData
                {
                    TextRange = cluster.TextRange,
					Lexemes = cluster.Morphology.Select(lexeme => new LexemeData {LexemeId = lexeme.Id, SenseId = null}).ToList()
				};

				verseData.Clusters.Add(clusterData);
			}

			for (var i = 0; i < cluster.Morphology.Count(); i++)
			{
				if (senseIds[i] == null)
					continue;

				clusterData.Lexemes[i].SenseId = senseIds[i];
			}

            if (cluster.Type == LexemeClusterType.WordParse)
                ApproveWordParse(interlinearVerse, cluster);

            UnapproveVerse();
        }

        /// <summary>
        /// Records the parse as a word analysis of the normal word that has exactly the same range,
        /// unless an equal morpheme sequence is already stored. A null lexical form returns early
        /// without clearing the hash.
        /// </summary>
        public void ApproveWordParse(InterlinearVerse interlinearVerse, LexemeCluster cluster)
        {
            var baseIlc = interlinearVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc =>
                ilc.Cluster.Type == LexemeClusterType.Normal && ilc.Cluster.TextRange.Equals(cluster.TextRange));

            if (baseIlc != null)
            {
                string form = baseIlc.Lexemes[0].Lexeme.LexicalForm;
                if (form == null)
	                return;

                if (!wordAnalyses.GetWordAnalyses(form)
	                .Any(lxs => lxs.SequenceEqual(cluster.Morphology)))
				{
					wordAnalyses.AddWordAnalysis(cluster.Morphology);
                }
            }

            UnapproveVerse();
        }

        public LexiconSense AddGloss(Lexeme lexeme, string gloss)
        {
            // A new sense is added every time, even if the same gloss text exists;
            // FindExistingGloss is the lookup for reuse.
            var sense = lexeme.AddSense();
            sense.AddGloss(glossLanguage, gloss);

            return sense;
        }

        public LexiconSense FindExistingGloss(Lexeme lexeme, string glossToCheck)
        {
            // string.Equals here is ordinal and case-sensitive.
            return lexeme.Senses.FirstOrDefault(sense => sense.Glosses.Any(gloss => gloss.Language == glossLanguage && gloss.Text.Equals(glossToCheck)));
        }

        /// <summary>
        /// Removes only the glossLanguage gloss. The sense is deleted once no gloss in any language
        /// remains, and an unknown senseId does nothing.
        /// </summary>
        public void RemoveGloss(Lexeme lexeme, string senseId)
        {
            var senseToRemove = lexeme.Senses.FirstOrDefault(sense => sense.Id == senseId);
            if (senseToRemove == null)
                return;

            senseToRemove.RemoveGloss(glossLanguage);

			if (!senseToRemove.Glosses.Any())
				lexeme.RemoveSense(senseToRemove);

			verseData.Hash = null;
        }

        public void EditGloss(Lexeme lexeme, string senseId, string gloss)
        {
            // First throws if no sense has senseId.
            var sense = lexeme.Senses.First(s => s.Id == senseId);
            sense.RemoveGloss(glossLanguage);
            // The edited sense has already lost its glossLanguage gloss, so a match here must be
            // another sense. That sense is not duplicated, and the edited sense is deleted if it
            // is left empty.
            if (lexeme.Senses.Any(s => s.Glosses.Any(g => g.Language == glossLanguage && g.Text == gloss)))
            {
                if (!sense.Glosses.Any())
                    lexeme.RemoveSense(sense);
            }
            else
            {
                sense.AddGloss(glossLanguage, gloss);
            }
        }

        public void UnapproveVerse()
        {
            verseData.Hash = null;
        }

        /// <summary>
        /// For each used cluster, it puts missing lexemes into the lexicon and turns guessed
        /// glosses into senses. It reuses a sense with the same gloss text or adds one, then stores
        /// the selection. Word parses are skipped unless includeWordParses is set.
        /// </summary>
        public void ApproveVerse(InterlinearVerse interlinearVerse, bool includeWordParses)
        {
            foreach (var ilc in interlinearVerse.UsedInterlinearLexemeClusters)
            {
				if (!includeWordParses && ilc.Cluster.Type == LexemeClusterType.WordParse)
					continue;

				var senseIds = new List<string>();
                foreach (var ilexeme in ilc.Lexemes)
                {
                    if (lexicon[ilexeme.Lexeme.Id] == null)
                        lexicon.AddLexeme(ilexeme.Lexeme);

                    if (ilexeme.GlossState == GlossStates.Guess)
                    {
	                    var sense = ilexeme.Lexeme.Senses.FirstOrDefault(s => s.Glosses.Any(lg => (lg.Language == glossLanguage && lg.Text == ilexeme.GlossText)));

						if (sense == null)
							sense = AddGloss(ilexeme.Lexeme, ilexeme.GlossText);
						
                        senseIds.Add(sense.Id);
                    }
                    else
                    {
                        senseIds.Add(ilexeme.SenseId);
                    }
                }

                SelectCluster(interlinearVerse, ilc.Cluster, senseIds.ToArray());
            }

            // The hash is set last because each SelectCluster call above clears it.
            verseData.Hash = VerseData.ComputeHash(interlinearVerse.Usfm);
        }

        public void EditPunctuation(StringRange range, string beforeText, string afterText)
		{
			// Any stored punctuation that overlaps the range is replaced by this single entry.
			verseData.Punctuations.RemoveAll(pd => pd.TextRange.Overlaps(range));
			verseData.Punctuations.Add(new PunctuationData {BeforeText = beforeText, AfterText = afterText, TextRange = range});
		}

		/// <summary>
		/// Gets the first phrase homograph for the text, adds it to forcedPhrases once and to the
		/// lexicon if absent. It then selects a one-lexeme cluster with no sense, which drops any
		/// overlapping phrase data.
		/// </summary>
		private void SelectPhrase(InterlinearVerse interlinearVerse, string phrase, StringRange textRange)
		{
			var lexeme = lexicon.FirstHomograph(LexemeType.Phrase, phrase);
			if (!forcedPhrases.Contains(lexeme))
				forcedPhrases.Add(lexeme);

			if (lexicon[lexeme.Id] == null)
				lexicon.AddLexeme(lexeme);

			var cluster = new LexemeCluster(wordAnalyses.CreateWordAnalysis(phrase, new[] {lexeme}), textRange, false);
			SelectCluster(interlinearVerse, cluster, new string[] {null});
		}
	}

	[Serializable]
	public class PhraseHasGlossesException : ApplicationException
	{
		/// <summary>
		/// Carries the phrase cluster whose glosses blocked UnlinkPhrase so the catcher can show
		/// which phrase it was.
		/// </summary>
		public PhraseHasGlossesException(InterlinearLexemeCluster phrase)
		{
			Phrase = phrase;
		}

		public InterlinearLexemeCluster Phrase { get; private set; }
	}
}
