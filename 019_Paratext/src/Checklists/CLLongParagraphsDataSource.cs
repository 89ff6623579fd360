using System.Collections.Generic;
using Paratext.Data;
using Paratext.SubsystemInterfaces;

namespace Paratext.Checklists
{
	#region CLLongParagraphsDataSource class
	/// --------------------------------------------------------------------------------------------
	/// <summary>
	/// This class is used to get the longest paragraphs
	/// </summary>
	/// --------------------------------------------------------------------------------------------
	internal class CLLongParagraphsDataSource : CLParagraphCellsDataSource
	{
		#region Constructors
		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor for the data source for the given scripture text.
		/// </summary>
		/// <param name="scrText">The Scripture Text instance.</param>
		/// --------------------------------------------------------------------------------------------
		internal CLLongParagraphsDataSource(ScrText scrText, ChecklistType checklistType) :
			base(scrText, checklistType)
		{
		}
#endregion

		#region Overrides
		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Get the High Scores value.
		/// </summary>
		/// --------------------------------------------------------------------------------------------
		protected override bool HighScoresOnly
		{
			// Only the top-scoring rows are kept, and SetRowScore gives the longest paragraphs the
			// highest score.
			get { return true; }
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the markers of the desired tokens for a particular book. For this check, all tokens
		/// except for headings and section headings are desired.
		/// </summary>
		/// <param name="bookNum">The book number</param>
		/// <returns>Set of markers</returns>
		/// --------------------------------------------------------------------------------------------
		protected override HashSet<string> GetDesiredMarkers(int bookNum)
		{
			return NonHeadingParagraphMarkers(bookNum);
		}

		/// <inheritdoc/>
		protected override bool AddContentToCurrentCell(List<CLCell> cells, CLCell cellValue)
		{
			// Returning false keeps each paragraph in its own cell.
			return false;
		}

		/// <inheritdoc/>
		protected override void SetRowScore(CLRow row)
		{
			int length = row.Cells[0].CalculateTextLength();

			// Set row score to be inversely proportional to paragraph length
			row.Score = length > 0 ? 1f / length : 1;
		}
		#endregion
	}
	#endregion
}
