/*
 * Builds item catalogs from one Paratext project, or from a project plus a model project, and
 * supplies their morphology. Each load makes a corpus and runs a word itemizer. It then runs a
 * lemma itemizer if a lemma list exists, or else uses morph groups from CreateOrLoadMorphology,
 * followed by optional phrase itemizers and reverse lookups for every catalog. Morphology is
 * cached as XML files per corpus id and type and reused while newer than the corpus; otherwise it
 * is rebuilt with an infl system run against a semantic database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Linguistics.Morph;
using NetLoc;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Progress;
using SIL.IO;
namespace Linguistics
{
	/// <summary>
	/// Load a text from Paratext.
	/// </summary>
	public class TextLoader
	{
		#region Constructors and destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="TextLoader"/> class.
		/// </summary>
		public TextLoader()
		{
			// All three base paths point to the same glossing directory, so corpus caches,
			// morphology files and the semantic database sit side by side.
			CorpusCacheBasePath = ScrTextCollection.GlossingDirectory;
			morphologyBasePath = ScrTextCollection.GlossingDirectory;
			lemmaListBasePath = ScrTextCollection.GlossingDirectory;
		}

		#endregion
		#region Other methods

		/// <summary>
		/// Loads the file in Paratext.
		/// </summary>
		public void LoadText(ScrText project, int prjPhraseLength, out CatalogSet prjCatalogSet, out MorphTypes morphologyType)
		{
			// The lemma list comes from the project itself; a null list sends the overload below
			// down the morphology path.
			Corpus prjCorpus = Paratext.CreateCorpus(project, CorpusCacheBasePath);
			LoadText(prjCorpus, LemmaList.LoadLemmaList(project), prjPhraseLength, project, out prjCatalogSet, out morphologyType);
		}

		/// <summary>
		/// Loads the given corpus.
		/// </summary>
		public void LoadText(Corpus prjCorpus, LemmaList lemmaList, int prjPhraseLength, ScrText scrText, out CatalogSet prjCatalogSet, out MorphTypes morphologyType)
		{
			prjCatalogSet = new CatalogSet(prjCorpus);

			using (IProgressSession session = Progress.Mgr.StartTask(0, 6, null))
			{
				// Words are normalized with the project's own normalization instead of the
				// itemizer's default.
				Itemizer itemizer = new WordItemizer
				{
					NormalizeFunction = s => scrText.Normalize(s, false)
				};
				// This step must come first, because the morphology step reads the word catalog
				// that it adds to the set.
				itemizer.Itemize(prjCatalogSet);
				session.Incr(1);
				MorphGroup[] prjMorphGroups = null;
				session.Incr(1);
				if (lemmaList != null)
				{
					itemizer = new LemmaItemizer(lemmaList);
					itemizer.Itemize(prjCatalogSet);
					// A lemma list replaces morphology entirely, so the reported type is None and
					// no morph groups are built.
					morphologyType = MorphTypes.None;
				}
				else
				{
					// The corpus's last-modified time is passed so that a cached morphology file
					// older than the corpus is ignored and rebuilt.
					prjMorphGroups = CreateOrLoadMorphology(prjCorpus, prjCorpus.LastModified, prjCatalogSet[typeof(WordItem)], out morphologyType);
				}
				session.Incr(1);
				// The groups are null when a lemma list was used or when no semantic database was
				// found. An empty array from a cached None result still runs the itemizer.
				if (prjMorphGroups != null)
				{
					MorphItemizer morphItemizer = new MorphItemizer(prjMorphGroups);
					morphItemizer.Itemize(prjCatalogSet);
				}

				session.Incr(1);
				// Phrases of two words up to prjPhraseLength are added only when that length is
				// greater than one.
				if (prjPhraseLength > 1)
				{
					itemizer = new PhraseItemizer(2, prjPhraseLength);
					itemizer.Itemize(prjCatalogSet);
				}
				session.Incr(1);

				using (IProgressSession pSession = Progress.Mgr.StartTask(0, prjCatalogSet.Catalogs.Count(), Localizer.Str("Generating Lookups")))
				{
					foreach (Catalog catalog in prjCatalogSet.Catalogs)
					{
						Progress.Mgr.EndProgressIfCancelled();
						// Reverse lookups are generated last, so catalogs added by every earlier
						// itemizer get one.
						catalog.GenerateReverse();
						pSession.Incr(1);
					}
				}
			}
		}

		/// <summary>
		/// Works like LoadText but for a project and a model: both corpora are trimmed to their
		/// common content before cataloguing. The model's lemma list is returned even when it is
		/// null.
		/// </summary>
		public void LoadTexts(ScrText project, ScrText model, int prjPhraseLength,
			out CatalogSet prjCatalogSet, out CatalogSet mdlCatalogSet, out LemmaList mdlLemmaList, out MorphTypes prjMorphologyType)
		{
			Corpus prjCorpus;
			Corpus mdlCorpus;

			using (IProgressSession session = Progress.Mgr.StartTask(0, 2, null))
			{
				prjCorpus = Paratext.CreateCorpus(project, CorpusCacheBasePath);
				session.Incr(1);
				mdlCorpus = Paratext.CreateCorpus(model, CorpusCacheBasePath);
			}

			using (IProgressSession session = Progress.Mgr.StartTask(0, 9, null))
			{
				Corpus prjCorpus2;
				Corpus mdlCorpus2;
				// The catalog sets are built on the intersected corpora, while the morphology
				// calls below still use the full corpora for the cache key and date.
				Corpus.IntersectCorpuses(mdlCorpus, prjCorpus, out mdlCorpus2, out prjCorpus2);
				session.Incr(1);

				prjCatalogSet = new CatalogSet(prjCorpus2);
				mdlCatalogSet = new CatalogSet(mdlCorpus2);

				// Both sets use the itemizer's default normalization, unlike the single-project
				// load.
				Itemizer itemizer = new WordItemizer();
				itemizer.Itemize(prjCatalogSet);
				session.Incr(1);
				itemizer.Itemize(mdlCatalogSet);
				session.Incr(1);
				MorphGroup[] prjMorphGroups = null;
				MorphGroup[] mdlMorphGroups = null;

				LemmaList prjLemmaList = LemmaList.LoadLemmaList(project);
				if (prjLemmaList != null)
				{
					itemizer = new LemmaItemizer(prjLemmaList);
					itemizer.Itemize(prjCatalogSet);
					prjMorphologyType = MorphTypes.None;
				}
				else
				{
					// The lemma-or-morphology choice is the same as in LoadText; only the
					// project's morphology type is reported back.
					prjMorphGroups = CreateOrLoadMorphology(prjCorpus, prjCorpus.LastModified, prjCatalogSet[typeof(WordItem)], out prjMorphologyType);
				}
				session.Incr(1);
				mdlLemmaList = LemmaList.LoadLemmaList(model);
				if (mdlLemmaList != null)
				{
					itemizer = new LemmaItemizer(mdlLemmaList);
					itemizer.Itemize(mdlCatalogSet);
				}
				else
				{
					MorphTypes mdlMorphologyType;
					// The model's morphology type is computed here but not returned.
					mdlMorphGroups = CreateOrLoadMorphology(mdlCorpus, mdlCorpus.LastModified, mdlCatalogSet[typeof(WordItem)], out mdlMorphologyType);
				}

				session.Incr(1);
				if (prjMorphGroups != null)
				{
					MorphItemizer morphItemizer = new MorphItemizer(prjMorphGroups);
					morphItemizer.Itemize(prjCatalogSet);
				}
				if (mdlMorphGroups != null)
				{
					MorphItemizer morphItemizer = new MorphItemizer(mdlMorphGroups);
					morphItemizer.Itemize(mdlCatalogSet);
				}
				session.Incr(1);
				if (prjPhraseLength > 1)
				{
					itemizer = new PhraseItemizer(2, prjPhraseLength);
					itemizer.Itemize(prjCatalogSet);
				}
				session.Incr(1);
				// The model always gets two-word phrases only, whatever the project phrase length.
				itemizer = new PhraseItemizer(2, 2);
				itemizer.Itemize(mdlCatalogSet);
				session.Incr(1);

				// One nested session counts the catalogs of both sets; model catalogs are
				// processed first.
				using (IProgressSession pSession = Progress.Mgr.StartTask(0, mdlCatalogSet.Catalogs.Count() + prjCatalogSet.Catalogs.Count(), Localizer.Str("Generating Lookups")))
				{
					foreach (Catalog catalog in mdlCatalogSet.Catalogs)
					{
						catalog.GenerateReverse();
						pSession.Incr(1);
					}
					foreach (Catalog catalog in prjCatalogSet.Catalogs)
					{
						catalog.GenerateReverse();
						pSession.Incr(1);
					}
				}
			}
		}
		#endregion

		#region Morphology
		/// <summary>
		/// Creates or loads the morphology.
		/// </summary>
		/// <param name="corpus">The corpus.</param>
		/// <param name="prjLoadDate">The PRJ load date.</param>
		/// <param name="wordCatalog">The word catalog.</param>
		/// <param name="morphologyType">Type of the morphology.</param>
		/// <returns></returns>
		public MorphGroup[] CreateOrLoadMorphology(Corpus corpus, DateTime prjLoadDate, Catalog wordCatalog, out MorphTypes morphologyType)
		{
			// A cached result wins. A non-null empty array, stored when the analyzer found no
			// morphology, also counts as a hit, so that guess is not repeated until the corpus
			// changes.
			MorphGroup[] prjMorphGroups = LoadMorphology(corpus.Id, prjLoadDate, out morphologyType);
			if (prjMorphGroups != null)
				return prjMorphGroups;
			else
				prjMorphGroups = CreateMorphology(corpus, wordCatalog, out morphologyType);
			return prjMorphGroups;
		}

		/// <summary>
		/// Writes the array with the shared XML serializer; callers wrap this call so that a failed
		/// write only skips caching.
		/// </summary>
		private static void SaveMorphologyToFile(string morphPath, MorphGroup[] morphGroups)
		{
			XmlSerializer serializer = Memento.CreateXmlSerializer(typeof(MorphGroup[]));
			TextWriter textWriter = new StreamWriter(morphPath);
			serializer.Serialize(textWriter, morphGroups);
			textWriter.Close();
		}

		/// <summary>
		/// Creates the morphology model itself.
		/// </summary>
		/// <param name="corpus">The corpus.</param>
		/// <param name="wordCatalog">The word catalog.</param>
		/// <param name="morphologyType">Type of the morphology.</param>
		/// <returns></returns>
		public MorphGroup[] CreateMorphology(Corpus corpus, Catalog wordCatalog, out MorphTypes morphologyType)
		{
			// Cached files of every morphology type for this corpus are deleted first, so
			// LoadMorphology cannot later pick up a stale file of another type.
			foreach (MorphTypes mt in EnumUtils.GetValues<MorphTypes>())
			{
				if (File.Exists(MorphologyPath(corpus.Id, mt)))
					RobustFile.Delete(MorphologyPath(corpus.Id, mt));
			}

			// Each word catalog entry's string is collected for the analyzer, which guesses the
			// morphology type from these words alone.
			List<Entry> wordEntries = wordCatalog.Entries;
			var words = new string[wordEntries.Count];
			for (int i = 0; i < wordEntries.Count; ++i)
				words[i] = ((WordItem)wordEntries[i].Item).Str;
			var analyzer = new EMMorphAnalyzer(words);
			morphologyType = analyzer.GuessMorphType();
			string morphPath = MorphologyPath(corpus.Id, morphologyType);
			// With no morphology, an empty file is cached under the None name and an empty array
			// is returned, skipping the semantic database.
			if (morphologyType == MorphTypes.None)
			{
				// to indicate that the file has been processed, save the empty MorphGroup file.
				ErrorUtils.IgnoreErrors("Caching of morphology is optional", () => SaveMorphologyToFile(morphPath, new MorphGroup[0]));
				return new MorphGroup[0];
			}

			// Null here means no semantic database was found. Nothing is cached in that case, so
			// the next load tries again.
			MorphGroup[] morphGroups = AnalyseMorphology(corpus, morphologyType);

			// Gather morphology from corpus & cache it into the morphPath
			if (morphGroups == null)
				return null;

			// Errors while writing the cache are swallowed; the newly built groups are returned
			// either way.
			ErrorUtils.IgnoreErrors("Caching of morphology is optional", () => SaveMorphologyToFile(morphPath, morphGroups));

			return morphGroups;
		}

		/// <summary>
		/// Loads the morphology.
		/// </summary>
		/// <param name="prjTextId">The PRJ text id.</param>
		/// <param name="oldestDate">The oldest date.</param>
		/// <param name="morphologyType">Type of the morphology (returns None if the morphology is not loaded).</param>
		/// <returns></returns>
		public MorphGroup[] LoadMorphology(HexId prjTextId, DateTime oldestDate, out MorphTypes morphologyType)
		{
			morphologyType = MorphTypes.None;
			MorphGroup[] prjMorphGroups = null;
			foreach (MorphTypes mt in EnumUtils.GetValues<MorphTypes>())
			{
				Progress.Mgr.EndProgressIfCancelled();
				string morphPath = MorphologyPath(prjTextId, mt);
				// Types are tried in enum order. A file must exist and be strictly newer than
				// oldestDate, and the first one that loads decides the type; if none does, the
				// type stays None and the result null.
				if (File.Exists(morphPath) && File.GetLastWriteTime(morphPath) > oldestDate)
				{
					prjMorphGroups = LoadMorphologyFromFile(morphPath);
					if (prjMorphGroups != null)
					{
						morphologyType = mt;
						break;
					}
				}
			}
			return prjMorphGroups;
		}

		/// <summary>
		/// Loads the morphology from a file
		/// </summary>
		/// <param name="morphPath">The file path.</param>
		/// <returns></returns>
		private static MorphGroup[] LoadMorphologyFromFile(string morphPath)
		{
			MorphGroup[] morphGroups;
			using (Progress.Mgr.StartTask(0, 1, Localizer.Str("Loading Morphology")))
			{
				try
				{
					XmlSerializer serializer = Memento.CreateXmlSerializer(typeof(MorphGroup[]));
					using (TextReader fileReader = new StreamReader(morphPath))
						morphGroups = (MorphGroup[])serializer.Deserialize(fileReader);
					// Files containing stems not in Unicode normalization form C count as
					// unusable; returning null makes the morphology get rebuilt.
					if (ContainsUnnormalizedForms(morphGroups))
						return null;
				}
				catch (IOException)
				{
						// Read failures, and the InvalidOperationException XmlSerializer raises
						// for malformed content, are both treated as having no cached file.
						return null;
				}
				catch (InvalidOperationException)
				{
						return null;
				}
			}
			return morphGroups;
		}

		/// <summary>
		/// Checks the stems in MorphGrous for unnormalized (decomposed) forms.
		/// </summary>
		/// <param name="morphGroups">An array of MorphGroup objects, possibly empty</param>
		/// <returns>True iff there is an unnormalized stem string in the array of groups</returns>
		private static bool ContainsUnnormalizedForms(MorphGroup[] morphGroups)
		{
			// Only StemRoot roots are checked, and an empty array returns false.
			foreach (MorphGroup morphGroup in morphGroups)
			{
				if (morphGroup.Root is StemRoot)
				{
					if (!((StemRoot)morphGroup.Root).Stem.IsNormalized())
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the infl system for morphologyType against a semantic database found in the lemma
		/// list directory, and returns null if that database cannot be loaded.
		/// </summary>
		private MorphGroup[] AnalyseMorphology(Corpus prjCorpus, MorphTypes morphologyType)
		{
			SemanticDB semanticDB;
			using (Progress.Mgr.StartTask(0, 1, Localizer.Str("Loading Semantic Database")))
			{
				// The .xmz file is tried first; the .xml file is tried only if that load gives
				// null.
				semanticDB = SemanticDB.LoadXml(Path.Combine(lemmaListBasePath, "SemanticDB.xmz"));
				if (semanticDB == null)
					semanticDB = SemanticDB.LoadXml(Path.Combine(lemmaListBasePath, "SemanticDB.xml"));
			}
			if (semanticDB == null)
				return null;

			Corpus mdlCorpus = semanticDB.CreateCorpus();
			Corpus mdlCorpus2;
			Corpus prjCorpus2;
			// Both catalogs are built over the part shared by the database's corpus and the
			// project corpus.
			Corpus.IntersectCorpuses(mdlCorpus, prjCorpus, out mdlCorpus2, out prjCorpus2);
			Catalog mdlCatalog = semanticDB.CreateCatalog(mdlCorpus2);
			var prjCatalogSet = new CatalogSet(prjCorpus2);
			var itemizer = new WordItemizer();
			itemizer.Itemize(prjCatalogSet);
			Catalog prjCatalog = prjCatalogSet[typeof(WordItem)];
			InflSystem inflSystem;

			// None never arrives here from CreateMorphology, which returns earlier; any other
			// unlisted value throws.
			switch (morphologyType)
			{
				case MorphTypes.Affix:
					inflSystem = new AffixInflSystem();
					break;
				case MorphTypes.Suffix:
					inflSystem = new SuffixInflSystem();
					break;
				case MorphTypes.Prefix:
					inflSystem = new PrefixInflSystem();
					break;
				default:
					// this should never happen.
					throw new InvalidOperationException("Unknown morphology type " + morphologyType.ToString());
			}
			// The analyser receives the infl system, the project word catalog and the database
			// catalog, and its groups are returned as an array.
			var analyser = new MorphAnalyser(inflSystem, prjCatalog, mdlCatalog);
			List<MorphGroup> morphGroups = analyser.Analyse();
			return morphGroups.ToArray();
		}
		#endregion
		#region 3.0 Stuff

		private string MorphologyPath(HexId prjTextId, MorphTypes morphologyType)
		{
			// Gives one file per corpus id and type, for example Morphology_<id>_Suffix.xml for
			// the Suffix type.
			return Path.Combine(morphologyBasePath, string.Format("Morphology_{0}_{1}.xml", prjTextId, morphologyType));
		}
		#endregion

		public readonly string CorpusCacheBasePath;
		private readonly string morphologyBasePath;
		private readonly string lemmaListBasePath;
	}
}
