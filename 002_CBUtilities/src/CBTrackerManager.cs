using Paratext.Data.Feedback;

namespace CBUtilities
{
	/// <summary>
	/// Where the feedback of the Concordance Builder and the Names Index Tool goes.
	/// </summary>
	public class CBTrackerManager : TrackerDetailsManager
	{
		public override string ProjectIdForFeedbackType(FeedbackType feedbackType)
		{
			return CBGlobal.IsNamesIndexBuilder ? "NIB" : "CB";
		}

		public override string SupportEmailAddress
		{
			get { return "support@localhost"; }
		}
	}
}
