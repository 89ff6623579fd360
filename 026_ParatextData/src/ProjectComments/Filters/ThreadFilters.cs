using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data.Filters;

namespace Paratext.Data.ProjectComments.Filters
{
	/// <summary>Accepts the note threads of a read status, and of a resolved or review status.</summary>
	public class StatusFilter : FilterComponent<CommentThread>
	{
		/// <summary>The two low bits choose the read status, one of the others the resolved or review status.</summary>
		[Flags]
		public enum StatusTypes
		{
			Off = 0,
			Unread = 1,
			Read = 2,
			Unresolved = 4,
			Resolved = 8,
			Unreviewed = 16,
			Accepted = 32,
			Declined = 64
		}

		public StatusFilter(StatusTypes status)
		{
			Status = status;
		}

		public StatusTypes Status { get; }

		public override int Priority => 0;

		public override string Description => Status.ToString();

		public override FilterComponent<CommentThread> Clone()
		{
			return new StatusFilter(Status);
		}

		public override bool Accept(CommentThread thread)
		{
			if (Status.HasFlag(StatusTypes.Unread) && thread.ReadStatus != TagReadStatus.Unread ||
				Status.HasFlag(StatusTypes.Read) && thread.ReadStatus != TagReadStatus.Read)
				return false;
			bool resolved = thread.Status == NoteStatus.Resolved;
			if (Status.HasFlag(StatusTypes.Unresolved) && resolved || Status.HasFlag(StatusTypes.Resolved) && !resolved)
				return false;
			// Review statuses are the status values consultant notes are given ("unreviewed", "accepted", "declined").
			foreach (StatusTypes review in new[] { StatusTypes.Unreviewed, StatusTypes.Accepted, StatusTypes.Declined })
			{
				if (Status.HasFlag(review) && !string.Equals(thread.Status.InternalValue, review.ToString(), StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}

		protected override bool Equals(FilterComponent<CommentThread> other)
		{
			return ((StatusFilter)other).Status == Status;
		}
	}

	/// <summary>Accepts the note threads changed, created or resolved within a range of days.</summary>
	public class DateFilter : FilterComponent<CommentThread>
	{
		/// <summary>Which date of a thread is compared (in the order the filter form lists them).</summary>
		public enum DateTypes
		{
			NotFiltered,
			Changed,
			Created,
			Resolved
		}

		public DateFilter(DateTypes dateType, DateTimeOffset startDate, DateTimeOffset endDate)
		{
			DateType = dateType;
			StartDate = startDate;
			EndDate = endDate;
		}

		public DateTypes DateType { get; }
		/// <summary>First day of the range.</summary>
		public DateTimeOffset StartDate { get; }
		/// <summary>Last day of the range (all of it is in the range).</summary>
		public DateTimeOffset EndDate { get; }

		public override int Priority => 1;

		public override string Description => DateType + " " + StartDate.ToString("d") + " - " + EndDate.ToString("d");

		public override FilterComponent<CommentThread> Clone()
		{
			return new DateFilter(DateType, StartDate, EndDate);
		}

		public override bool Accept(CommentThread thread)
		{
			List<Comment> comments = thread.ActiveComments;
			DateTimeOffset? date;
			switch (DateType)
			{
				case DateTypes.Changed:
					date = comments.LastOrDefault()?.DateTime;
					break;
				case DateTypes.Created:
					date = comments.FirstOrDefault()?.DateTime;
					break;
				case DateTypes.Resolved:
					date = thread.Status == NoteStatus.Resolved ? comments.LastOrDefault(c => c.Status == NoteStatus.Resolved)?.DateTime : null;
					break;
				default:
					return true;
			}
			return date.HasValue && date.Value.Date >= StartDate.Date && date.Value.Date <= EndDate.Date;
		}

		protected override bool Equals(FilterComponent<CommentThread> other)
		{
			var filter = (DateFilter)other;
			return filter.DateType == DateType && filter.StartDate == StartDate && filter.EndDate == EndDate;
		}
	}

	/// <summary>Accepts the note threads that have one of the tags.</summary>
	public class TagFilter : FilterComponent<CommentThread>
	{
		public TagFilter(IEnumerable<CommentTag> tags)
		{
			Tags = tags.ToList();
		}

		public List<CommentTag> Tags { get; }

		public override int Priority => 1;

		public override string Description => string.Join(", ", Tags.Select(t => t.Name));

		public override FilterComponent<CommentThread> Clone()
		{
			return new TagFilter(Tags);
		}

		public override bool Accept(CommentThread thread)
		{
			return thread.TagIds.Any(id => Tags.Any(t => t.Id == id));
		}

		protected override bool Equals(FilterComponent<CommentThread> other)
		{
			return ((TagFilter)other).Tags.Select(t => t.Id).SequenceEqual(Tags.Select(t => t.Id));
		}
	}

	/// <summary>Accepts the note threads whose notes contain a text (case ignored).</summary>
	public class NoteTextFilter : FilterComponent<CommentThread>
	{
		public NoteTextFilter(string text)
		{
			Text = text;
		}

		public string Text { get; }

		public override int Priority => 3;

		public override string Description => string.Format(Localizer.Str("NoteTextFilter_1", "Containing \"{0}\""), Text);

		public override FilterComponent<CommentThread> Clone()
		{
			return new NoteTextFilter(Text);
		}

		public override bool Accept(CommentThread thread)
		{
			return thread.ActiveComments.Any(c => c.Text.IndexOf(Text, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		protected override bool Equals(FilterComponent<CommentThread> other)
		{
			return ((NoteTextFilter)other).Text == Text;
		}
	}
}
