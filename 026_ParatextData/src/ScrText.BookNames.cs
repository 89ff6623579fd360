namespace Paratext.Data
{
	/// <summary>
	/// The names of the books of a project (read from its BookNames.xml when first asked for).
	/// </summary>
	public partial class ScrText
	{
		private BookNames bookNames;

		public BookNames BookNames
		{
			get { return bookNames ?? (bookNames = new BookNames(this)); }
		}
	}
}
