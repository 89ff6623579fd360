/*
 * Builds a table of guessed word analyses from the project's own text. It first tries to load a
 * stored morphology, passing a cutoff based on the newest book file write time. If nothing loads,
 * it parses the corpus and creates the morphology. Then every surface form of every inflected
 * group is turned into a word analysis made of prefix, stem and suffix lexemes, found or created
 * in the given lexicon. Progress advances once after the load attempt and once after the parse
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.LexicalContracts;
using Paratext.Data;
using PtxUtils;
using Paratext.Data.Linguistics;

namespace Paratext.Data.Linguistics
{
    // == Statistical Guesser ==
    public static class StatisticalMorphGuesser
    {
        // Finds guesses from the text
        public static Dictionary<string, List<WordAnalysis>> FindGuesses(Data.ScrText scrText, Lexicon lexicon, WordAnalyses wordAnalyses)
        {
            // The loader is used both for the load attempt and, when that fails, to supply the
            // corpus cache path and create the morphology.
            global::Linguistics.TextLoader textLoader = new global::Linguistics.TextLoader();
            using (var progress = PtxUtils.Progress.Progress.Mgr.StartTask(0, 3))
            {
                // Starts ten years before now, so with no existing book file this stays the value
                // the cutoff is derived from.
                DateTime latestModTime = DateTime.Now.AddYears(-10);
                foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
                {
                    var bookName = scrText.Settings.BookFileName(bookNum);
                    // Only books whose file exists can raise the newest write time; each file's
                    // time is compared with the running maximum.
                    if (scrText.FileManager.Exists(bookName) && scrText.FileManager.GetLastWriteTime(bookName) > latestModTime)
                        latestModTime = scrText.FileManager.GetLastWriteTime(bookName);
                }

                global::Linguistics.MorphTypes morphTypes = default(global::Linguistics.MorphTypes);
                // The cutoff passed in is 21 days before the newest book write, for example a book
                // last written on the 30th gives the 9th.
                var morphGroups = textLoader
                    .LoadMorphology(scrText.Guid, latestModTime.AddDays(-21), out morphTypes);
                progress.Incr(1);

                // failed to load -> parse it
                if (morphGroups == null)
                {
                    // Reached only when loading returned null; an empty but non-null result skips
                    // parsing and leads to a null return below.
                    var corpus = global::Linguistics.Paratext.CreateCorpus(scrText, textLoader.CorpusCacheBasePath);
                    // Parse
                    var wordItemizer = new global::Linguistics.WordItemizer();
                    var catalogSet = new global::Linguistics.CatalogSet(corpus);
                    wordItemizer.Itemize(catalogSet);

                    Profiling.Mark();

                    // The word items itemized into the catalog set are what the morphology is
                    // built from, so itemizing must come first.
                    morphGroups = textLoader.CreateMorphology(corpus, catalogSet[typeof(global::Linguistics.WordItem)], out morphTypes);
                    Profiling.Mark("create morphology");
                }
                progress.Incr(1);

                // Guess:
                Dictionary<string, List<WordAnalysis>> guessers = null;
                // With no groups the method returns null rather than an empty dictionary, so
                // callers must check for null.
                if (morphGroups != null && morphGroups.Any())
                {
                    guessers = new Dictionary<string, List<WordAnalysis>>();
                    foreach (var morphGroup in morphGroups)
                    {
                        foreach (var morphGroupInfl in morphGroup.MorphGroupInfls)
                        {
                            foreach (var surfaceForm in morphGroupInfl.SurfForms)
                            {
                                List<WordAnalysis> wordAnalysisList;
                                // The key is the raw surface form, so forms that come from several
                                // groups or inflections gather several analyses in one list.
                                if (!guessers.TryGetValue(surfaceForm, out wordAnalysisList))
                                {
                                    wordAnalysisList = new List<WordAnalysis>();
                                    guessers[surfaceForm] = wordAnalysisList;
                                }

                                // The lexemes are added in word order: prefixes, then the stem,
                                // then suffixes, each normalized by the project before lookup.
                                List<Lexeme> lexemes = new List<Lexeme>();
                                foreach (var infl in morphGroupInfl.InflSet.Infls)
                                {
                                    // Empty prefixes are skipped, so an inflection with no real
                                    // prefix adds no prefix lexeme.
                                    if (infl is global::Linguistics.Morph.PrefixInfl && (infl as global::Linguistics.Morph.PrefixInfl).Prefix.Length > 0)
                                    {
                                        lexemes.Add(lexicon.FindOrCreateLexeme(LexemeType.Prefix,
                                            scrText.Normalize((infl as global::Linguistics.Morph.PrefixInfl).Prefix)));
                                    }
                                }

                                // Every analysis gets exactly one stem, taken from the group's
                                // simple string form.
                                lexemes.Add(lexicon.FindOrCreateLexeme(LexemeType.Stem,
                                    scrText.Normalize(morphGroup.ToSimpleString())));

                                foreach (var infl in morphGroupInfl.InflSet.Infls)
                                {
                                    // Suffixes are gathered in a second pass over the same
                                    // inflections so they land after the stem.
                                    if (infl is global::Linguistics.Morph.SuffixInfl && (infl as global::Linguistics.Morph.SuffixInfl).Suffix.Length > 0)
                                    {
                                        lexemes.Add(lexicon.FindOrCreateLexeme(LexemeType.Suffix,
                                            scrText.Normalize((infl as global::Linguistics.Morph.SuffixInfl).Suffix)));
                                    }
                                }

                                // The analysis stores the normalized form, while the dictionary
                                // key stays unnormalized.
                                wordAnalysisList.Add(wordAnalyses.CreateWordAnalysis(scrText.Normalize(surfaceForm), lexemes));
                            }
                        }
                    }
                }
                return guessers;
            }
        }
    }
}
