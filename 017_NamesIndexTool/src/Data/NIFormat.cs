using System;
using System.Linq;
using System.Drawing;
using CBUtilities;
using System.Xml.Serialization;

namespace NamesIndexTool.Data
{
	/// <summary>
	/// Saves format information
	/// </summary>
	public class NIFormat : ICloneable
	{
		#region XmlText class members for settings

		/// <summary>
		/// Font to card which index entries are being displayed in the app.
		/// </summary>
		public string PrintedFontName = "Arial";

		/// <summary>
		/// Font size for printed/card which entries are being displayed in the app.
		/// </summary>
		public float PrintedFontSize = 8;

		/// <summary>
		/// Font name for entries in UI.
		/// </summary>
		public string DisplayFontName = "Arial";

		/// <summary>
		/// Font size for entries in UI.
		/// </summary>
		public float DisplayFontSize = 8;

		/// <summary>
		/// How to format chapter and verse in display
		/// </summary>
		public CBUtilities.ReferenceBookFormat ReferenceBookFormat;

		/// <summary>
		/// Divider between Chapter and verse.
		/// </summary>
		public string ChapterVerseDivider = ":";

		/// <summary>
		/// String to prefix multiplier with multiple occurences - like x3.
		/// </summary>
		public string MultiplierPrefix = "x";

		/// <summary>
		/// String to put after multiplier with multiple occurrences.
		/// </summary>
		public string MultiplierSuffix = "";

		/// <summary>
		/// How to group the NI entries
		/// </summary>
		public GroupingStyle GroupingStyle;

		/// <summary>
		/// Whether we should repeat book names in a single book or not.
		/// </summary>
		public bool RepeatBookNames = true;

		/// <summary>
		/// Should export include descriptions?
		/// </summary>
		public bool ExportIncludeDescriptions = true;

		/// <summary>
		/// Should export include "See" entries?
		/// </summary>
		public bool ExportIncludeSees = true;

		/// <summary>
		/// Whether we show occurrence multiples like "x3" for three occurrences or not in the viewer.
		/// </summary>
		public bool ShowMultiplier = false;

		/// <summary>
		/// Should chapter be bold in export?
		/// </summary>
		public bool ChapterBold = false;

		/// <summary>
		/// Should chapter number be repeated in export whenever a new verse from a chapter appears?
		/// </summary>
		public bool RepeatChapterNumber = false;

		/// <summary>
		/// Should there be letter groupings in the index output?
		/// </summary>
		public bool ExportIndexLetters;

		/// <summary>
		/// When exporting, should the description be on the lines following the name?
		/// </summary>
		public bool ExportDescNextLine;

		/// <summary>
		/// When exporting and the description is on the lines following the name, should they be indented?
		/// </summary>
		public bool ExportDescIndent;

		/// <summary>
		/// When exporting, should the description be italicized?
		/// </summary>
		public bool ExportDescItalics;

		/// <summary>
		/// The brackets to surround the text between the names and their descriptions the description is on the same line as the name.
		/// 0=none, 1=round (), 2=square []
		/// </summary>
		public int ExportDescBracketsStyle;

		/// <summary>
		/// Should export put see also entries on following lines?
		/// </summary>
		public bool ExportSeesNextLine;

		/// <summary>
		/// Which style to save the names out to export - 0=Optional after a comma or 1=In parentheses.
		/// </summary>
		public int ExportNameStyle;

		/// <summary>
		/// Should we remove optional numbers from a name if a description is exported?
		/// </summary>
		public bool ExportRemoveNumIfDesc;
		#endregion

		#region Properties
		#region NOT XmlText class members for settings
		/// <summary>
		/// Retrieves the display font using our name and size.
		/// </summary>
		[XmlIgnore]
		public Font DisplayFont
		{
			// Each get builds a new Font, and the caller owns it and must dispose it.
			get
			{
				return new Font(this.DisplayFontName, this.DisplayFontSize);
			}
		}

		/// <summary>
		/// Retrieves the printed font using our name and size.
		/// </summary>
		[XmlIgnore]
		public Font PrintedFont
		{
			get
			{
				return new Font(PrintedFontName, PrintedFontSize);
			}
		}

		/// <summary>
		/// Retrieves the printed chapter font using our name and size.
		/// </summary>
		[XmlIgnore]
		public Font PrintedChapterFont
		{
			get
			{
				return new Font(PrintedFont, FontStyle.Bold);
			}
		}
		#endregion
		#endregion

		#region IClonable Members

		/// <summary>
		/// This is a shallow copy. Every field is a value type or a string, so the clone shares no
		/// mutable state with the original.
		/// </summary>
		public Object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion
	}
}
