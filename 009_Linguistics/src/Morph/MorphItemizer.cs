/*
 * Builds a morph group catalog from the word catalog in a catalog set, then seals it and adds it
 * to that set. Each surface form is first indexed to the groups containing it. Verse by verse,
 * every word instance whose text matches an indexed form then yields one MorphInstance per
 * matching group, at the word's position and pointing back to the word instance. A set without a
 * word catalog raises InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;

namespace Linguistics.Morph
{
	public class MorphItemizer: Itemizer
	{
		private readonly MorphGroup[] morphGroups;

		public MorphItemizer(MorphGroup[] morphGroups)
		{
			this.morphGroups = morphGroups;
		}

		public void Itemize(CatalogSet catalogSet)
		{
			Catalog wordCat = catalogSet[typeof (WordItem)];
			if (wordCat == null)
				throw new InvalidOperationException("Word catalog missing from catalog set");

			var morphCat = new Catalog(catalogSet.Corpus, typeof (MorphGroup), wordCat);
			var hashedMorphGroups = new Dictionary<string, List<MorphGroup>>(wordCat.Entries.Count);
			foreach (MorphGroup mg in morphGroups)
			{
				foreach (MorphGroupInfl mgInfl in mg.MorphGroupInfls)
				{
					foreach (string surf in mgInfl.SurfForms)
					{
						List<MorphGroup> surfMorphGroups;
						if (!hashedMorphGroups.TryGetValue(surf, out surfMorphGroups))
							hashedMorphGroups[surf] = surfMorphGroups = new List<MorphGroup>(1);
						surfMorphGroups.Add(mg);
					}
				}
			}

			using (IProgressSession session = Progress.Mgr.StartTask(0, catalogSet.Corpus.Verses.Count,
				string.Format(Localizer.Str("Generating {0} morphology"), catalogSet.Corpus.LocalizedLanguage)))
			{
				for (int verseIndex = 0; verseIndex < catalogSet.Corpus.Verses.Count; verseIndex++)
				{
					var morphGroupInstances = new List<Instance>();
					IEnumerable<Instance> wordInstances = wordCat.GetVerseInstances(verseIndex);
					foreach (Instance wordInstance in wordInstances)
					{
						var wordItem = (WordItem) wordInstance.Entry.Item;
						List<MorphGroup> morphGrps;
						if (hashedMorphGroups.TryGetValue(wordItem.Str, out morphGrps))
						{
							foreach (MorphGroup morphGrp in morphGrps)
							{
								Entry morphGroupEntry = morphCat.GenerateEntry(morphGrp);
								var instance = new MorphInstance(morphGroupEntry, wordInstance.Index, wordInstance.Length, wordInstance);
								morphGroupInstances.Add(instance);
							}
						}
					}
					// Every verse gets a list, empty where no word matched, before Seal.
					morphCat.AddVerseInstances(verseIndex, morphGroupInstances);
					session.Incr(1);
				}
			}

			morphCat.Seal();
			catalogSet.AddCatalog(morphCat);
		}
	}
}
