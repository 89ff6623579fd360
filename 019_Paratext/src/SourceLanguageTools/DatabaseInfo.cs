using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// The settings of an installed source-language dictionary (a project of kind XmlDictionary): the
	/// standard-format data file and its markers, read from the project's DictionaryInfo.xml, e.g.
	/// <code>
	/// &lt;DictionaryInfo FullName="..." FileName="SDBH.sfm" KeyMarker="\lem" KeyLanguage="hebrew"
	///     ScriptureText="HEB" ReferenceFields="\ref \crf" LevelMarker="\frm \num" DomainMarker="\lex \con"&gt;
	///   &lt;Field Marker="\gls" Label="Gloss" Description="English gloss" LanguageCode="1033" Paragraph="true" /&gt;
	///   &lt;Abbreviation&gt;adj adjective&lt;/Abbreviation&gt;
	///   &lt;Domain Index="0" Code="001" Label="Objects" Description="..." /&gt;
	/// &lt;/DictionaryInfo&gt;
	/// </code>
	/// LevelMarker holds up to three sense-level markers (LevelIndent/LevelEncoding: their column width and
	/// numbering, "-" for none), DomainMarker the markers of the two domain kinds. A Field may also give
	/// LanguageString, FontSize, Pretext, Postext, Introtext, JumpTo, Separators, ForceParagraph,
	/// CancelNextParagraph and EmbeddedUnicode. &lt;FullName Language="es"&gt;...&lt;/FullName&gt; elements give the full name
	/// in other interface languages; MultipleEntries="true" marks a dictionary with several entries under one headword.
	/// </summary>
	public class DatabaseInfo
	{
		public const string SettingsFileName = "DictionaryInfo.xml";
		/// <summary>Domains per kind: callers scan columns 0 to 500</summary>
		private const int maxDomains = 501;

		public string Name { get; set; } = "";
		public string FullName { get; private set; } = "";
		/// <summary>The full name per interface language (language id, name)</summary>
		public Dictionary<string, string> FullNameLocalizations { get; private set; } = new Dictionary<string, string>();
		/// <summary>Several entries may share one headword (told apart by their order)</summary>
		public bool MultipleEntries { get; private set; }
		/// <summary>Language of the entries shown when none is chosen in the window's View menu</summary>
		public string Language { get; private set; } = "en";
		public ScrText ScrText { get; private set; }
		/// <summary>The data file, relative to the project folder</summary>
		public string FileName { get; private set; }
		public string KeyMarker { get; private set; }
		/// <summary>Language of the headwords: hebrew, greek, syriac, english, spanish</summary>
		public string KeyLanguage { get; private set; }
		/// <summary>The source text the references point into (HEB, GRK, ...)</summary>
		public string ScriptureText { get; private set; }
		/// <summary>Space-separated markers of the reference fields</summary>
		public string ReferenceFields { get; private set; }
		public string[] LevelMarker { get; private set; } = new string[3];
		public string[] DomainMarker { get; private set; } = new string[2];
		public string[] FieldMarker { get; private set; } = new string[0];
		public string[] FieldLabel { get; private set; } = new string[0];
		public string[] FieldDescription { get; private set; } = new string[0];
		/// <summary>Windows language id of the field's text (1037 Hebrew, 1032 Greek, 1114 Syriac)</summary>
		public int[] FieldLanguageCode { get; private set; } = new int[0];
		public string[] FieldLanguageString { get; private set; } = new string[0];
		/// <summary>Font size of the field; 0 for the size of its language's font</summary>
		public int[] FieldFontSize { get; private set; } = new int[0];
		public string[] FieldPretext { get; private set; } = new string[0];
		public string[] FieldPostext { get; private set; } = new string[0];
		public string[] FieldIntrotext { get; private set; } = new string[0];
		/// <summary>Dictionary the field's words link to</summary>
		public string[] FieldJumpTo { get; private set; } = new string[0];
		public string[] FieldSeparators { get; private set; } = new string[0];
		public bool[] FieldParagraph { get; private set; } = new bool[0];
		public bool[] FieldForceParagraph { get; private set; } = new bool[0];
		public bool[] FieldCancelNextParagraph { get; private set; } = new bool[0];
		public bool[] FieldEmbeddedUnicode { get; private set; } = new bool[0];
		public string[] LevelIndent { get; private set; } = new string[3];
		public string[] LevelEncoding { get; private set; } = new string[3];
		/// <summary>Space-separated markers of the part-of-speech fields</summary>
		public string PartOfSpeechFields { get; private set; } = "";
		/// <summary>References are stored as codes (not as plain "GEN 1:1" text)</summary>
		public bool ReferencesEncoded { get; private set; }
		/// <summary>Coded references are numeric (BBBCCCVVV...)</summary>
		public bool ReferencesNumeric { get; private set; }
		/// <summary>"short long" pairs; callers scan slots 0 to 50 up to the first empty one</summary>
		public string[] Abbreviation { get; private set; } = new string[51];
		/// <summary>Interface languages of the entries; callers use slots 0 to 7</summary>
		public string[] SupportedLanguage { get; private set; } = new string[8];
		public Font StandardFont => SearchModule.gStandardFont;
		/// <summary>The font of the language (the standard font while no text of the language is installed and none is chosen)</summary>
		public Font HebrewFont => SearchModule.gHebrewFont ?? StandardFont;
		public Font GreekFont => SearchModule.gGreekFont ?? StandardFont;
		public Font SyriacFont => SearchModule.gSyriacFont ?? StandardFont;
		public bool Editable { get; set; }
		/// <summary>Folder the window writes the entry's illustrations to (null when none could be made)</summary>
		public string TempPath { get; set; }
		public int EntryCount { get; set; }
		public int FieldCount => FieldMarker.Length;
		public string CSS { get; private set; } = "";
		public string[,] DomainCode { get; } = new string[2, maxDomains];
		public string[,] DomainLabel { get; } = new string[2, maxDomains];
		public string[,] DomainDescription { get; } = new string[2, maxDomains];
		/// <summary>The entry shown in the dictionary window</summary>
		public int EntryIndex { get; set; } = -1;

		/// <summary>Reads the settings as LoadSettings(name) does; the entries are shown in the language that
		/// firstSupportedLanguage picks from SupportedLanguage.</summary>
		public bool LoadSettings(string name, Func<string[], string> firstSupportedLanguage)
		{
			bool loaded = LoadSettings(name);
			Language = firstSupportedLanguage(SupportedLanguage);
			return loaded;
		}

		/// <summary>Reads the settings of the installed dictionary of this name; false when it is not
		/// installed or has no settings.</summary>
		public bool LoadSettings(string name)
		{
			XElement info = ReadInfo(modSLT.FindDictionary(name));
			if (info == null)
				return false;

			Name = name;
			FullName = (string)info.Attribute("FullName") ?? ScrText.FullName;
			FullNameLocalizations = info.Elements("FullName").Where(f => f.Attribute("Language") != null)
				.GroupBy(f => (string)f.Attribute("Language")).ToDictionary(g => g.Key, g => g.First().Value);
			MultipleEntries = (bool?)info.Attribute("MultipleEntries") ?? false;
			FileName = (string)info.Attribute("FileName");
			KeyMarker = (string)info.Attribute("KeyMarker");
			KeyLanguage = (string)info.Attribute("KeyLanguage") ?? "";
			ScriptureText = (string)info.Attribute("ScriptureText") ?? "";
			ReferenceFields = (string)info.Attribute("ReferenceFields") ?? "";
			CSS = (string)info.Element("CSS") ?? "";
			LevelMarker = SpaceSeparated(info, "LevelMarker", 3);
			DomainMarker = SpaceSeparated(info, "DomainMarker", 2);
			var fields = info.Elements("Field").ToList();
			FieldMarker = fields.Select(f => (string)f.Attribute("Marker")).ToArray();
			FieldLabel = fields.Select(f => (string)f.Attribute("Label") ?? "").ToArray();
			FieldDescription = fields.Select(f => (string)f.Attribute("Description") ?? "").ToArray();
			FieldLanguageCode = fields.Select(f => (int?)f.Attribute("LanguageCode") ?? 0).ToArray();
			FieldLanguageString = fields.Select(f => (string)f.Attribute("LanguageString")).ToArray();
			FieldFontSize = fields.Select(f => (int?)f.Attribute("FontSize") ?? 0).ToArray();
			FieldPretext = fields.Select(f => (string)f.Attribute("Pretext")).ToArray();
			FieldPostext = fields.Select(f => (string)f.Attribute("Postext")).ToArray();
			FieldIntrotext = fields.Select(f => (string)f.Attribute("Introtext")).ToArray();
			FieldJumpTo = fields.Select(f => (string)f.Attribute("JumpTo")).ToArray();
			FieldSeparators = fields.Select(f => (string)f.Attribute("Separators") ?? "").ToArray();
			FieldParagraph = fields.Select(f => (bool?)f.Attribute("Paragraph") ?? false).ToArray();
			FieldForceParagraph = fields.Select(f => (bool?)f.Attribute("ForceParagraph") ?? false).ToArray();
			FieldCancelNextParagraph = fields.Select(f => (bool?)f.Attribute("CancelNextParagraph") ?? false).ToArray();
			FieldEmbeddedUnicode = fields.Select(f => (bool?)f.Attribute("EmbeddedUnicode") ?? false).ToArray();
			LevelIndent = SpaceSeparated(info, "LevelIndent", 3);
			LevelEncoding = SpaceSeparated(info, "LevelEncoding", 3);
			PartOfSpeechFields = (string)info.Attribute("PartOfSpeechFields") ?? "";
			ReferencesEncoded = (bool?)info.Attribute("ReferencesEncoded") ?? false;
			ReferencesNumeric = (bool?)info.Attribute("ReferencesNumeric") ?? false;
			SupportedLanguage = SpaceSeparated(info, "SupportedLanguage", 8);
			string[] abbreviations = info.Elements("Abbreviation").Select(a => a.Value).ToArray();
			Array.Resize(ref abbreviations, 51);
			Abbreviation = abbreviations;
			EntryIndex = -1;
			return !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(KeyMarker);
		}

		/// <summary>Fills the domain tables (per kind, in file order) from the settings</summary>
		public void LoadDomains()
		{
			XElement info = ReadInfo(ScrText);
			if (info == null)
				return;
			Array.Clear(DomainCode, 0, DomainCode.Length);
			Array.Clear(DomainLabel, 0, DomainLabel.Length);
			Array.Clear(DomainDescription, 0, DomainDescription.Length);
			var count = new int[2];
			foreach (XElement domain in info.Elements("Domain"))
			{
				int kind = (int?)domain.Attribute("Index") ?? 0;
				int c = count[kind]++;
				DomainCode[kind, c] = (string)domain.Attribute("Code");
				DomainLabel[kind, c] = (string)domain.Attribute("Label");
				DomainDescription[kind, c] = (string)domain.Attribute("Description");
			}
		}

		private XElement ReadInfo(ScrText dictionary)
		{
			if (dictionary == null || !File.Exists(Path.Combine(dictionary.Directory, SettingsFileName)))
				return null;
			ScrText = dictionary;
			return XElement.Load(Path.Combine(dictionary.Directory, SettingsFileName));
		}

		private static string[] SpaceSeparated(XElement info, string name, int count)
		{
			string[] markers = ((string)info.Attribute(name) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Array.Resize(ref markers, count);
			return markers;
		}
	}
}
