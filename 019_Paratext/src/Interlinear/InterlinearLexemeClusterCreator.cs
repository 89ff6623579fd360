/*
 * Builds interlinear clusters for a text by pairing each lexeme cluster with a gloss choice for
 * each of its lexemes. Every lexeme starts with a gloss from the gloss guesser. Saved ClusterData
 * that matches a cluster's id then marks the cluster selected and may set each lexeme to excluded
 * or to a saved specific sense. Lexemes left without a saved sense, but with senses glossed in the
 * gloss language, take the sense guesser's pick. A final pass derives each lexeme's cased gloss
 * from the cluster's surface text.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.Linguistics;

namespace Paratext.Interlinear
{
    public class InterlinearLexemeClusterCreator
    {
        private readonly Linguistics.LexemeGlossGuesser lexemeGlossGuesser;
        private readonly LexemeSenseGuesser lexemeSenseGuesser;

        private readonly string glossLanguage;
        private readonly GlossCaseAdjuster glossCaseAdjuster;

        public InterlinearLexemeClusterCreator(Linguistics.LexemeGlossGuesser lexemeGlossGuesser,
            LexemeSenseGuesser lexemeSenseGuesser, string glossLanguage, GlossCaseAdjuster glossCaseAdjuster)
        {
            this.lexemeGlossGuesser = lexemeGlossGuesser;
            this.lexemeSenseGuesser = lexemeSenseGuesser;
            this.glossLanguage = glossLanguage;
            this.glossCaseAdjuster = glossCaseAdjuster;
        }

        /// <summary>
        /// Builds the clusters and fills them in three passes: guess glosses, apply saved data or
        /// sense defaults, then adjust case.
        /// </summary>
        public List<InterlinearLexemeCluster> Create(string text, IEnumerable<LexemeCluster> lexemeClusters, IEnumerable<ClusterData> clusterDatas)
        {
            // ToList materializes the clusters once, so the changes made by the later loops land
            // on the same objects that are returned; a lazy query would rebuild fresh, unmodified
            // objects.
            var ilcs = lexemeClusters.Select(lc => new InterlinearLexemeCluster
            {
                Cluster = lc,
                Lexemes = lc.Morphology.Select(GuessLexeme).ToArray(),
            }).ToList();

            // If two saved entries share an id, only the first is kept.
            var clusterDataLookup = new Dictionary<string, ClusterData>();
            foreach (var clusterData in clusterDatas)
            {
                var id = clusterData.Id;
                if (!clusterDataLookup.ContainsKey(id))
                    clusterDataLookup[id] = clusterData;
            }

            foreach (var ilc in ilcs)
            {
                ClusterData cdata;
                // On a miss, TryGetValue leaves cdata null, so the cluster stays unselected and
                // its lexemes skip the saved-data branch.
                if (clusterDataLookup.TryGetValue(ilc.Cluster.Id, out cdata))
                {
                    ilc.Selected = true;
                }

                for (var lexNum = 0; lexNum < ilc.Lexemes.Length; lexNum++)
                {
                    var ilex = ilc.Lexemes[lexNum];
                    LexiconSense[] sensesWithGloss = GetSensesWithGloss(ilex.Lexeme);

                    if (cdata != null)
                    {
                        // An excluded cluster marks every lexeme Excluded and keeps its guessed
                        // gloss text.
                        if (cdata.Excluded)
                        {
                            ilex.GlossState = GlossStates.Excluded;
                            continue;
                        }
                        // Saved lexemes are matched by position, so lexeme number 2 of the cluster
                        // uses the sense id saved for lexeme number 2.
                        var sense = sensesWithGloss.FirstOrDefault(s => s.Id == cdata.Lexemes[lexNum].SenseId);
                        if (sense != null)
                        {
                            ilex.GlossState = GlossStates.Specific;
                            // The sense came from sensesWithGloss, so a gloss in glossLanguage
                            // exists for it.
                            ilex.GlossText = sense.Glosses.First(gloss => gloss.Language == glossLanguage).Text;
                            ilex.SenseId = sense.Id;
                            ilex.Score = 1;
                            continue;
                        }
                    }
                    // Reached when there is no saved data or the saved sense is no longer glossed.
                    // Without glossed senses, the lexeme keeps the Guess state from GuessLexeme.
                    if (sensesWithGloss.Length > 0)
                    {
                        var guessedSense = lexemeSenseGuesser.GuessSense(ilc.Cluster, lexNum);
                        ilex.GlossText = guessedSense.Glosses.First(gloss => gloss.Language == glossLanguage).Text;
                        ilex.SenseId = guessedSense.Id;
                        // DefaultMultiple marks a sense chosen among several senses of the lexicon;
                        // DefaultSingle the lexicon's only sense.
                        ilex.GlossState = sensesWithGloss.Length > 1 ? GlossStates.DefaultMultiple : GlossStates.DefaultSingle;
                        ilex.Score = 1;
                    }
                }
            }

            // This runs after every gloss text is final. Each gloss is cased against its cluster's
            // own substring of text; a cluster at index 0 with length 5 in "Jesus wept" passes
            // "Jesus".
            foreach (var ilc in ilcs)
            {
                foreach (var lexeme in ilc.Lexemes)
                {
                    lexeme.CasedGlossText = glossCaseAdjuster.Adjust(lexeme.GlossText, ilc.Cluster.TextRange.Substring(text));
                }
            }

            return ilcs;
        }

        /// <summary>
        /// Each lexeme starts in the Guess state. Prefixes are not sent to the gloss guesser, so
        /// they get empty text and score 0, as does any lexeme with no guess.
        /// </summary>
        private InterlinearLexeme GuessLexeme(Lexeme lexeme)
        {
            GlossGuess guess = null;
            if (lexeme.Type != LexemeType.Prefix)
                guess = (lexemeGlossGuesser.GuessGlosses(lexeme)).FirstOrDefault();
            return new InterlinearLexeme
            {
                Lexeme = lexeme,
                GlossState = GlossStates.Guess,
                GlossText = guess != null ? guess.Gloss : "",
                Score = guess != null ? guess.Score : 0,
            };
        }

        /// <summary>
        /// Keeps only senses that carry at least one gloss in glossLanguage; the array is empty
        /// when none do.
        /// </summary>
        private LexiconSense[] GetSensesWithGloss(Lexeme lexeme)
        {
            return lexeme.Senses.Where(sense => sense.Glosses.Any(gloss => gloss.Language == glossLanguage)).ToArray();
        }
    }
}
