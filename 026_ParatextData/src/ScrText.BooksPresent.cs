using SIL.Scripture;

namespace Paratext.Data
{
	public partial class ScrText
	{
		/// <summary>
		/// Sets the books present; null recounts them. The set is always read from the book files
		/// on disk (ProjectSettings.BooksPresentSet), so only those listening are told.
		/// </summary>
		public void SetBooksPresent(BookSet books)
		{
			ScrTextCollection.OnScrTextBooksPresentChanged(this);
		}
	}
}
