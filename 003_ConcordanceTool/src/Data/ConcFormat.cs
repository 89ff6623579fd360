/*
 * Holds the concordance layout and export settings as public fields that XmlSerializer writes and
 * reads. It also derives values that are not stored: the width left for cut text and the Font
 * objects built from the font names and sizes. Clone gives a copy for editing.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Xml.Serialization;

namespace ConcordanceTool.Data
{
	public class ConcFormat : ICloneable
	{
		/// <summary>
		/// Width left for the cut text after the reference column, less a small margin: with
		/// ColumnWidth 144 and ReferenceWidth 0 this is 144 * 0.98 - 1 = 140.12.
		/// </summary>
		[XmlIgnore]
		public double CutStringWidth
		{
			get
			{
				return (ColumnWidth - ReferenceWidth) * 0.98 - 1;
			}
		}

		#region Miscellaneous Formatting Properties

		// Clone method is needed when the object is copied for editing.
		public object Clone()
		{
			// MemberwiseClone is shallow: value fields are copied, while reference-typed fields
			// point to the same objects as the original.
			return this.MemberwiseClone();
		}

		// Font Properties
		public string EntryFontName = "Arial";
		public float EntryFontSize = 8.0f;
		public string DisplayFontName = "Arial";
		public float DisplayFontSize = 8.0f;

		/// <summary>
		/// Each get builds a new Font; only the name and size fields are serialized.
		/// </summary>
		[XmlIgnore]
		public Font DisplayFont
		{
			get
			{
				return new Font(DisplayFontName, DisplayFontSize);
			}
		}

		[XmlIgnore]
		public Font EntryContextFont
		{
			get
			{
				return new Font(EntryFontName, EntryFontSize);
			}
		}

		// Chapter Properties
		public bool ChapterBold = false;

		[XmlIgnore]
		public Font ChapterFont
		{
			get
			{
				if (ChapterBold)
					return new Font(EntryFontName, EntryFontSize, FontStyle.Bold);
				else
					return new Font(EntryFontName, EntryFontSize, FontStyle.Regular);
			}
		}

		// Selection Phrase Properties
		public SelectionStyles SelectionStyle = SelectionStyles.Bold;

		[XmlIgnore]
		public Font EntrySelectionFont
		{
			get
			{
				switch (SelectionStyle)
				{
					case SelectionStyles.Bold:
						return new Font(EntryFontName, EntryFontSize, FontStyle.Bold);
					case SelectionStyles.Italic:
						return new Font(EntryFontName, EntryFontSize, FontStyle.Italic);
					case SelectionStyles.Plain:
						return new Font(EntryFontName, EntryFontSize, FontStyle.Regular);
				}
				// Reached only for a SelectionStyle value other than Bold, Italic or Plain.
				throw (new ArgumentException("Invalid style"));
			}
		}

		// Other Properties
		public string ChapterVerseDivider = ":";

		public double ColumnWidth = 144;		// Points

		public bool RepeatBookNames = true;

		public bool Finalized = false;

		public bool ExportIndexLetters = true;

		#endregion

		#region Export Properties

		public bool ExportIncludeDescriptions = true;

		public bool ExportDescNextLine = false;

		public bool ExportDescIndent = false;

		public bool ExportDescItalics = false;

		public bool ExportRemoveNumIfDesc = false;

		public int ExportDescBracketsStyle = 0;

		public bool ExportIncludeSees = true;

		public bool ExportSeesNextLine = false;

		#endregion

		#region Reference Formatting Properties

		public double ReferenceWidth = 0;
		public double BookChapterWidth = 0;
		public CBUtilities.ReferenceBookFormat ReferenceBookFormat;

		#endregion
	}
}
