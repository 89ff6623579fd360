namespace Paratext.Data.Checking
{
	/// <summary>
	/// Result of one check on one book: how many errors (and denied errors) it found, and the hash of the
	/// book's text it ran on (so a changed book shows the check must run again).
	/// </summary>
	public class CheckingStatus
	{
		public CheckingStatus(string bookId, string checkName, string md5, int errorCount, int deniedErrorCount)
		{
			BookId = bookId;
			CheckName = checkName;
			MD5 = md5;
			ErrorCount = errorCount;
			DeniedErrorCount = deniedErrorCount;
		}

		public string BookId { get; }

		public string CheckName { get; }

		public string MD5 { get; }

		public int ErrorCount { get; }

		public int DeniedErrorCount { get; }
	}
}
