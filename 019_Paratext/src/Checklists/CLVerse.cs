using System.Xml.Serialization;

namespace Paratext.Checklists
{
	/// <summary>
	/// A verse number within a cell's paragraph; the view links it to the verse.
	/// </summary>
	public class CLVerse : CLParagraphContents
	{
		[XmlAttribute("reference")]
		public string Reference;

		[XmlAttribute("number")]
		public string Number;

		/// <summary>True when text came before the verse number in its paragraph</summary>
		[XmlAttribute("afterText")]
		public bool AfterText;

		public CLVerse()
		{
		}

		public CLVerse(string scrTextName, string book, string chapter, string verse, bool textFound)
		{
			Reference = book + " " + chapter + ":" + verse;
			Number = verse;
			AfterText = textFound;
		}

		public override string ToString() => "(" + Number + ") ";
	}
}
