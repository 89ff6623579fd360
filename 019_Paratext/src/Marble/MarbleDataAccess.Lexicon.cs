using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Paratext.Data;
using PtxUtils;
using Paratext.SourceLanguageTools;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>
	/// The lexicons, semantic domains and abbreviations of the enhanced-resource research data (MarbleScrText
	/// dictionaries).
	/// </summary>
	public partial class MarbleDataAccess
	{
		/// <summary>The installed research data (dictionary) of this name (null when none is)</summary>
		public MarbleScrText GetResearchProject(string name) =>
			ResearchProjects.OfType<MarbleScrText>().FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

		/// <summary>The dictionary of the book's source language: Hebrew (hbo) for the Old Testament, else Greek (grc)</summary>
		public MarbleScrText GetDictionaryProject(int bookNum)
		{
			string languageId = Canon.IsBookOT(bookNum) ? "hbo" : "grc";
			return ResearchProjects.OfType<MarbleScrText>().FirstOrDefault(s => s.Settings.LanguageID?.Id == languageId);
		}

		/// <summary>The entry of a lexical link key "dictionary:lemma:indices" (null when there is none)</summary>
		public Lexicon_Entry GetEntry(string dbKey)
		{
			var key = new LexEntryKey(dbKey);
			return GetResearchProject(key.Dictionary)?.GetEntry(key.Lemma);
		}

		/// <summary>
		/// The entries of the book's dictionary whose lemma (transliterated when showTransliteratedForm is set) is the
		/// search text, ignoring case and Unicode normalization.
		/// </summary>
		public List<Lexicon_Entry> FindMatchingEntries(int bookNum, string searchText, bool showTransliteratedForm)
		{
			var dictionary = GetDictionaryProject(bookNum);
			if (dictionary == null)
				return new List<Lexicon_Entry>();
			string search = searchText.Normalize(NormalizationForm.FormC);
			return dictionary.Entries.Where(e => e.Lemma != null && string.Equals(search,
				DisplayForm(e.Lemma, showTransliteratedForm, bookNum), StringComparison.OrdinalIgnoreCase)).ToList();
		}

		private static string DisplayForm(string lemma, bool transliterated, int bookNum)
		{
			if (!transliterated)
				return lemma.Normalize(NormalizationForm.FormC);
			lemma = lemma.Normalize(NormalizationForm.FormD);
			return (Canon.IsBookOT(bookNum) ? modTransliteration.HebrewTrans(lemma, true) : modTransliteration.GreekTrans(lemma))
				.Normalize(NormalizationForm.FormC);
		}

		#region Encyclopedia, domains, abbreviations
		/// <summary>The research data's files whose root element has this name</summary>
		private IEnumerable<Tuple<MarbleScrText, string>> ResearchFiles(string rootName) =>
			ResearchProjects.OfType<MarbleScrText>().SelectMany(p => Directory.GetFiles(p.Directory, "*.xml")
				.Where(f => XDocument.Load(f).Root?.Name.LocalName == rootName).Select(f => Tuple.Create(p, f))).ToList();

		/// <summary>True when the research data is of version 2 or later (articles name their images by id)</summary>
		public bool HaveVersion2Resources =>
			ResearchProjects.Any(p => Version.TryParse(p.Settings.Version, out Version v) && v.Major >= 2);

		/// <summary>The senses (of the book's dictionary) in the semantic domain or its sub-domains</summary>
		public IEnumerable<SelectedSense> FindDomainEntries(int bookNum, SemanticDomain domain)
		{
			var dictionary = GetDictionaryProject(bookNum);
			if (dictionary == null)
				yield break;
			foreach (Lexicon_Entry entry in dictionary.Entries)
			{
				for (int bf = 0; bf < entry.BaseForms.Count; bf++)
				{
					for (int lm = 0; lm < entry.BaseForms[bf].LEXMeanings.Count; lm++)
					{
						var meaning = entry.BaseForms[bf].LEXMeanings[lm];
						if (meaning.LEXDomains.Concat(meaning.LEXSubDomains).Any(domain.InDomain))
							yield return new SelectedSense(entry, bf, lm);
					}
				}
			}
		}

		/// <summary>The meaning of an abbreviation ("Abbreviations" files of the research data); the abbreviation itself when none is known</summary>
		public string GetDefinitionForAbbrev(string abbrev)
		{
			if (abbreviations == null)
				abbreviations = ResearchFiles("Abbreviations").SelectMany(f => Memento.GetXml<Abbreviations>(f.Item2).Items ?? new AbbreviationsAbbEntry[0])
					.GroupBy(a => a.key).ToDictionary(g => g.Key, g => g.First().def);
			return abbreviations.TryGetValue(abbrev, out string definition) ? definition : abbrev;
		}
		private Dictionary<string, string> abbreviations;
		#endregion

		#region Text and updates
		/// <summary>True when full images are installed but their index was not made yet (see UpdateImageIndex)</summary>
		public bool RequiredDataNeedsUpdating { get; set; }

		/// <summary>True when the manifest has a version of the resource with a later major version than the one last seen (else the installed one)</summary>
		public bool HasMajorUpdate(MarbleScrText scrText, Version lastSeenVersion, MarbleManifest manifest)
		{
			ManifestEntry entry = manifest?.ManifestEntries.FirstOrDefault(e => e.Name == scrText.Name);
			if (entry == null || !Version.TryParse(entry.Version, out Version available))
				return false;
			Version seen = lastSeenVersion ?? (Version.TryParse(scrText.Settings.Version, out Version installed) ? installed : null);
			return seen == null || available.Major > seen.Major;
		}
		#endregion

	}
}
