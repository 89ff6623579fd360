using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Data.Interlinear
{
	public enum InterlinearType
	{
		/// <summary>Glosses come from a model text in another language</summary>
		Dynamic,
		/// <summary>Glosses are typed in, with no model text</summary>
		BlankGlosses,
	}

	/// <summary>
	/// How a project is interlinearized: the model text (or the gloss language when glosses are
	/// typed in) and where approved glosses are output.
	/// </summary>
	public class InterlinearSetup
	{
		public InterlinearType Type { get; set; }

		[XmlIgnore]
		public HexId MdlScrTextId { get; set; }

		[XmlAttribute("MdlScrTextId")]
		public string MdlScrTextIdStr
		{
			get { return MdlScrTextId?.ToString(); }
			set { MdlScrTextId = HexId.FromStrSafe(value); }
		}

		public string MdlScrTextName { get; set; }

		/// <summary>The gloss language</summary>
		public string LanguageId { get; set; }

		/// <summary>Font and direction of typed-in glosses</summary>
		public string FontName { get; set; }
		public int FontSize { get; set; }
		public bool RightToLeft { get; set; }

		/// <summary>Glosses may be guessed from related languages' lexemes</summary>
		public bool RelatedLanguages { get; set; }

		[XmlIgnore]
		public HexId ExportScrTextId { get; set; }

		[XmlAttribute("ExportScrTextId")]
		public string ExportScrTextIdStr
		{
			get { return ExportScrTextId?.ToString(); }
			set { ExportScrTextId = HexId.FromStrSafe(value); }
		}

		public string ExportScrTextName { get; set; }

		/// <summary>Approving a verse outputs its glosses to the export project</summary>
		public bool ExportOnApprove { get; set; }

		[XmlIgnore]
		public bool ModelSetupComplete => Type == InterlinearType.BlankGlosses ||
			(MdlScrTextId != null && ScrTextCollection.FindById(MdlScrTextId, MdlScrTextName, false) != null);

		[XmlIgnore]
		public bool ExportSetupComplete => ExportScrTextId == null || ScrTextCollection.FindById(ExportScrTextId, ExportScrTextName, false) != null;

		[XmlIgnore]
		public bool SetupComplete => ModelSetupComplete && ExportSetupComplete;
	}

	/// <summary>The interlinear setups of a project, kept in its InterlinearSetups.xml</summary>
	public class InterlinearSetups
	{
		public const string FileName = "InterlinearSetups.xml";
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<InterlinearSetup>), new XmlRootAttribute("InterlinearSetups"));

		private readonly ScrText scrText;
		private readonly List<InterlinearSetup> setups = new List<InterlinearSetup>();

		public InterlinearSetups(ScrText scrText)
		{
			this.scrText = scrText;
			if (scrText.FileManager.Exists(FileName))
			{
				using (TextReader reader = scrText.FileManager.OpenFileForRead(FileName))
					setups = (List<InterlinearSetup>)serializer.Deserialize(reader);
			}
		}

		public IEnumerable<InterlinearSetup> Setups => setups;

		/// <summary>The setup glossing in the language (of the model text)</summary>
		public InterlinearSetup FindByLanguage(string languageId)
		{
			return setups.FirstOrDefault(s => s.LanguageId == languageId);
		}

		public static InterlinearSetup FindByLanguageId(ScrText scrText, string languageId)
		{
			return new InterlinearSetups(scrText).FindByLanguage(languageId);
		}

		public static InterlinearSetup FindByModelProject(ScrText scrText, HexId modelId)
		{
			return new InterlinearSetups(scrText).setups.FirstOrDefault(s => s.MdlScrTextId == modelId);
		}

		/// <summary>Puts the new setup in place of the old one (adds it when the old one is not here) and saves.</summary>
		public void UpdateSetup(InterlinearSetup oldSetup, InterlinearSetup newSetup)
		{
			int index = setups.FindIndex(s => s == oldSetup || (s.MdlScrTextId == oldSetup.MdlScrTextId && s.LanguageId == oldSetup.LanguageId));
			if (index < 0)
				setups.Add(newSetup);
			else
				setups[index] = newSetup;
			scrText.FileManager.WriteFileCreatingBackup(FileName, path =>
			{
				using (var writer = new StreamWriter(path))
					serializer.Serialize(writer, setups);
			});
		}
	}
}
