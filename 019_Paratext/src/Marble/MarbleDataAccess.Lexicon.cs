using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.SourceLanguageTools;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>
	/// The lexicons of the enhanced-resource research data (MarbleScrText dictionaries). Enhanced resources are
	/// MarbleScrText objects once GetBible makes them for the projects collection (see the csproj note).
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
	}
}
