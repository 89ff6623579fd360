using Paratext.Data.Feedback;

namespace Paratext.Base.Feedback
{
	/// <summary>
	/// Where the feedback of the main program and its helper programs (problem reports, forced shut down) goes.
	/// </summary>
	public class ParatextTrackerManager : TrackerDetailsManager
	{
		public override string ProjectIdForFeedbackType(FeedbackType feedbackType)
		{
			return "PT";
		}

		public override string SupportEmailAddress
		{
			get { return "support@localhost"; }
		}
	}
}
