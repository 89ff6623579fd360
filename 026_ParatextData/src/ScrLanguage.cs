using System.IO;
using System.Xml.Linq;

namespace Paratext.Data
{
	/// <summary>
	/// The language of a project as the program uses it: writing direction and font. Kept in the project's
	/// language file (<see cref="ProjectSettingsAccess.ProjectSettings.LdmlFileName"/>); a project without one takes its
	/// font from the project settings and is written left to right.
	/// </summary>
	public partial class ScrLanguage
	{
		private readonly ScrText scrText;

		public ScrLanguage(ScrText scrText)
		{
			this.scrText = scrText;
			Normalization = scrText.Settings.NormalizationForm;
			FontName = scrText.Settings.DefaultFont;
			FontSize = scrText.Settings.DefaultFontSize;
			string path = LanguageFilePath;
			if (path != null && File.Exists(path))
				Load(XDocument.Load(path).Root);
		}

		public ScrText ScrText
		{
			get { return scrText; }
		}

		public bool RightToLeft { get; set; }

		public string FontName { get; set; }

		public int FontSize { get; set; }

		public string FontFeatures { get; set; } = "";

		public ProjectNormalization Normalization { get; set; }

		private string LanguageFilePath
		{
			get { return scrText.Directory == null ? null : Path.Combine(scrText.Directory, scrText.Settings.LdmlFileName); }
		}

		private void Load(XElement root)
		{
			if (root == null)
				return;
			RightToLeft = (string)root.Element("rightToLeft") == "true";
			FontName = (string)root.Element("fontName") ?? FontName;
			int size;
			if (int.TryParse((string)root.Element("fontSize"), out size))
				FontSize = size;
			FontFeatures = (string)root.Element("fontFeatures") ?? "";
		}

		/// <summary>Writes the language file of the project.</summary>
		public void Save()
		{
			var root = new XElement("language",
				new XElement("rightToLeft", RightToLeft ? "true" : "false"),
				new XElement("fontName", FontName ?? ""),
				new XElement("fontSize", FontSize),
				new XElement("fontFeatures", FontFeatures ?? ""));
			new XDocument(root).Save(LanguageFilePath);
		}
	}
}
