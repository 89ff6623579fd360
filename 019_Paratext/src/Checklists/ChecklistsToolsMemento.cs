using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using System.Xml.Serialization;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// Memento for the ChecklistsTool
	/// </summary>
	public class ChecklistsToolsMemento
	{
		/// <summary>
		/// Names of scripture text versions to be compared
		/// </summary>
		public List<string> ComparativeTextNames;

		/// <summary>
		/// Ids of scripture text versions to be compared.
		/// </summary>
		public List<HexId> ComparativeTextIds;

		/// <summary>
		/// If empty, defaults to entire scripture text. If not empty, defines the first verse in the range.
		/// </summary>
		public string FirstVerseRef;

		/// <summary>
		/// If empty, defaults to entire scripture text. If not empty, defines the last verse in the range. Unused if first verse is empty.
		/// </summary>
		public string LastVerseRef;

		/// <summary>
		/// Determines whether the referenced verse text is shown.
		/// </summary>
		public bool ShowVerseText;

		/// <summary>
		/// If true, matches are not shown, just inconsistencies.
		/// </summary>
		public bool HideMatches;

		/// <summary>
		/// Initialization values passed to the data sources.
		/// </summary>
		public SerializableDictionary<string, string> InitializationValueMap;
	}

	/// <summary>
	/// A row of the checklist, to be used with the internal code.
	/// </summary>
	public class CLRow
	{
		/// <summary>
		/// When only high scores are listed, rows are sorted by this value in ascending order and
		/// the first 100 are kept.
		/// </summary>
		public float Score;

		[XmlAttribute]
		public bool IsMatch;

		private VerseRef firstVref;
		[XmlIgnore]
		public VerseRef FirstRef
		{
			get
			{
				// The earliest reference is cached on first use and is not recomputed if cells
				// change later. If every cell reference is default, it stays default and is
				// searched again on each call.
				if (!firstVref.IsDefault)
					return firstVref;
				foreach (var cell in Cells)
				{
					if (cell.VerseRef.IsDefault)
						continue;
					if (firstVref.IsDefault || cell.VerseRef < firstVref)
						firstVref = cell.VerseRef;
				}
				return firstVref;
			}
		}

		/// <summary>
		/// For Debugging only, returns a string with a single sentence that contains the score colon and the string of all the cells.
		/// <para/>Example: 0.03 : ParatextTestSmall 1:1 Verse, ' admi '2_Chronicles 25:16 Verse, ' VList '
		/// </summary>
		public override string ToString()
		{
			return Score
				+ ":  "
				+ string.Join(" ", Cells.Select(cell => cell.ToString()));
		}

		public List<CLCell> Cells = new List<CLCell>();

		/// <summary>
		/// Not serialized, so a deserialized row always has true.
		/// </summary>
		[XmlIgnore]
		public bool IncludeEditLink = true;
	}

}
