/*
 * Builds a concordance for a project text by carrying each topic of a model concordance across to
 * the project through a statistical glossing engine. The constructor resolves both scripture
 * texts. GlossConcordance then creates the new concordance, loads catalogs for both texts and
 * calls GlossTopic once per model topic. When auto-allocation is on, it calls ForceGlosses for the
 * model entries that did not gloss, then titles each project topic and links related topics
 * through their See lists. The methods share the concordance under construction, the
 * topics-by-generalized-form dictionary, the list of unglossed model entries and the open log
 * file. Model references are moved to English versification strings, and project references back
 * to the project's versification as nine-digit BBBCCCVVV strings.
 */
#define TRACE

using PtxUtils;
using PtxUtils.Progress;
using CBUtilities;
using CBUtilities.Data;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Linguistics;
using ConcordanceTool.Data;
using SIL.Scripture;
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ConcordanceTool
{
    #region ConcGlosser Class
    public class ConcGlosser
    {
        /// <summary>
        /// Model concordance whose topics, entries, format and See links are the source of
        /// everything built here.
        /// </summary>
        private Concordance mdlConc;
        /// <summary>
        /// Concordance under construction. It is created in GlossConcordance, and GlossTopic and
        /// ForceGlosses add topics and entries to it.
        /// </summary>
        private Concordance conc;
        private CustomCanon canon;
        /// <summary>
        /// Phrase length handed to TextLoader when the project and model catalogs are built.
        /// </summary>
        private int prjPhraseLen;
        /// <summary>
        /// When true, GlossConcordance runs ForceGlosses over the entries collected in
        /// mdlEntriesNotGlossed.
        /// </summary>
        private bool autoAllocate;
        /// <summary>
        /// Model entries that produced no instance in the engine result, or whose verse was already
        /// referenced in the target project topic. GlossTopic fills this list and ForceGlosses
        /// consumes it.
        /// </summary>
        private List<ConcEntry> mdlEntriesNotGlossed = new List<ConcEntry>();

        private ScrText mdlScr;
        private ScrText prjScr;
        /// <summary>
        /// Project topics keyed by generalized form, so one generalized form maps to a single
        /// project topic across all model topics.
        /// </summary>
        private Dictionary<string, ConcTopic> topics;
        private GlossingEngine engine;
        private CatalogSet mdlCatSet;
        private CatalogSet prjCatSet;
        /// <summary>
        /// Parser of the project text, used to read a verse by its project-versification reference
        /// for the text comparison in GlossTopic.
        /// </summary>
        private ScrParser prjScrParser;
        private TextWriter logFile;
        /// <summary>
        /// Running number written before each failure recorded in the log.
        /// </summary>
        private int logFileEntries;

        /// <summary>
        /// Stores the settings and resolves the model text from the concordance's id and name and
        /// the project text from the given id and name. Nothing is glossed until GlossConcordance
        /// is called.
        /// </summary>
        public ConcGlosser(Concordance mdlConc, HexId prjTextId, string prjTextName, CustomCanon canon, int prjPhraseLen, bool autoAllocate)
        {
            this.mdlConc = mdlConc;
            this.canon = canon;
            this.prjPhraseLen = prjPhraseLen;
            this.autoAllocate = autoAllocate;
            mdlScr = ScrTextCollection.FindById(mdlConc.TextId, mdlConc.TextName, PADeveloper.IsDeveloper, false, true);
            prjScr = ScrTextCollection.GetById(prjTextId, prjTextName, PADeveloper.IsDeveloper);
            prjScrParser = prjScr.Parser;
        }

        /// <summary>
        /// The file name combines the project text name and the model text name, so each
        /// project/model pair has its own log; the StreamWriter in GlossConcordance overwrites it
        /// on every run.
        /// </summary>
        public static string GetLogFilePath(Concordance conc)
        {
            return Path.Combine(CBGlobal.WritableDataPath, "ConcGlossingLog_" + conc.TextName + "_" + conc.ModelTextName + ".txt");
        }

        /// <summary>
        /// Runs the whole glossing pass and returns the new concordance. The log is opened inside
        /// the try block and closed in the finally block, including when cancellation throws.
        /// </summary>
        public Concordance GlossConcordance()
        {
            try
            {
                conc = new Concordance();
                conc.FileVersion = 1;
                // The format is cloned so that clearing Finalized on the new concordance leaves
                // the model's format unchanged.
                conc.Format = (ConcFormat)mdlConc.Format.Clone();
                conc.Format.Finalized = false;
                conc.SetCanon(canon);
                conc.ModelTextName = mdlConc.TextName;
                conc.ModelTextId = mdlConc.TextId;
                conc.ModelPath = mdlConc.Path;
                conc.TextName = prjScr.Name;
                conc.TextId = prjScr.Guid;

                topics = new Dictionary<string, ConcTopic>();

                // The header lines are written first, and each failure appended later by
                // GlossTopic and ForceGlosses is numbered through logFileEntries.
                logFile = new StreamWriter(GetLogFilePath(conc));
                logFile.WriteLine("This is the list of verses which were indexed in the model concordance but not");
                logFile.WriteLine("successfully glossed. This report is intended for technical users only.");
                logFile.WriteLine("Model: {0}", mdlConc.TextName);
                logFile.WriteLine("Project: {0}", prjScr.Name);
                logFile.WriteLine();

                LemmaList prjLemmaList;
                MorphTypes morphType;
                TextLoader loader = new TextLoader();
                // Fills the project and model catalog sets and reports the morphology type the
                // project catalogs were built with.
                loader.LoadTexts(prjScr, mdlScr, prjPhraseLen, out prjCatSet, out mdlCatSet, out prjLemmaList, out morphType);
                // An unrestricted morphology is stored as an empty string, and any other type is
                // stored under its enum name.
                conc.MorphologyType = (morphType == MorphTypes.Unrestricted) ? "" : morphType.ToString();
                conc.Format.EntryFontName = prjCatSet.Corpus.FontName;
                conc.Format.DisplayFontName = prjCatSet.Corpus.FontName;
                // The engine ranks candidate glosses over the project catalogs with this scorer,
                // wrapped in ReverseScorer, using a phrase penalty of 0.5 and the Quota algorithm.
                BetaInvScorer scorer = new BetaInvScorer();
                scorer.PhrasePenalty = 0.5;
                engine = new GlossingEngine(prjCatSet, new ReverseScorer((Scorer)scorer));
                engine.Algorithm = GlossingEngine.Algorithms.Quota;

                ConcTopic[] mdlTopics = mdlConc.Topics;
                // Maps each model topic Id to the project topics it glossed into with a score
                // above the threshold in GlossTopic. The cross-linking steps below rely on this
                // map.
                Dictionary<int, List<ConcTopic>> relatedPrjTopicMap = new Dictionary<int, List<ConcTopic>>(mdlTopics.Length);
                // Model topics are glossed one at a time with progress reporting, and cancellation
                // is checked before each one.
                Progress.Mgr.ForEach(mdlTopics, (IProgressSession progress, ConcTopic mdlTopic) =>
                {
                    CBCancelledException.CheckCancel();

                    progress.Text = string.Format(NetLoc.Localizer.Str("ConcGlosser_1", "Glossing heading {0}"), mdlTopic.Title);
                    relatedPrjTopicMap[mdlTopic.Id] = GlossTopic(mdlTopic);
                });
                // ForceGlosses has to run after every topic is glossed, because it depends on the
                // full list of unglossed entries and the full topics dictionary.
                if (autoAllocate)
                {
                    ForceGlosses(mdlEntriesNotGlossed);
                }
                // Titles each project topic from its entries' selected texts. The shortest text
                // wins; among texts of equal length, the more frequent one wins, and on an equal
                // count the later text in dictionary order wins.
                foreach (ConcTopic prjTopic in conc.Topics)
                {
                    Dictionary<string, int> selTextFreqs = new Dictionary<string, int>();
                    foreach (ConcEntry entry in prjTopic.Entries)
                    {
                        Progress.Mgr.EndProgressIfCancelled();
                        int freq;
                        if (!selTextFreqs.TryGetValue(entry.SelText, out freq))
                        {
                            selTextFreqs[entry.SelText] = 1;
                        }
                        else
                        {
                            selTextFreqs[entry.SelText] = freq + 1;
                        }
                    }
                    string bestKey = null;
                    int bestCount = 0;
                    string leastWordy = null;
                    int leastWordiness = 0;
                    int leastCount = 0;
                    // Example trace for counts {"abc":3, "ab":1, "xy":2}: "abc" is taken first,
                    // then "ab" because it is shorter, then "xy" because it has equal length and 2
                    // >= 1. The resulting title is "xy". bestKey is computed alongside but not
                    // used for the title.
                    foreach (string key in selTextFreqs.Keys)
                    {
                        Progress.Mgr.EndProgressIfCancelled();
                        if (bestKey == null || selTextFreqs[key] > bestCount)
                        {
                            bestCount = selTextFreqs[key];
                            bestKey = key;
                        }
                        if (leastWordy == null || key.Length <= leastWordiness)
                        {
                            if (key.Length != leastWordiness || selTextFreqs[key] >= leastCount)
                            {
                                leastWordiness = key.Length;
                                leastWordy = key;
                                leastCount = selTextFreqs[key];
                            }
                        }
                    }
                    prjTopic.Title = leastWordy;
                }

                // Project topics glossed from the same model topic are linked to each other. A
                // topic is never linked to itself, and Contains prevents duplicate Ids.
                foreach (List<ConcTopic> prjTopics in relatedPrjTopicMap.Values)
                {
                    foreach (ConcTopic prjTopic in prjTopics)
                    {
                        foreach (ConcTopic relatedTopic in prjTopics)
                        {
                            Progress.Mgr.EndProgressIfCancelled();
                            if (prjTopic != relatedTopic)
                            {
                                if (!prjTopic.See.Contains(relatedTopic.Id))
                                {
                                    prjTopic.See.Add(relatedTopic.Id);
                                }
                            }
                        }
                    }
                }
                // Carries the model's See links across. Each project topic of model topic i gets
                // the Ids of every project topic produced by each model topic that topic i lists
                // in See.
                for (int i = 0; i < mdlTopics.Length; i++)
                {
                    foreach (ConcTopic prjTopic in relatedPrjTopicMap[mdlTopics[i].Id])
                    {
                        foreach (int relatedId in mdlTopics[i].See)
                        {
                            foreach (ConcTopic relatedTopic in relatedPrjTopicMap[relatedId])
                            {
                                Progress.Mgr.EndProgressIfCancelled();
                                if (prjTopic != relatedTopic && !prjTopic.See.Contains(relatedTopic.Id))
                                {
                                    prjTopic.See.Add(relatedTopic.Id);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                logFile.Close();
            }
            return conc;
        }

        /// <summary>
        /// Glosses one model topic. It gathers candidate model verses, runs the engine on them and
        /// adds an entry to a project topic for each usable result in the topic's own verses. It
        /// returns the project topics whose result score exceeded 0.0001.
        /// </summary>
        private List<ConcTopic> GlossTopic(ConcTopic mdlTopic)
        {
            List<ConcTopic> relatedPrjTopics = new List<ConcTopic>();
            // A topic without entries contributes nothing and relates to nothing.
            if (mdlTopic.Entries.Count == 0)
                return new List<ConcTopic>();

            // The topic's own verses as English-versification reference strings. Engine results
            // outside this set are dropped later.
            Dictionary<string, string> mdlVerseSet = new Dictionary<string, string>();
            foreach (ConcEntry mdlEntry in mdlTopic.Entries)
            {
                string vref = MdlBBBCCCVVVToRef(mdlEntry.VerseRef);
                mdlVerseSet[vref] = vref;
            }
            // Collects the catalog items whose instance in an entry's verse starts and ends
            // exactly at that entry's selection.
            Dictionary<Item, Item> mdlItemSet = new Dictionary<Item, Item>();
            foreach (ConcEntry mdlEntry in mdlTopic.Entries)
            {
                string vref = MdlBBBCCCVVVToRef(mdlEntry.VerseRef);
                Verse verse = mdlCatSet.Corpus.LookupVerse(vref);
                if (verse == null)
                    continue;
                foreach (Catalog cat in mdlCatSet.Catalogs)
                {
                    foreach (Instance instance in cat.GetVerseInstances(verse))
                    {
                        if (instance.Index == mdlEntry.SelStart
                            && instance.Length == mdlEntry.SelLen)
                        {
                            mdlItemSet[instance.Entry.Item] = instance.Entry.Item;
                        }
                    }
                }
            }
            Dictionary<object, object> mdlPrjVerseSet = new Dictionary<object, object>();
            // Fallback used when no catalog item matched. The search word becomes the lowercased
            // selected text of the last entry with a valid selection, or the lowercased title if
            // no entry has one. Every model corpus verse containing that word, plus each valid
            // entry verse, is then glossed.
            if (mdlItemSet.Count == 0)
            {
                string mdlWord = mdlTopic.Title.ToLower();
                foreach (ConcEntry mdlEntry in mdlTopic.Entries)
                {
                    string vref = MdlBBBCCCVVVToRef(mdlEntry.VerseRef);
                    Verse verse = mdlCatSet.Corpus.LookupVerse(vref);
                    // Entries whose verse is missing or whose selection falls outside the verse
                    // text are skipped before Substring can throw.
                    if (verse == null || verse.Text.Length < mdlEntry.SelStart + mdlEntry.SelLen || mdlEntry.SelStart < 0)
                        continue;
                    mdlWord = verse.Text.Substring(mdlEntry.SelStart, mdlEntry.SelLen).ToLower();
                    mdlPrjVerseSet[verse.VerseRef] = verse.VerseRef;
                }
                foreach (Verse verse in mdlCatSet.Corpus.Verses)
                {
                    if (mdlScr.CharacterCategorizer.ToLower(verse.Text).IndexOf(mdlWord, StringComparison.Ordinal) != -1)
                        mdlPrjVerseSet[verse.VerseRef] = verse.VerseRef;
                }
                Console.WriteLine("Special case '{0}' has {1} entries (search={2})", mdlTopic.Title, mdlPrjVerseSet.Count, mdlWord);
            }
            else
            {
                // Otherwise every verse in which any matched item occurs, found through the
                // catalog's reverse index, is glossed, along with each entry verse that exists in
                // the corpus.
                foreach (Item item in mdlItemSet.Keys)
                {
                    int[] seqIds = mdlCatSet[item.GetType()].Reverse.LookupItemVerseSeqIds(item);
                    for (int j = 0; j < seqIds.Length; j++)
                    {
                        object vref = mdlCatSet.Corpus.Verses[seqIds[j]].VerseRef;
                        mdlPrjVerseSet[vref] = vref;
                    }
                }
                foreach (ConcEntry mdlEntry in mdlTopic.Entries)
                {
                    string vref = MdlBBBCCCVVVToRef(mdlEntry.VerseRef);
                    Verse verse = mdlCatSet.Corpus.LookupVerse(vref);
                    if (verse != null)
                        mdlPrjVerseSet[verse.VerseRef] = verse.VerseRef;
                }
            }

            // The engine may gloss verses beyond the topic's own verses. This loop keeps only
            // results in mdlVerseSet whose three-letter book code is in the custom canon.
            List<VerseResult> results = engine.GlossVerses(mdlPrjVerseSet.Keys);
            foreach (VerseResult result in results)
            {
                string vref = result.Verse.VerseRef.ToString();
                if (!mdlVerseSet.ContainsKey(vref) || !canon.Books.Contains(vref.Substring(0, 3)))
                    continue;
                // A result without an instance, or with a negative index, sends the matching model
                // entries to mdlEntriesNotGlossed for ForceGlosses.
                if (result.Instance == null || result.Instance.Index < 0)
                {
                    // it didn't gloss, so note this entry and move on
                    foreach (ConcEntry entry in mdlTopic.Entries)
                        if (entry.VerseRef == PrjRefToBBBCCCVVV(vref))
                            mdlEntriesNotGlossed.Add(entry);
                    continue;
                }
                // The generalized form of the glossed span is the key that chooses or creates the
                // project topic.
                string generalized = TextSource.GetGeneralizedForm(prjCatSet, result.Verse, result.Instance.Index, result.Instance.Length);
                int origStart = 0;
                int origLen = 0;
                origStart = result.Instance.Index;
                origLen = result.Instance.Length;
                string prjVref = PrjRefToBBBCCCVVV(vref);

                // There may be more verses in the project than the model due to versification changes
                // The code above may produce a valid verse in the project which doesn't exist in the model
                // if the model was built with the English versification scheme, so we filter that out here.
                VerseRef vr = new VerseRef(int.Parse(prjVref));
                // Reads the verse through the project's own versification and compares it with the
                // engine's verse text. On a mismatch, both candidate texts are logged and the
                // result is skipped.
                vr.Versification = prjScr.Settings.Versification;
                string modVerse = this.prjScrParser.GetVerseText(vr);
                if (modVerse.Trim() != result.Verse.Text.Trim())
                {
                    logFileEntries++;
                    logFile.WriteLine("{0}. Failed to gloss: {1} - {2}", logFileEntries, mdlTopic.Title, result.Verse.VerseRef.ToString());
                    logFile.WriteLine("Project verse uncertain due to versification changes. Could be either of:");
                    logFile.WriteLine("{0}: {1}", conc.TextName, result.Verse.Text);
                    logFile.WriteLine("{0}: {1}", conc.TextName, modVerse);
                    logFile.WriteLine();
                    continue;
                }
                ConcTopic prjTopic;
                // The first result with a new generalized form creates a topic, registered both in
                // the concordance and in topics so that later model topics reuse it.
                if (!topics.TryGetValue(generalized, out prjTopic))
                {
                    prjTopic = new ConcTopic();
                    prjTopic.Id = conc.CreateTopicId();
                    prjTopic.GeneralizedForm = generalized;
                    conc.AddTopic(prjTopic);
                    topics.Add(generalized, prjTopic);
                }
                // Only results scoring above 0.0001 relate the project topic to this model topic,
                // but lower-scoring results still add entries below.
                if (result.Score > 0.0001 && !relatedPrjTopics.Contains(prjTopic))
                    relatedPrjTopics.Add(prjTopic);
                // A verse may appear only once per project topic. When it is already present, the
                // model entries for that verse go to mdlEntriesNotGlossed so that ForceGlosses can
                // try another word.
                if (prjTopic.IsVerseReferenced(prjVref))
                {
                    foreach (ConcEntry entry in mdlTopic.Entries)
                        if (entry.VerseRef == prjVref)
                            mdlEntriesNotGlossed.Add(entry);
                    continue;
                }

                // The entry records the project reference, a hash of the verse text, the glossed
                // span and its text, and the model title, with " - " and the description appended
                // when the description is not empty.
                ConcEntry prjEntry = new ConcEntry();
                prjEntry.VerseRef = prjVref;
                prjEntry.VerseHash = TextSource.GetVerseStringHash(result.Verse.Text);
                prjEntry.SelStart = origStart;
                prjEntry.SelLen = origLen;
                prjEntry.SelText = result.Verse.Text.Substring(origStart, origLen);
                prjEntry.ModelTopic = mdlTopic.Title;
                if (mdlTopic.Description != "")
                    prjEntry.ModelTopic += " - " + mdlTopic.Description;
                prjTopic.Entries.Add(prjEntry);
            }
            return relatedPrjTopics;
        }

        /// <summary>
        /// Second pass for model entries that did not gloss. It first looks for a project word
        /// spelled like the model selection. If there is none, it attaches the entry to the
        /// existing topic with the highest semantic value among the verse's words. Entries it
        /// cannot place are logged.
        /// </summary>
        private void ForceGlosses(List<ConcEntry> mdlEntries)
        {
            // Lookup of the unglossed entries, used to pick them out while walking the model
            // topics in order.
            Dictionary<ConcEntry, ConcEntry> mdlEntriesIndex = new Dictionary<ConcEntry, ConcEntry>();
            foreach (ConcEntry mdlEntry in mdlEntries)
                mdlEntriesIndex[mdlEntry] = mdlEntry;

            // Reads project verses and their word ranges by nine-digit project reference.
            TextSource prjSource = new TextSource(conc.Project);
            Dictionary<ConcTopic, double> topicSemValue = new Dictionary<ConcTopic, double>();
            for (int i = 0; i < conc.Topics.Length; i++)
            {
                // collect the model topic text of each entry and
                // find the most frequent one(s).  The ratio of the most frequent
                // one(s) to the topic's entry count is the semantic value of the topic.
                Dictionary<string, int> mdlTopicTextFreqs = new Dictionary<string, int>();
                foreach (ConcEntry entry in conc.Topics[i].Entries)
                {
                    if (mdlTopicTextFreqs.ContainsKey(entry.ModelTopic))
                        mdlTopicTextFreqs[entry.ModelTopic] = mdlTopicTextFreqs[entry.ModelTopic] + 1;
                    else
                        mdlTopicTextFreqs[entry.ModelTopic] = 1;
                }
                double max = 0;
                foreach (int freq in mdlTopicTextFreqs.Values)
                {
                    if (freq > max)
                        max = freq;
                }
                // Example: a topic with 4 entries, 3 of which share one model topic text, gets
                // (3+1)/(4+2) = 0.667. A topic with no entries gets (0+1)/(0+2) = 0.5. Topics
                // created later in this method are given 1.
                topicSemValue[conc.Topics[i]] = (max + 1) / (conc.Topics[i].Entries.Count + 2);
            }
            // Walks the model topics in order and handles only those entries recorded as
            // unglossed.
            Progress.Mgr.ForEach(mdlConc.Topics, delegate (ConcTopic mdlTopic)
            {
                foreach (ConcEntry entry in mdlTopic.Entries)
                {
                    if (mdlEntriesIndex.ContainsKey(entry))
                    {
                        // The model reference is moved to an English reference string and looked
                        // up in the project catalog corpus. A verse missing there is skipped
                        // without logging.
                        Verse mdlVerse = prjCatSet.Corpus.LookupVerse(MdlBBBCCCVVVToRef(entry.VerseRef));
                        if (mdlVerse == null)
                            continue;

                        // look up the corresponding verse in the project
                        string filterVerse = PrjRefToBBBCCCVVV(mdlVerse.VerseRef.ToString());
                        string prjVerseText = prjSource.GetVerse(filterVerse);
                        // As in GlossTopic, a corpus verse whose text differs from the project
                        // text under project versification is logged and skipped.
                        if (prjVerseText.Trim() != mdlVerse.Text.Trim())
                        {
                            logFileEntries++;
                            logFile.WriteLine("{0}. Failed to gloss: {1} - {2} - \"{3}\"", logFileEntries, mdlTopic.Title, mdlVerse.VerseRef.ToString(), entry.SelText);
                            logFile.WriteLine("{0}: {1} ", conc.ModelTextName, mdlCatSet.Corpus.LookupVerse(mdlVerse.VerseRef).Text);
                            logFile.WriteLine("Project verse uncertain due to versification changes. Could be either of:");
                            logFile.WriteLine("{0}: {1}", conc.TextName, mdlVerse.Text);
                            logFile.WriteLine("{0}: {1}", conc.TextName, prjVerseText);
                            logFile.WriteLine();
                            continue;
                        }

                        // find the instance which matches the selection in the model
                        CharacterRange[] words = prjSource.GetWordRanges(filterVerse);
                        bool found = false;
                        foreach (CharacterRange range in words)
                        {
                            string sel = prjVerseText.Substring(range.First, range.Length);
                            if (sel.ToLower(IndexData.CultureInfo) == entry.SelText.ToLower(IndexData.CultureInfo))
                            {
                                Console.WriteLine(sel);
                                string generalized = TextSource.GetGeneralizedForm(prjCatSet, mdlVerse, range.First, range.Length);
                                ConcTopic prjTopic;
                                if (!topics.TryGetValue(generalized, out prjTopic))
                                {
                                    prjTopic = new ConcTopic();
                                    prjTopic.Id = conc.CreateTopicId();
                                    prjTopic.GeneralizedForm = generalized;
                                    conc.AddTopic(prjTopic);
                                    topics.Add(generalized, prjTopic);
                                    // A topic created here has no entries to measure, so it gets
                                    // the highest semantic value of 1.
                                    topicSemValue[prjTopic] = 1;
                                }
                                else
                                {
                                    if (prjTopic.IsVerseReferenced(filterVerse))
                                        continue;       // verse already referenced in this topic, so skip this range
                                }
                                ConcEntry prjEntry = new ConcEntry();
                                prjEntry.VerseRef = filterVerse;
                                prjEntry.VerseHash = TextSource.GetVerseStringHash(mdlVerse.Text);
                                prjEntry.SelStart = range.First;
                                prjEntry.SelLen = range.Length;
                                prjEntry.SelText = mdlVerse.Text.Substring(range.First, range.Length);
                                prjEntry.ModelTopic = mdlTopic.Title;
                                if (mdlTopic.Description != "")
                                    prjEntry.ModelTopic += " - " + mdlTopic.Description;
                                // The trailing asterisk marks the entry's model topic as placed by
                                // this pass.
                                prjEntry.ModelTopic += "*";
                                prjTopic.Entries.Add(prjEntry);
                                found = true;
                                break;
                            }
                        }

                        if (found)
                            continue;

                        // loop through the range candidates
                        // check to see if each has a tentative topic
                        CharacterRange tentType = new CharacterRange(0, 0); // try to record the most semantically valuable tentative gloss here
                        double maxSemVal = 0;
                        ConcTopic prjTt = null;
                        foreach (CharacterRange range in words)
                        {
                            string generalized = TextSource.GetGeneralizedForm(prjCatSet, mdlVerse, range.First, range.Length);
                            if (topics.ContainsKey(generalized))
                            {
                                ConcTopic prjTopic = topics[generalized];
                                if (prjTopic.IsVerseReferenced(filterVerse))
                                    continue;
                                if (topicSemValue[prjTopic] > maxSemVal)
                                {
                                    maxSemVal = topicSemValue[prjTopic];
                                    tentType = range;
                                    prjTt = prjTopic;
                                }
                            }
                        }
                        // The chosen word becomes an entry flagged as a forced gloss, marked with
                        // the same asterisk.
                        if (prjTt != null)
                        {
                            ConcEntry prjEntry = new ConcEntry();
                            prjEntry.VerseRef = filterVerse;
                            prjEntry.VerseHash = TextSource.GetVerseStringHash(mdlVerse.Text);
                            prjEntry.SelStart = tentType.First;
                            prjEntry.SelLen = tentType.Length;
                            prjEntry.SelText = mdlVerse.Text.Substring(tentType.First, tentType.Length);
                            prjEntry.ModelTopic = mdlTopic.Title;
                            prjEntry.ForcedGloss = true;
                            if (mdlTopic.Description != "")
                                prjEntry.ModelTopic += " - " + mdlTopic.Description;
                            prjEntry.ModelTopic += "*";
                            prjTt.Entries.Add(prjEntry);
                        }
                        else
                        {
                            logFileEntries++;
                            logFile.WriteLine("{0}. Failed to gloss: {1} - {2} - \"{3}\"", logFileEntries, mdlTopic.Title, mdlVerse.VerseRef.ToString(), entry.SelText);
                            logFile.WriteLine("{0}: {1}", conc.ModelTextName, mdlCatSet.Corpus.LookupVerse(mdlVerse.VerseRef).Text);
                            logFile.WriteLine("{0}: {1}", conc.TextName, mdlVerse.Text);
                            logFile.WriteLine();
                        }
                    }
                }
            }, NetLoc.Localizer.Str("ConcGlosser_2", "Finishing Glossing"));
        }

        /// <summary>
        /// Converts a nine-digit model BBBCCCVVV string into a reference string in English
        /// versification. For example, "001002003" parses to 1002003, which is book 1, chapter 2,
        /// verse 3 under the model's versification, before the conversion.
        /// </summary>
        private string MdlBBBCCCVVVToRef(string bbbcccvvv)
        {
            VerseRef vr = new VerseRef(int.Parse(bbbcccvvv));
            vr.Versification = mdlScr.Settings.Versification;
            vr.ChangeVersification(ScrVers.English);
            return vr.ToString();
        }

        /// <summary>
        /// Parses an English-versification reference string, converts it to the project's
        /// versification and returns its BBBCCCVVV number left-padded to nine digits. For example,
        /// 1002003 becomes "001002003", so it compares equal to stored entry references.
        /// </summary>
        private string PrjRefToBBBCCCVVV(string refstr)
        {
            VerseRef vr = new VerseRef();
            vr.Versification = ScrVers.English;
            vr.Parse(refstr);
            vr.ChangeVersification(this.prjScr.Settings.Versification);
            return vr.BBBCCCVVV.ToString().PadLeft(9, '0');
        }

    }
    #endregion // ConcGlosser Class

}
