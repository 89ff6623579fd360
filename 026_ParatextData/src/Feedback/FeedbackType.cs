namespace Paratext.Data.Feedback
{
	/// <summary>
	/// Kind of feedback a user sends; the tracker manager decides which tracker project gets each kind.
	/// </summary>
	public enum FeedbackType
	{
		SupportQuestion,
		/// <summary>A problem the user reports himself</summary>
		UserSuppliedError,
		/// <summary>A problem with live sharing of projects</summary>
		PtLiveIssue,
		/// <summary>A help topic was helpful</summary>
		HelpFeedbackTopic,
		/// <summary>A help topic title did not lead to help</summary>
		HelpFeedbackTopicTitleUnhelpful,
		/// <summary>A guide was helpful</summary>
		HelpfulFeedback,
		/// <summary>A guide should be offered in another language</summary>
		AlternateLanguageFeedback,
		/// <summary>A resource was liked</summary>
		GoodResources,
		/// <summary>A resource was not liked</summary>
		BadResources,
	}
}
