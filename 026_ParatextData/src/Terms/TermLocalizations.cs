using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NetLoc;

namespace Paratext.Data.Terms
{
	/// <summary>The gloss (and notes) of a term, category or semantic domain in one language</summary>
	public class TermLocalization
	{
		[XmlAttribute]
		public string Id { get; set; }

		[XmlAttribute]
		public string Gloss { get; set; } = "";

		public string Notes { get; set; } = "";

		/// <summary>The text of a tooltip: what precedes the notes, then the notes</summary>
		public string NotesPopup(string prefix)
		{
			return prefix + Notes;
		}

		public override string ToString()
		{
			return Gloss;
		}
	}

	/// <summary>
	/// The glosses of the biblical terms, their categories and semantic domains in one
	/// language: Terms/Localizations/BiblicalTerms{Language}.xml beside the program
	/// (e.g. BiblicalTermsEn.xml).
	/// </summary>
	[XmlRoot("TermLocalizations")]
	public class TermLocalizations
	{
		private const string filePrefix = "BiblicalTerms";
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(TermLocalizations));
		private static readonly Dictionary<string, TermLocalizations> loaded = new Dictionary<string, TermLocalizations>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, TermLocalization> termsById;

		public static string LocalizationsFolder => Path.Combine(ParatextInfo.BaseFolder, "Terms", "Localizations");

		/// <summary>The name of the language, as shown to the user</summary>
		[XmlAttribute]
		public string Language { get; set; } = "";

		/// <summary>The language's code (as in the file name, e.g. "en")</summary>
		[XmlIgnore]
		public string LanguageCode { get; private set; }

		[XmlArrayItem("Localization")]
		public List<TermLocalization> Categories { get; set; } = new List<TermLocalization>();

		[XmlArrayItem("Localization")]
		public List<TermLocalization> Domains { get; set; } = new List<TermLocalization>();

		[XmlArrayItem("Localization")]
		public List<TermLocalization> Terms { get; set; } = new List<TermLocalization>();

		/// <summary>The localizations in the user interface language (English when there are none in it)</summary>
		public static TermLocalizations Localizations => GetTermLocalizations(Localizer.Default?.LanguageId ?? "en", "en");

		/// <summary>The languages that have localizations</summary>
		public static IEnumerable<string> LanguagesAvailable
		{
			get
			{
				if (!Directory.Exists(LocalizationsFolder))
					return Enumerable.Empty<string>();
				return Directory.GetFiles(LocalizationsFolder, filePrefix + "*.xml")
					.Select(f => Path.GetFileNameWithoutExtension(f).Substring(filePrefix.Length)).ToList();
			}
		}

		/// <summary>The localizations in the language, else in the fallback language. Throws ArgumentException when there are neither.</summary>
		public static TermLocalizations GetTermLocalizations(string languageId, string fallbackLanguageId)
		{
			lock (loaded)
			{
				foreach (string id in new[] { languageId, fallbackLanguageId })
				{
					if (loaded.TryGetValue(id, out TermLocalizations localizations))
						return localizations;
					string path = FilePath(id);
					if (File.Exists(path))
					{
						using (var reader = new StreamReader(path))
							localizations = (TermLocalizations)serializer.Deserialize(reader);
						localizations.LanguageCode = id.ToLowerInvariant();
						loaded[id] = localizations;
						return localizations;
					}
				}
			}
			throw new ArgumentException("No biblical terms localizations for " + languageId, nameof(languageId));
		}

		/// <summary>The localization of the term (an empty one when there is none)</summary>
		public TermLocalization GetTermLocalization(string termId)
		{
			if (termsById == null)
				termsById = Terms.GroupBy(t => t.Id).ToDictionary(g => g.Key, g => g.First());
			return termsById.TryGetValue(termId, out TermLocalization localization) ? localization : new TermLocalization { Id = termId };
		}

		/// <summary>The gloss of the category, or its id when it has none</summary>
		public string GetCategoryLocalization(string categoryId)
		{
			TermLocalization category = Categories.FirstOrDefault(c => c.Id == categoryId);
			return string.IsNullOrEmpty(category?.Gloss) ? categoryId : category.Gloss;
		}

		/// <summary>The gloss of the semantic domain, or its id when it has none</summary>
		public string GetDomainLocalization(string domainId)
		{
			TermLocalization domain = Domains.FirstOrDefault(d => d.Id == domainId);
			return string.IsNullOrEmpty(domain?.Gloss) ? domainId : domain.Gloss;
		}

		/// <summary>Saves the localizations as those of the language (language code as in the file names, e.g. "En")</summary>
		public void Save(string languageCode)
		{
			Directory.CreateDirectory(LocalizationsFolder);
			using (var writer = new StreamWriter(FilePath(languageCode)))
				serializer.Serialize(writer, this);
			lock (loaded)
				loaded.Remove(languageCode);
		}

		private static string FilePath(string languageId)
		{
			string code = languageId.Length > 0 ? char.ToUpperInvariant(languageId[0]) + languageId.Substring(1).ToLowerInvariant() : languageId;
			return Path.Combine(LocalizationsFolder, filePrefix + code + ".xml");
		}
	}
}
