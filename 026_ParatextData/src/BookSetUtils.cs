using SIL.Scripture;

namespace Paratext.Data
{
	public static class BookSetUtils
	{
		/// <summary>A new set of the books of both sets</summary>
		public static BookSet Union(BookSet first, BookSet second)
		{
			var union = new BookSet();
			union.Add(first);
			union.Add(second);
			return union;
		}
	}
}
