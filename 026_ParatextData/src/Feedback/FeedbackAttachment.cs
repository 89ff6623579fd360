namespace Paratext.Data.Feedback
{
	/// <summary>
	/// A file sent with a feedback report.
	/// </summary>
	public class FeedbackAttachment
	{
		public FeedbackAttachment(string fileName, byte[] data)
		{
			FileName = fileName;
			Data = data;
		}

		public string FileName { get; }

		public byte[] Data { get; }
	}
}
