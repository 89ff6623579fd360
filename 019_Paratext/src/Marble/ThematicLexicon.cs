using System.Collections.Generic;
using System.Xml.Serialization;

namespace Paratext.Marble
{
	/// <summary>An encyclopedia ("Thematic_Lexicon" XML file of research data): its entries</summary>
	[XmlRoot("Thematic_Lexicon")]
	public class Thematic_Lexicon
	{
		[XmlElement("ThemLex_Entry")]
		public List<Thematic_LexiconThemLex_Entry> Entries = new List<Thematic_LexiconThemLex_Entry>();
	}

	/// <summary>An encyclopedia article: its key ("collection:id"), title, sections, index and images</summary>
	public class Thematic_LexiconThemLex_Entry
	{
		[XmlAttribute]
		public string Key;

		[XmlElement]
		public string Title;

		[XmlArrayItem("Section")]
		public Thematic_LexiconThemLex_EntrySection[] Sections = new Thematic_LexiconThemLex_EntrySection[0];

		[XmlArrayItem("IndexItem")]
		public Thematic_LexiconThemLex_EntryIndexItem[] Index = new Thematic_LexiconThemLex_EntryIndexItem[0];

		[XmlArrayItem("BibleImage")]
		public List<MarbleImageData.BibleImage> BibleImages = new List<MarbleImageData.BibleImage>();
	}

	/// <summary>A section of an article: the kind of content ("reference..." for reference lists, "other", ...), heading and paragraphs (text with markup)</summary>
	public class Thematic_LexiconThemLex_EntrySection
	{
		[XmlAttribute]
		public string Content = "";

		[XmlElement]
		public string Heading = "";

		[XmlArrayItem("Paragraph")]
		public string[] Paragraphs = new string[0];
	}

	/// <summary>An item of an article's index</summary>
	public class Thematic_LexiconThemLex_EntryIndexItem
	{
	}
}
