/*
 * Builds the word catalog for a catalog set. Every word span of every verse becomes a WordItem
 * entry plus an instance pointing back at its position, and the sealed catalog is then added to
 * the set.
 */
using System;
using System.Collections.Generic;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;

namespace Linguistics
{
	public class WordItemizer : Itemizer
	{
		public bool ConvertToLowerCase = true;
		/// <summary>
		/// The default is .NET's Unicode normalization to form C; callers such as TextLoader can
		/// supply a project-specific function instead.
		/// </summary>
		public Func<string, string> NormalizeFunction = s => s.Normalize();

		public void Itemize(CatalogSet catalogSet)
		{
			// Create Word entry catalogs for each corpus
			var wordCatalog = new Catalog(catalogSet.Corpus, typeof(WordItem));
			using (var session = Progress.Mgr.StartTask(0, catalogSet.Corpus.Verses.Count,
				string.Format(Localizer.Str("Generating {0} words"), catalogSet.Corpus.LocalizedLanguage)))
			{
				for (int iVerse = 0; iVerse < catalogSet.Corpus.Verses.Count; ++iVerse)
				{
					Verse verse = catalogSet.Corpus.Verses[iVerse];
					var instances = new List<Instance>(verse.WordRanges.Length);
					foreach (StringRange wordRange in verse.WordRanges)
					{
						// Case folding runs before normalization, and the instance keeps the
						// span's offsets in the unaltered verse text.
						string wordText = verse.Text.Substring(wordRange.Index, wordRange.Length);
						if (ConvertToLowerCase)
							wordText = wordText.ToLowerInvariant();
						wordText = NormalizeFunction(wordText);

						var word = new WordItem(wordText);
						Entry wordEntry = wordCatalog.GenerateEntry(word);

						// Generate an instance and add it to the verse
						var instance = new Instance(wordEntry, wordRange.Index, wordRange.Length);
						instances.Add(instance);
					}
					wordCatalog.AddVerseInstances(iVerse, instances);
					session.Incr(1);
				}
			}
			// The catalog is sealed only after every verse has been added, and only then
			// registered with the set.
			wordCatalog.Seal();
			catalogSet.AddCatalog(wordCatalog);
		}
	}
}
