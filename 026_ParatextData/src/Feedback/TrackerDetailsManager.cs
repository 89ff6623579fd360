namespace Paratext.Data.Feedback
{
	/// <summary>
	/// Tells where the feedback of one program goes: the tracker project for each kind of feedback,
	/// and the support address to write to when a report can't be sent.
	/// </summary>
	public abstract class TrackerDetailsManager
	{
		/// <summary>Tracker project that receives feedback of the given kind</summary>
		public abstract string ProjectIdForFeedbackType(FeedbackType feedbackType);

		/// <summary>Address users send a report to by hand when it can't be sent</summary>
		public abstract string SupportEmailAddress { get; }
	}
}
