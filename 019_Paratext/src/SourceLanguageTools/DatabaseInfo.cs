using System;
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
	///   &lt;Field Marker="\gls" Label="Gloss" Description="English gloss" /&gt;
	///   &lt;Domain Index="0" Code="001" Label="Objects" Description="..." /&gt;
	/// &lt;/DictionaryInfo&gt;
	/// </code>
	/// LevelMarker holds up to three sense-level markers, DomainMarker the markers of the two domain kinds.
	/// </summary>
	public class DatabaseInfo
	{
		public const string SettingsFileName = "DictionaryInfo.xml";
		/// <summary>Domains per kind: callers scan columns 0 to 500</summary>
		private const int maxDomains = 501;

		public string Name { get; set; } = "";
		public string FullName { get; private set; } = "";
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
		public int FieldCount => FieldMarker.Length;
		public string CSS { get; private set; } = "";
		public string[,] DomainCode { get; } = new string[2, maxDomains];
		public string[,] DomainLabel { get; } = new string[2, maxDomains];
		public string[,] DomainDescription { get; } = new string[2, maxDomains];
		/// <summary>The entry shown in the dictionary window</summary>
		public int EntryIndex { get; set; } = -1;

		/// <summary>Reads the settings of the installed dictionary of this name; false when it is not
		/// installed or has no settings.</summary>
		public bool LoadSettings(string name)
		{
			XElement info = ReadInfo(modSLT.FindDictionary(name));
			if (info == null)
				return false;

			Name = name;
			FullName = (string)info.Attribute("FullName") ?? ScrText.FullName;
			FileName = (string)info.Attribute("FileName");
			KeyMarker = (string)info.Attribute("KeyMarker");
			KeyLanguage = (string)info.Attribute("KeyLanguage") ?? "";
			ScriptureText = (string)info.Attribute("ScriptureText") ?? "";
			ReferenceFields = (string)info.Attribute("ReferenceFields") ?? "";
			CSS = (string)info.Element("CSS") ?? "";
			LevelMarker = Markers(info, "LevelMarker", 3);
			DomainMarker = Markers(info, "DomainMarker", 2);
			var fields = info.Elements("Field").ToList();
			FieldMarker = fields.Select(f => (string)f.Attribute("Marker")).ToArray();
			FieldLabel = fields.Select(f => (string)f.Attribute("Label") ?? "").ToArray();
			FieldDescription = fields.Select(f => (string)f.Attribute("Description") ?? "").ToArray();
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

		private static string[] Markers(XElement info, string name, int count)
		{
			string[] markers = ((string)info.Attribute(name) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Array.Resize(ref markers, count);
			return markers;
		}
	}
}
