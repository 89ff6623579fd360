using System;
using System.Collections.Generic;

namespace Linguistics
{
	/// <summary>
	/// Itemizes words into all possible phrases that occur in a text.
	/// </summary>
	public class PhraseItemizer : Itemizer
	{
		#region Constants
		/// <summary>
		/// With this set, words separated by punctuation are never joined. For example, "said,
		/// Jesus" yields no phrase.
		/// </summary>
		const bool preventRedundantPhrases = true;	// if there is anything other than whitespace between two words, don't make phrases with those words in it
		#endregion

		#region Member Variables
		/// <summary>Minimum number of words in a phrase</summary>
		readonly int minPhraseSize;
		/// <summary>Maximum number of words in a phrase</summary>
		readonly int maxPhraseSize;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="PhraseItemizer"/> class.
		/// </summary>
		/// <param name="minPhraseSize">Minimum number of words to combine into one phrase.</param>
		/// <param name="maxPhraseSize">Maximum number of words to combine into one phrase.</param>
		public PhraseItemizer(int minPhraseSize, int maxPhraseSize)
		{
			this.minPhraseSize = minPhraseSize;
			this.maxPhraseSize = maxPhraseSize;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates the Phrase catalog in the specified catalog set.
		/// </summary>
		/// <param name="catalogSet">The catalog set. It has to contain at least the
		/// Original catalog and the Word catalog.</param>
		/// <exception cref="InvalidOperationException">Word catalog must be
		/// added to catalog set before adding phrase catalog.</exception>
		public void Itemize(CatalogSet catalogSet)
		{
			Catalog phraseCatalog = new Catalog(catalogSet.Corpus, typeof(PhraseItem));
			Catalog wordCatalog = catalogSet[typeof(WordItem)];
			if (wordCatalog == null)
				throw new InvalidOperationException("Word catalog missing from catalog set");

			using(PtxUtils.Progress.IProgressSession progSess = PtxUtils.Progress.Progress.Mgr.StartTask(
				0, catalogSet.Corpus.Verses.Count, String.Format(NetLoc.Localizer.Str("Generating {0} phrases"), catalogSet.Corpus.LocalizedLanguage)))
			{
				// Verses are processed by index, so instance lists line up with word catalog verse
				// indexes.
				for (int vi = 0; vi < catalogSet.Corpus.Verses.Count; vi++)
				{
					List<Instance> instances = new List<Instance>();
					string verse = phraseCatalog.Corpus.Verses[vi].Text;
					List<Instance> wordInstances = wordCatalog.GetVerseInstances(vi);
					for (int size = minPhraseSize; size <= maxPhraseSize; size++)
					{
						// Each start position where a phrase of this size still fits inside the
						// verse's word list.
						for (int start = 0; start < wordInstances.Count - size + 1; start++)
						{
							bool separated = false;
							for (int j = start; j <= start + size - 2; j++)
							{
								int gapEnd = wordInstances[j + 1].Index;
								for (int k = wordInstances[j].End; k < gapEnd; k++)
								{
									if (preventRedundantPhrases && !Char.IsWhiteSpace(verse[k]))
										separated = true;
								}
							}
							if (separated)
								continue;

							// if one of the words is too common, don't combine it into a phrase
							double verseCount = phraseCatalog.Corpus.Verses.Count;
							// A phrase is skipped only when its first or last word appears in over
							// 10% of verses; common words inside a phrase are allowed.
							if (wordInstances[start].Entry.Count / verseCount > 0.1 ||
								wordInstances[start + size - 1].Entry.Count / verseCount > 0.1)
								continue;

							WordItem[] items = new WordItem[size];
							for (int l = 0; l < size; l++)
								items[l] = (WordItem)wordInstances[start + l].Entry.Item;
							Entry ent = phraseCatalog.GenerateEntry(new PhraseItem(items));
							int index = wordInstances[start].Index;
							// Spans from the first word's start to the last word's end, so any
							// whitespace between the words is included.
							int length = wordInstances[start + size - 1].End - index;
							instances.Add(new Instance(ent, index, length));
						}
					}
					phraseCatalog.AddVerseInstances(vi, instances);
					progSess.Incr(1);
				}
			}

			// Seals the phrase catalog with a threshold of 5 before it is added to the catalog
			// set.
			phraseCatalog.Seal(5);
			catalogSet.AddCatalog(phraseCatalog);
		}
		#endregion
	}
}
