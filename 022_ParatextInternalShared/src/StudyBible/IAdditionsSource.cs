using System.Collections.Generic;
using Paratext.Data.StudyBible;

namespace Paratext.InternalShared.StudyBible
{
	/// <summary>
	/// Implements a potential source of "added" content to the Scripture Text,
	/// which for now only comes from Study Bible Additions
	/// </summary>
	public interface IAdditionsSource
	{
		/// <summary>
		/// Gets any Study Bible Additions modifying scripture text within the given book
		/// </summary>
		/// <param name="textName">The translation short name</param>
		/// <param name="booknum">The book number to return the additions for</param>
		/// <returns>Existing Study Bible Additions in the given book</returns>
		IEnumerable<UsfmModify> GetAdditions(string textName, int booknum);
	}
}
