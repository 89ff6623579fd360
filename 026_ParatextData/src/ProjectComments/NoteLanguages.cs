/*
 * Keeps one in-memory copy per project of the XML listing the extra note languages. It is loaded
 * from the project directory on the first Get and shared by every later caller for that same
 * ScrText. AddLanguage changes only that copy, and nothing reaches disk until Save. Changes made
 * to the file after loading are not seen. AllLanguages turns each Language element into a
 * ScrLanguage with NFC normalization.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using SIL.WritingSystems;

namespace Paratext.Data.ProjectComments
{
	/// <summary>
	/// The languages a project's notes are written in besides the project language, with the font each is shown in
	/// (the project file Note_LanguageData.xml).
	/// </summary>
	public class NoteLanguages
	{
		private const string fileName = "Note_LanguageData.xml";
		/// <summary>
		/// The weak table keeps an entry only while its ScrText is alive, so a released project
		/// object takes its cached languages with it. GetValue runs the constructor at most once
		/// per project object.
		/// </summary>
		private static readonly ConditionalWeakTable<ScrText, NoteLanguages> cache = new ConditionalWeakTable<ScrText, NoteLanguages>();
		private readonly ScrText scrText;
		private readonly XElement data;

		private NoteLanguages(ScrText scrText)
		{
			this.scrText = scrText;
			string path = FilePath;
			// A project with no directory, or one without the file yet, starts from an empty
			// LanguageData root, so adding and saving still work.
			data = path != null && File.Exists(path) ? XElement.Load(path) : new XElement("LanguageData");
		}

		/// <summary>The note languages of the project (read once per project)</summary>
		public static NoteLanguages Get(ScrText scrText) => cache.GetValue(scrText, s => new NoteLanguages(s));

		private string FilePath => scrText.Directory == null ? null : Path.Combine(scrText.Directory, fileName);

		/// <summary>
		/// ToList gives callers a snapshot; languages added afterwards appear only on the next read
		/// of the property.
		/// </summary>
		public IEnumerable<ScrLanguage> AllLanguages => data.Elements("Language").Select(ToLanguage).ToList();

		public bool IsKnownLanguage(string id) => data.Elements("Language").Any(l => (string)l.Attribute("Id") == id);

		public void AddLanguage(string id, string name, string fontName, float fontSize, string fontFeatures,
			string htmlLang, bool rightToLeft)
		{
			// An existing Id is not replaced: a second Language element is appended, so callers
			// wanting one entry per id check IsKnownLanguage first. Null strings are written as
			// empty, and a null htmlLang falls back to the id.
			data.Add(new XElement("Language", new XAttribute("Id", id), new XAttribute("Name", name ?? ""),
				new XAttribute("FontName", fontName ?? ""), new XAttribute("FontSize", fontSize),
				new XAttribute("FontFeatures", fontFeatures ?? ""), new XAttribute("HtmlLang", htmlLang ?? id),
				new XAttribute("RightToLeft", rightToLeft)));
		}

		public void Save()
		{
			// Without a project directory there is nowhere to write, so additions stay only in
			// memory.
			if (FilePath != null)
				data.Save(FilePath);
		}

		private ScrLanguage ToLanguage(XElement element)
		{
			// A missing FontSize gives 10 and a missing RightToLeft gives left to right.
			var writingSystem = new WritingSystemDefinition((string)element.Attribute("Id"))
			{
				DefaultFont = new FontDefinition((string)element.Attribute("FontName")) { Features = (string)element.Attribute("FontFeatures") },
				DefaultFontSize = (float?)element.Attribute("FontSize") ?? 10,
				RightToLeftScript = (bool?)element.Attribute("RightToLeft") ?? false
			};
			return new ScrLanguage(writingSystem, ProjectNormalization.NFC, scrText);
		}
	}
}
