namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Status of an upload job
	/// </summary>
	public enum DBLUploadJobStatus
	{
		/// <summary>
		/// The numeric values are explicit; keep them fixed if statuses are persisted.
		/// </summary>
		InProgress = 0,
		Completed = 1,
		Failed = 2
	}
}
