namespace Paratext.Data
{
	/// <summary>
	/// State of a file download (see RESTClient.GetFile). Callers name each state in several ways;
	/// the names of one state share its value.
	/// </summary>
	public enum DLStatus
	{
		/// <summary>No download has been started</summary>
		NotStarted,
		NoDownloadInProgress = NotStarted,

		/// <summary>A download is under way</summary>
		Started,
		DownloadInProgress = Started,
		busy = Started,

		/// <summary>The download finished and the file is on disk</summary>
		Cached,
		DownloadComplete = Cached,

		/// <summary>The download failed or was cancelled</summary>
		Failed,
		Error = Failed,
		DownloadError = Failed,
	}
}
