using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Paratext.Data.Feedback
{
	/// <summary>
	/// A feedback report for a tracker project: what went wrong, the details, who sent it and the
	/// files sent with it.
	/// </summary>
	public class ParatextSupportFeedbackData
	{
		public ParatextSupportFeedbackData(string trackerProjectId, FeedbackType feedbackType, string summary,
			string description, string emailAddress, string contextDetails, bool isFatal, FeedbackAttachment[] attachments)
		{
			TrackerProjectId = trackerProjectId;
			FeedbackType = feedbackType;
			Summary = summary ?? "";
			Description = description ?? "";
			EmailAddress = emailAddress ?? "";
			ContextDetails = contextDetails;
			IsFatal = isFatal;
			Attachments = attachments ?? new FeedbackAttachment[0];
		}

		public string TrackerProjectId { get; }
		public FeedbackType FeedbackType { get; }
		public string Summary { get; }
		public string Description { get; }
		public string EmailAddress { get; }
		public string ContextDetails { get; }
		public bool IsFatal { get; }
		public FeedbackAttachment[] Attachments { get; }

		/// <summary>The report as sent to the feedback server, with details added to the description</summary>
		internal JObject ToJson(string details)
		{
			return new JObject(
				new JProperty("project", TrackerProjectId),
				new JProperty("type", FeedbackType.ToString()),
				new JProperty("summary", Summary),
				new JProperty("description", string.IsNullOrEmpty(details) ? Description : Description + "\r\n" + details),
				new JProperty("email", EmailAddress),
				new JProperty("context", ContextDetails),
				new JProperty("fatal", IsFatal),
				new JProperty("attachments", new JArray(Attachments.Select(a =>
					new JObject(new JProperty("name", a.FileName), new JProperty("data", Convert.ToBase64String(a.Data)))))));
		}
	}
}
