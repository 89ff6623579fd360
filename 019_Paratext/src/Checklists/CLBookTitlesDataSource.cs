using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using NetLoc;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// This class is a datasource for book titles
	/// </summary>
	internal class CLBookTitlesDataSource : CLParagraphCellsDataSource
	{

		/*--------------------------------------------------------------------------------------
		 * Constructors
		 *------------------------------------------------------------------------------------*/
		#region CLBookTitlesDataSource Constructor
		/// <summary>
		/// Initializes a new instances of the <see cref="CLBookTitlesDataSource"/> class
		/// </summary>
		/// <param name="scrText">The ScrText associated with this data source</param>
		/// <param name="checklistType">The checklist type</param>
		/// ------------------------------------------------------------------------------------
		internal CLBookTitlesDataSource(ScrText scrText, ChecklistType checklistType) : base(scrText, checklistType)
		{
		}
		#endregion

		/// <summary>
		/// Return the book title markers
		/// </summary>
		/// <returns></returns>
		protected override HashSet<string> GetDesiredMarkers(int bookNum)
		{
			// Title paragraphs are those the book's stylesheet types as titles.
			return new HashSet<string>(scrText.ScrStylesheet(bookNum).Tags.Where(tag => tag.TextType == ScrTextType.Title &&
				tag.StyleType == ScrStyleType.Paragraph).Select(tag => tag.Marker));
		}

		/// <summary>
		/// Override base implementation so that if we found no Book Titles in Book, at least create a cell that
		/// says "No Book Title Present".
		/// </summary>
		protected override void GetCellsForBook(List<CLCell> cells, VerseRef vref, VerseRef startRef, VerseRef endRef)
		{
			// The count before the base call shows whether the base added any cell for this book.
			int lastIndex = cells.Count;
			base.GetCellsForBook(cells, vref, startRef, endRef);
			if (lastIndex == cells.Count)
			{
				// If we found nothing for this book, add a cell that says no book title
				CLCell comboCell = new CLCell(new VerseRef(vref.BookNum, 1, 0, vref.Versification),
					scrText.Name, scrText.GetJoinedText(vref.BookNum).Settings.LanguageID.Id);
				comboCell.Paragraphs.Add(new CLParagraph());
				// The placeholder holds text, so it passes the content test in
				// HasSameParagraphStructure. Two projects that both lack a title can therefore
				// match and be hidden.
				CLText cellText = new CLText("***" + Localizer.Str("CLParagraphCellsDataSource_3",
					"No Book Title Present") + "***");
				comboCell.Paragraphs[0].Items.Add(cellText);
				cells.Add(comboCell);
			}
		}

		/// <summary>
		/// A book title row can be considered identical if all its paragraphs have the same markers.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="otherSources"></param>
		/// <returns>true if the left and right have the same marker</returns>
		protected override bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			// In the Book Title Checklist, we want to hide when all paragraphs have the same markers.
			return HasSameParagraphStructure(row, matchAllParagraphs: true);
		}
	}
}
