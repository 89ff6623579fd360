using System.Collections.Generic;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>The status of a book at a stage: for each chapter (chapter 1 first) the id of the repository revision
	/// at which the stage was done for it ("" when it was not).</summary>
	public class StageBookStatus
	{
		public StageBookStatus(int bookNum)
		{
			BookNum = bookNum;
		}

		public int BookNum { get; }
		public List<string> ChapterStatus { get; } = new List<string>();
	}
}
