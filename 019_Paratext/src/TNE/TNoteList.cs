using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Paratext.Data;

namespace Paratext.TNE
{
	/// <summary>
	/// Represents a list of Scripture and General notes.
	/// </summary>
	[XmlRoot("ScriptureNotes")]
	public class TNENoteList
	{
		#region Member Variables

		/// <summary>
		/// Each note is written as a repeated Note element directly under ScriptureNotes, with no
		/// wrapping list element.
		/// </summary>
		[XmlElement("Note")]
		public List<TNENote> Notes;

		#endregion
	}

	/// <summary>
	/// Represents a the structure of a Scripture or General note.
	/// </summary>
	public class TNENote
	{
		#region Member Variables

		/// <summary>
		/// Every field stays a raw string, dates and references included, so no format is checked
		/// when the XML is read.
		/// </summary>
		public string Type { get; set; }

		public string Status { get; set; }

		public string Category1 { get; set; }

		public string Category2 { get; set; }

		public string Category3 { get; set; }

		public string CreatedBy { get; set; }

		public string CreationDate { get; set; }

		public string ModificationDate { get; set; }

		public string Project { get; set; }

		public string References { get; set; }

		public string Language { get; set; }

		/// <summary>
		/// Keeps the Contents element as raw XML, so its inner markup is preserved without being
		/// given a fixed structure.
		/// </summary>
		[XmlAnyElement("Contents")]
		public XmlElement Contents { get; set; }

		#endregion
	}
}
