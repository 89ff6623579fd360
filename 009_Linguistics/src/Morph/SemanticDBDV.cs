/*
 * Loads a semantic tag database and turns it into a corpus and catalog for morphological analysis.
 * The database is a list of verse references plus named tags, each listing the verses it occurs
 * in. LoadXml reads the XML gzip-compressed or plain. CreateCatalog looks references up in the
 * corpus it is given, normally the one from CreateCorpus. Each tag becomes a SemanticItem with
 * zero-length instances in its verses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Linguistics.Morph
{
    public class SemanticDB
    {
        public static readonly HexId SemanticDbCorpusId = HexId.FromStr("e3d47826cba640dd82cbebd811785741");

        [XmlElement("Description")]
        public string Description;

        [XmlElement("V")]
        public string[] Verses;

        [XmlElement("Entries")]
        public SemanticDBEntry[] Entries;


        /// <summary>
        /// Returns null on IOException, for example a missing file.
        /// </summary>
        public static SemanticDB LoadXml (string path)
        {
            try
            {
                var xs = Memento.CreateXmlSerializer(typeof(SemanticDB));
                var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                var gzip = new GZipStream(fs, CompressionMode.Decompress);
                SemanticDB semanticDb;

                try
                {
                    semanticDb = (SemanticDB)xs.Deserialize(gzip);
                    gzip.Close();
                }
                catch (InvalidDataException)
                {
                    fs.Close();
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    semanticDb = (SemanticDB)xs.Deserialize(fs);
                    fs.Close();
                }

                return semanticDb;
            }
            catch (IOException)
            {
                return null;
            }
        }


        public Corpus CreateCorpus()
        {
            // Verses are added with empty text and no ranges; only the references matter.
            var corpus = new Corpus(SemanticDbCorpusId, "SemanticDB", "N/A", "Arial", 10.0f, DateTime.Now);
            foreach (string verseRef in Verses)
                corpus.AddVerse(verseRef, "", new PtxUtils.StringRange[0]);
            corpus.Seal();
            return corpus;
        }


        public global::Linguistics.Catalog CreateCatalog(Corpus corpus)
        {
            var catalog = new global::Linguistics.Catalog(corpus, typeof(SemanticItem));
            var verseEntries = new List<Entry>[corpus.Verses.Count];
            for (int i = 0; i < corpus.Verses.Count; i++)
                verseEntries[i] = new List<Entry>();

            foreach (SemanticDBEntry dbEntry in Entries)
            {
                var item = new SemanticItem(dbEntry.Name);
                global::Linguistics.Entry entry = catalog.GenerateEntry(item);
                foreach (string verseRef in dbEntry.Verses)
                {
                    // References not found in the corpus give -1 and are dropped.
                    int verseId = corpus.LookupVerseSeqId(verseRef);
                    if (verseId != -1)
                        verseEntries[verseId].Add(entry);
                }
            }

            // Every verse gets an instance list, empty or not, before Seal; each instance has
            // index 0 and length 0.
            for (int i = 0; i < verseEntries.Length; i++)
            {
                var instances = new List<Instance>(verseEntries[i].Count);
                foreach (global::Linguistics.Entry entry in verseEntries[i])
                    instances.Add(new Instance(entry, 0, 0));
                catalog.AddVerseInstances(i, instances);
            }

            catalog.Seal();
            return catalog;
        }
    }


    /// <summary>
    /// One tag: its name and the references of the verses it occurs in.
    /// </summary>
    public class SemanticDBEntry
    {
        [XmlAttribute("Name")]
        public string Name;

        [XmlElement("V")]
        public string[] Verses;
    }
}
