using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Checklists
{
	/// <summary>
	/// A paragraph is a collection of text items that are displayed as a single paragraph.
	/// </summary>
	public class CLParagraph
	{
		[XmlAttribute("marker")]
		public string Marker;

		/// <summary>
		/// Items are kept in token order. ToString and DebugString join them with single spaces.
		/// </summary>
		public List<CLParagraphContents> Items = new List<CLParagraphContents>();

		public string DebugString => string.Join(" ", Items.Select(item => item.DebugString));

		/// <summary>
		/// Presently used only for creating error messages (e.g. "Could not match versification"),
		/// rendered as one string to be included as text in a CLCell (the row in a CLTable)
		/// </summary>
		public override string ToString() => string.Join(" ", Items.Select(item => item.ToString()));
	}
}
