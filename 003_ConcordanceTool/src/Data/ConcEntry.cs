using System.Xml.Serialization;

namespace ConcordanceTool.Data
{
	/// <summary>
	/// Stores an entry in a Scripture Concordance. ConcEntries are placed within a
	/// ConcTopic.
	/// </summary>
	[XmlRoot("ConcEntry")]
	public class ConcEntry
	{
		/// <summary>
		/// Marks an unset position or length.
		/// </summary>
		public const int None = -1;

		/// <summary>
		/// Index-based code reads the first three characters as the book and the next two groups of
		/// three as chapter and verse.
		/// </summary>
		[XmlElement("VerseRef")]
		public string VerseRef;

		/// <summary>
		/// -1 when nothing is selected.
		/// </summary>
		[XmlElement("SelStart")]
		public int SelStart = None;

		// length of selection, or None for no selection.
		[XmlElement("SelLen")]
		public int SelLen = None;

		/// <summary>
		/// Starts empty rather than null.
		/// </summary>
		[XmlElement("SelText")]
		public string SelText = "";

		/// <summary>
		/// CutStart and CutLen mark a range like the selection and use None when not set.
		/// </summary>
		[XmlElement("CutStart")]
		public int CutStart = None;
		[XmlElement("CutLen")]
		public int CutLen = None;

		[XmlElement("ManualCut")]
		public bool ManualCut = false;
		[XmlElement("CutQuality")]
		public double CutQuality = 0.0;
		[XmlElement("ForcedGloss")]
		public bool ForcedGloss = false;
		[XmlElement("ModelTopic")]
		public string ModelTopic = "";
		[XmlElement("VerseHash")]
		public string VerseHash = "";
	}
}
