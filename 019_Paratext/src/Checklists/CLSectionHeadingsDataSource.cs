using System.Collections.Generic;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// This class is a datasource for section headings
	/// </summary>
	internal class CLSectionHeadingsDataSource : CLParagraphCellsDataSource
	{
		#region CLSectionHeadingsDataSource Constructor
		/// <summary>
		/// Initializes a new instances of the <see cref="CLSectionHeadingsDataSource"/> class
		/// </summary>
		/// <param name="scrText">The ScrText associated with this data source</param>
		/// <param name="checklistType">The checklist type</param>
		/// ------------------------------------------------------------------------------------
		internal CLSectionHeadingsDataSource(ScrText scrText, ChecklistType checklistType) : base(scrText, checklistType)
		{
		}
		#endregion

		/// <summary>
		/// Return the section heading markers
		/// </summary>
		/// <returns></returns>
		protected override HashSet<string> GetDesiredMarkers(int bookNum)
		{
			// These are the stylesheet's section-type paragraph markers for this book.
			return HeadingMarkers(bookNum);
		}

		/// <summary>
		/// A section heading row can be considered identical if they both have section headings.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="otherSources"></param>
		/// <returns>true if the left and right have the same marker</returns>
		protected override bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			// Heading text is not compared. Rows whose first paragraphs share a marker and all
			// have text are hidden even when the wording differs.
			return HasSameParagraphStructure(row, matchAllParagraphs: false);
		}
	}
}
