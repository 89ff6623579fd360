using System.Collections.Generic;
using System.Xml.Serialization;
using SIL.Scripture;

namespace Paratext.Data
{
	// Belongs to the project model (026 ParatextData), which lacks it so far; written here from the
	// callers in 003/017 and to be moved there.
	/// <summary>
	/// The books, in their order, that an index or a publication covers.
	/// </summary>
	public class CustomCanon
	{
		/// <summary>
		/// Book ids ("GEN", "EXO", ...) in canon order.
		/// </summary>
		[XmlElement("Book")]
		public List<string> Books = new List<string>();

		public CustomCanon()
		{
		}

		public CustomCanon(IEnumerable<string> bookIds)
		{
			Books.AddRange(bookIds);
		}

		[XmlIgnore]
		public BookSet BookSet
		{
			get { return new BookSet(Books); }
		}
	}

	/// <summary>
	/// Whether the program runs for one of its developers (then projects that are otherwise hidden
	/// are found too).
	/// </summary>
	public static class PADeveloper
	{
		public static bool IsDeveloper;

		public static void LogSupporterStatus()
		{
			System.Diagnostics.Trace.WriteLine("   Developer = " + IsDeveloper);
		}
	}
}
