namespace Paratext.Data
{
	public partial class ScrText
	{
		/// <summary>
		/// True when the book's text is kept in this study Bible additions project itself (edited as text), not
		/// shown from the base project with the additions.
		/// </summary>
		public bool IsEditableStudyBiblePart(int bookNum)
		{
			return Settings.IsStudyBibleAdditions && Settings.LocalBooksPresentSet.IsSelected(bookNum);
		}
	}
}
