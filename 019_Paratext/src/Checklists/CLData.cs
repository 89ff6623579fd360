using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Paratext.Data;

namespace Paratext.Checklists
{
	/// <summary>
	/// A checklist: its type, the texts compared (the first is the base text) and the rows built for them. The view
	/// shows it through ToXml and the checklist style sheet.
	/// </summary>
	[XmlRoot("Checklist")]
	public class CLData
	{
		[XmlIgnore]
		public ChecklistType CheckListType;

		[XmlIgnore]
		public List<ScrText> ScrTexts;

		[XmlAttribute("title")]
		public string Title;

		/// <summary>The width of each column, in percent</summary>
		[XmlAttribute("columnWidth")]
		public int ColumnWidth;

		/// <summary>Rows left out because all their cells matched</summary>
		[XmlAttribute("excludedCount")]
		public int ExcludedCount;

		/// <summary>True when the texts' differences are not to be marked (every row counts as a match)</summary>
		[XmlIgnore]
		public bool NoDifferenceHighlighting;

		[XmlIgnore]
		public string HelpText;

		/// <summary>True when the names of the texts are written above the rows (printed and saved copies)</summary>
		[XmlAttribute("addHeader")]
		public bool AddHeader;

		[XmlArray("ScrTextNames"), XmlArrayItem("Name")]
		public List<string> ScrTextNames;

		[XmlArray("Rows"), XmlArrayItem("Row")]
		public List<CLRow> Rows = new List<CLRow>();

		public CLData()
		{
		}

		public CLData(ChecklistType checklistType, IEnumerable<ScrText> scrTexts, string title)
		{
			CheckListType = checklistType;
			ScrTexts = scrTexts.ToList();
			Title = title;
		}

		/// <summary>The checklist as XML (what the view transforms into HTML)</summary>
		public string ToXml()
		{
			var serializer = new XmlSerializer(typeof(CLData));
			var sb = new StringBuilder();
			using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
				serializer.Serialize(writer, this);
			return sb.ToString();
		}
	}
}
