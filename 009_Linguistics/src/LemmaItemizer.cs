using System;
using NetLoc;
using PtxUtils.Progress;
using PtxUtils;
using System.Collections.Generic;

namespace Linguistics
{
	/// <summary>
	/// An itemizer for lemmas, derived from the word catalog.
	/// </summary>
	public class LemmaItemizer : Itemizer
	{
		private readonly LemmaList lemmaList;

		/// <summary>
		/// Create an instance of a lemma itemizer for items in the specified lemma list.
		/// </summary>
		public LemmaItemizer(LemmaList lemmaList)
		{
			this.lemmaList = lemmaList;
		}

		/// <summary>
		/// Itemize all the lemmas in the corpus provided by the catalog set and add the catalog
		/// of lemmas to the catalog set.
		/// </summary>
		/// <exception cref="InvalidOperationException">Thrown if the Word catalog is missing from
		/// the catalog set.</exception>
		public void Itemize(CatalogSet catalogSet)
		{
			Catalog wordCat = catalogSet[typeof(WordItem)];
			if (wordCat == null)
			{
				throw new InvalidOperationException("Word catalog missing from catalog set");
			}
			// Passing wordCat marks this catalog as derived, which GlossItem checks through Origin
			// to swap stemmed words.
			Catalog lemmaCat = new Catalog(catalogSet.Corpus, typeof(LemmaItem), wordCat);

			// Generate a parallel array of lemma entries for every entry in the word catalog,
			// based on all the lemmas's defined in the lemma list.
			Entry[] lemmaEntries = new Entry[wordCat.Entries.Count];
			for (int i = 0; i < lemmaEntries.Length; ++i)
			{
				var word = (WordItem)wordCat.Entries[i].Item;
				string str = word.Str;
				string lemma = lemmaList[str];
				if (lemma != null)
					lemmaEntries[i] = lemmaCat.GenerateEntry(new LemmaItem(lemma));
			}

			using (IProgressSession ips = Progress.Mgr.StartTask(0, catalogSet.Corpus.Verses.Count,
				string.Format(Localizer.Str("Generating {0} lemmas"), catalogSet.Corpus.LocalizedLanguage)))
			{
				for (int verseSeqId = 0; verseSeqId < catalogSet.Corpus.Verses.Count; ++verseSeqId)
				{
					var instances = new List<Instance>();
					foreach (Instance wordInstance in wordCat.GetVerseInstances(verseSeqId))
					{
						if (lemmaEntries[wordInstance.Entry.SeqId] != null)
						{
							// Keeps the word's span and links back to it, so a chosen lemma can be
							// traced to the word instance.
							var lemmaInstance = new LemmaInstance(lemmaEntries[wordInstance.Entry.SeqId],
								wordInstance.Index, wordInstance.Length, wordInstance);
							instances.Add(lemmaInstance);
						}
					}
					lemmaCat.AddVerseInstances(verseSeqId, instances);
					ips.Incr(1);
				}
			}
			// Seal(2), unlike the plain Seal() used for the verse catalog.
			lemmaCat.Seal(2);
			catalogSet.AddCatalog(lemmaCat);
		}
	}
}
