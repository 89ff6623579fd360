// Stand-in for the outside writing-system library: a writing system (language tag, script direction, font, sort order,
// characters, punctuation pairs and quotation marks) and its settings file, written and read as LDML-shaped XML.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SIL.WritingSystems
{
	public class WritingSystemDefinition
	{
		private CollationDefinition defaultCollation;

		public WritingSystemDefinition(string languageTag)
		{
			LanguageTag = languageTag ?? throw new ArgumentNullException(nameof(languageTag));
		}

		/// <summary>The IETF language tag, e.g. "en" or "hi-Latn-IN"</summary>
		public string LanguageTag { get; set; }

		public string Id => LanguageTag;

		public bool RightToLeftScript { get; set; }

		public FontDefinition DefaultFont { get; set; }

		public float DefaultFontSize { get; set; }

		/// <summary>Type of the collation used by default</summary>
		public string DefaultCollationType { get; set; } = "standard";

		/// <summary>The collation of DefaultCollationType (null if none is set)</summary>
		public CollationDefinition DefaultCollation
		{
			get => defaultCollation;
			set
			{
				defaultCollation = value;
				if (value != null)
					DefaultCollationType = value.Type;
			}
		}

		public CharacterSetCollection CharacterSets { get; } = new CharacterSetCollection();

		public Collection<MatchedPair> MatchedPairs { get; } = new Collection<MatchedPair>();

		public Collection<QuotationMark> QuotationMarks { get; } = new Collection<QuotationMark>();

		public QuotationParagraphContinueType QuotationParagraphContinueType { get; set; }

		public KeyboardDefinitionCollection KnownKeyboards { get; } = new KeyboardDefinitionCollection();

		#region Settings file
		/// <summary>Writes the writing system to its settings file</summary>
		public void Save(string path)
		{
			ToXml().Save(path);
		}

		/// <summary>Reads a writing system from a settings file written by Save</summary>
		public static WritingSystemDefinition Load(string path)
		{
			return FromXml(XDocument.Load(path));
		}

		private XDocument ToXml()
		{
			// This stub writes each exemplar character in its own c element and puts the font
			// directly under ldml. LDML written by the library holds each set as one bracketed
			// UnicodeSet string and keeps font settings in a SIL extension under special.
			var root = new XElement("ldml",
				new XElement("identity", new XElement("language", new XAttribute("type", LanguageTag))),
				new XElement("layout", new XElement("orientation",
					new XElement("characterOrder", RightToLeftScript ? "right-to-left" : "left-to-right"))),
				new XElement("characters", CharacterSets.Select(set => new XElement("exemplarCharacters",
					new XAttribute("type", set.Type), set.Characters.Select(c => new XElement("c", c))))),
				new XElement("delimiters",
					MatchedPairs.Select(p => new XElement("matchedPair", new XAttribute("open", p.Open),
						new XAttribute("close", p.Close), new XAttribute("paraClose", p.ParagraphClose))),
					QuotationMarks.Select(q => new XElement("quotationMark", new XAttribute("open", q.Open),
						new XAttribute("close", q.Close), new XAttribute("continue", q.Continue),
						new XAttribute("level", q.Level), new XAttribute("type", q.Type))),
					new XElement("quotationContinue", new XAttribute("type", QuotationParagraphContinueType))),
				new XElement("collations", new XAttribute("defaultType", DefaultCollationType)));
			if (DefaultCollation is IcuRulesCollationDefinition icu)
				root.Element("collations").Add(new XElement("collation", new XAttribute("type", icu.Type),
					new XAttribute("kind", "icu"), icu.IcuRules));
			else if (DefaultCollation is SimpleRulesCollationDefinition simple)
				root.Element("collations").Add(new XElement("collation", new XAttribute("type", simple.Type),
					new XAttribute("kind", "simple"), simple.SimpleRules));
			if (DefaultFont != null)
				root.Add(new XElement("font", new XAttribute("name", DefaultFont.Name ?? ""),
					new XAttribute("features", DefaultFont.Features ?? ""), new XAttribute("lang", DefaultFont.Language ?? ""),
					new XAttribute("size", DefaultFontSize.ToString(CultureInfo.InvariantCulture))));
			return new XDocument(root);
		}

		private static WritingSystemDefinition FromXml(XDocument doc)
		{
			XElement root = doc.Root;
			var ws = new WritingSystemDefinition((string)root.Element("identity")?.Element("language")?.Attribute("type") ?? "");
			ws.RightToLeftScript = (string)root.Element("layout")?.Element("orientation")?.Element("characterOrder") == "right-to-left";
			foreach (XElement setElem in root.Element("characters")?.Elements("exemplarCharacters") ?? Enumerable.Empty<XElement>())
			{
				var set = new CharacterSetDefinition((string)setElem.Attribute("type"));
				foreach (XElement c in setElem.Elements("c"))
					set.Characters.Add(c.Value);
				ws.CharacterSets.Add(set);
			}
			XElement delimiters = root.Element("delimiters");
			foreach (XElement p in delimiters?.Elements("matchedPair") ?? Enumerable.Empty<XElement>())
				ws.MatchedPairs.Add(new MatchedPair((string)p.Attribute("open"), (string)p.Attribute("close"), (bool)p.Attribute("paraClose")));
			foreach (XElement q in delimiters?.Elements("quotationMark") ?? Enumerable.Empty<XElement>())
				ws.QuotationMarks.Add(new QuotationMark((string)q.Attribute("open"), (string)q.Attribute("close"),
					(string)q.Attribute("continue"), (int)q.Attribute("level"),
					(QuotationMarkingSystemType)Enum.Parse(typeof(QuotationMarkingSystemType), (string)q.Attribute("type"))));
			string continueType = (string)delimiters?.Element("quotationContinue")?.Attribute("type");
			if (continueType != null)
				ws.QuotationParagraphContinueType = (QuotationParagraphContinueType)Enum.Parse(typeof(QuotationParagraphContinueType), continueType);
			XElement collations = root.Element("collations");
			ws.DefaultCollationType = (string)collations?.Attribute("defaultType") ?? "standard";
			XElement collation = collations?.Elements("collation").FirstOrDefault(c => (string)c.Attribute("type") == ws.DefaultCollationType);
			if ((string)collation?.Attribute("kind") == "icu")
				ws.DefaultCollation = new IcuRulesCollationDefinition(ws.DefaultCollationType) { IcuRules = collation.Value };
			else if ((string)collation?.Attribute("kind") == "simple")
				ws.DefaultCollation = new SimpleRulesCollationDefinition(ws.DefaultCollationType) { SimpleRules = collation.Value };
			XElement font = root.Element("font");
			if (font != null)
			{
				ws.DefaultFont = new FontDefinition((string)font.Attribute("name"))
				{
					Features = (string)font.Attribute("features"),
					Language = (string)font.Attribute("lang")
				};
				ws.DefaultFontSize = float.Parse((string)font.Attribute("size"), CultureInfo.InvariantCulture);
			}
			return ws;
		}
		#endregion
	}
}
