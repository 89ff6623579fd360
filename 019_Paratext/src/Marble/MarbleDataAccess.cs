using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Paratext.Base.Plugins;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;

namespace Paratext.Marble
{
	/// <summary>
	/// The enhanced-resource (Marble) data: the installed resource projects of kind MarbleResource. Bibles are those
	/// projects; research data (lexicons) are those whose settings mark them "MarbleResearchData".
	/// </summary>
	public partial class MarbleDataAccess : IMarbleDataAccess, IEnhancedResourceProvider
	{
		public static MarbleDataAccess Default { get; } = new MarbleDataAccess();

		private List<XDocument> lexicons = new List<XDocument>();

		private static IEnumerable<ScrText> MarbleProjects =>
			ScrTextCollection.ScrTexts(IncludeProjects.Everything).Where(s => s.IsMarbleResource);

		private static bool IsResearchData(ScrText scrText) => scrText.Settings.MarbleResearchData;

		/// <summary>The installed enhanced-resource Bibles</summary>
		public IEnumerable<ScrText> AvailableBibles => MarbleProjects.Where(s => !IsResearchData(s)).ToList();

		IEnumerable<ResourceScrText> IEnhancedResourceProvider.AvailableBibles => AvailableBibles.OfType<ResourceScrText>();

		/// <summary>The installed research data (lexicons) the Bibles use</summary>
		private IEnumerable<ScrText> ResearchProjects => MarbleProjects.Where(IsResearchData);

		/// <summary>True when any enhanced-resource data is installed</summary>
		public bool HaveMarbleData => MarbleProjects.Any();

		/// <summary>True when enhanced-resource Bibles are installed without the research data they need</summary>
		public static bool RequiredProjectsMissing => Default.HaveMarbleData && !Default.ResearchProjects.Any();

		/// <summary>
		/// The installed enhanced-resource Bible of this name (null when none is). The projects collection asks here for
		/// the enhanced resources it loads: one not loaded yet is made (a MarbleScrText) from its folder.
		/// </summary>
		public ScrText GetBible(string name)
		{
			ScrText loaded = ScrTextCollection.Find(name, false);
			if (loaded != null)
				return loaded.IsMarbleResource && !IsResearchData(loaded) ? loaded : null;
			string folder = new[] { ScrTextCollection.ResourcesDirectory, ScrTextCollection.SettingsDirectory }
				.Where(d => d != null).Select(d => Path.Combine(d, name))
				.FirstOrDefault(d => File.Exists(Path.Combine(d, ProjectSettings.SettingsFileName)));
			return folder != null ? new MarbleScrText(folder) : null;
		}

		/// <summary>The file an enhanced resource is distributed in (package) or, installed, keeps its data in</summary>
		public static string GetResourceFileName(string name, bool package) => name + (package ? ".mrz" : ".xml");

		/// <summary>True when this is the name of installed research data the Bibles use</summary>
		public bool IsRequiredOrOptionalProject(string name) =>
			ResearchProjects.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// Installs (or replaces) an enhanced resource from its package (a zip file, see GetResourceFileName) in
		/// sourceDirectory into the resources folder, marking it as research data when it is.
		/// </summary>
		/// <returns>false when the package holds no resource</returns>
		public bool UpdateResource(string sourceDirectory, string name, bool researchData)
		{
			string destination = Path.Combine(ScrTextCollection.ResourcesDirectory, name);
			string unpacked = destination + ".new";
			if (Directory.Exists(unpacked))
				Directory.Delete(unpacked, true);
			ZipFile.ExtractToDirectory(Path.Combine(sourceDirectory, GetResourceFileName(name, true)), unpacked);
			string settingsFile = Path.Combine(unpacked, ProjectSettings.SettingsFileName);
			if (!File.Exists(settingsFile))
			{
				Directory.Delete(unpacked, true);
				return false;
			}
			if (researchData)
			{
				var settings = XDocument.Load(settingsFile);
				settings.Root.SetElementValue("MarbleResearchData", "T");
				settings.Save(settingsFile);
			}
			if (Directory.Exists(destination))
				Directory.Delete(destination, true);
			Directory.Move(unpacked, destination);
			ScrTextCollection.RefreshScrTexts(true);
			Initialize();
			return true;
		}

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
