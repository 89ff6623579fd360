using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Base.Plugins;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;

namespace Paratext.Marble
{
	/// <summary>
	/// The enhanced-resource (Marble) data: the installed resource projects of kind MarbleResource. Bibles are those
	/// projects; research data (lexicons) are those whose settings mark them "MarbleResearchData".
	/// </summary>
	public class MarbleDataAccess : IMarbleDataAccess, IEnhancedResourceProvider
	{
		public static MarbleDataAccess Default { get; } = new MarbleDataAccess();

		private List<XDocument> lexicons = new List<XDocument>();

		private static IEnumerable<ScrText> MarbleProjects =>
			ScrTextCollection.ScrTexts(IncludeProjects.Everything).Where(s => s.IsMarbleResource);

		private static bool IsResearchData(ScrText scrText)
		{
			string value = scrText.Settings.GetSetting("MarbleResearchData", "F", true);
			return value == "T" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The installed enhanced-resource Bibles</summary>
		public IEnumerable<ScrText> AvailableBibles => MarbleProjects.Where(s => !IsResearchData(s)).ToList();

		IEnumerable<ResourceScrText> IEnhancedResourceProvider.AvailableBibles => AvailableBibles.OfType<ResourceScrText>();

		/// <summary>The installed research data (lexicons) the Bibles use</summary>
		private IEnumerable<ScrText> ResearchProjects => MarbleProjects.Where(IsResearchData);

		/// <summary>True when any enhanced-resource data is installed</summary>
		public bool HaveMarbleData => MarbleProjects.Any();

		/// <summary>True when enhanced-resource Bibles are installed without the research data they need</summary>
		public static bool RequiredProjectsMissing => Default.HaveMarbleData && !Default.ResearchProjects.Any();

		/// <summary>The installed enhanced-resource Bible of this name (null when none is)</summary>
		public ScrText GetBible(string name) =>
			AvailableBibles.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

		/// <summary>Loads the lexicons ("Lexicon" XML files) of the installed research data.</summary>
		public void Initialize()
		{
			var loaded = new List<XDocument>();
			foreach (ScrText research in ResearchProjects)
			{
				foreach (string file in Directory.GetFiles(research.Directory, "*.xml"))
				{
					XDocument doc = XDocument.Load(file);
					if (doc.Root?.Name.LocalName == "Lexicon")
						loaded.Add(doc);
				}
			}
			lexicons = loaded;
		}

		/// <summary>Deletes an installed enhanced resource; its lexicons are no longer read.</summary>
		public void RemoveResource(ScrText scrText)
		{
			ScrTextCollection.DeleteProject(scrText);
			Initialize();
		}

		/// <summary>Senses (elements with a LanguageCode) holding glosses</summary>
		private IEnumerable<XElement> GlossedSenses(IEnumerable<XElement> entries) =>
			entries.SelectMany(e => e.Descendants()).Where(d => d.Attribute("LanguageCode") != null && d.Descendants("Gloss").Any());

		public List<string> AvailableGlossLanguages =>
			GlossedSenses(lexicons.SelectMany(l => l.Root.Elements()))
				.Select(s => (string)s.Attribute("LanguageCode")).Distinct().ToList();

		public IEnumerable<string> FindLocalizedGlossesForTerm(Term term, string languageId)
		{
			var entries = lexicons.SelectMany(l => l.Root.Elements())
				.Where(e => (string)e.Attribute("Lemma") == term.Lemma || (string)e.Element("Lemma") == term.Lemma);
			return GlossedSenses(entries).Where(s => (string)s.Attribute("LanguageCode") == languageId)
				.SelectMany(s => s.Descendants("Gloss").Select(g => g.Value)).Distinct().ToList();
		}
	}
}
