using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data.Filters;

namespace Paratext.Data.ProjectComments.Filters
{
	/// <summary>Which threads a filter of the notes list shows.</summary>
	public enum ThreadFactoryFilterType
	{
		All,
		Unresolved,
		WithoutResolved
	}

	/// <summary>Accepts the note threads the users have done something to (assigned to them, commented on, ...).</summary>
	public class UserFilter : FilterComponent<CommentThread>
	{
		public UserFilter(UserActionType actionType, IEnumerable<string> users)
		{
			ActionType = actionType;
			Users = users.ToList();
		}

		public UserActionType ActionType { get; }
		/// <summary>User names; "" for nobody (unassigned), "Team" for the team.</summary>
		public List<string> Users { get; }

		public override int Priority => 2;

		public override string Description => string.Join(", ", Users.Select(GetLocalizedUsername));

		public override FilterComponent<CommentThread> Clone()
		{
			return new UserFilter(ActionType, Users);
		}

		public override bool Accept(CommentThread thread)
		{
			List<Comment> comments = thread.ActiveComments;
			switch (ActionType)
			{
				case UserActionType.Equal:
					return Users.Contains(thread.AssignedUser);
				case UserActionType.AnyAction:
					return comments.Any(c => Users.Contains(c.User)) || thread.AssignedUser != "" && Users.Contains(thread.AssignedUser);
				case UserActionType.CommentsBy:
					return comments.Any(c => Users.Contains(c.User));
				case UserActionType.CreatedBy:
					return comments.Count > 0 && Users.Contains(comments[0].User);
				case UserActionType.ResolvedBy:
					return comments.Any(c => c.Status == NoteStatus.Resolved && Users.Contains(c.User));
				default:
					return true;
			}
		}

		protected override bool Equals(FilterComponent<CommentThread> other)
		{
			var filter = (UserFilter)other;
			return filter.ActionType == ActionType && filter.Users.SequenceEqual(Users);
		}

		/// <summary>What the users of the filter must have done to a thread (in the order the filter form lists them).</summary>
		public enum UserActionType
		{
			NotFiltered,
			Equal,
			AnyAction,
			CommentsBy,
			CreatedBy,
			ResolvedBy
		}

		public static readonly string teamStr = Localizer.Str("Team");
		public static readonly string unassignedStr = Localizer.Str("Unassigned");

		/// <summary>Name of the user as shown: the team and nobody by their localized names.</summary>
		public static string GetLocalizedUsername(string userName)
		{
			if (string.IsNullOrEmpty(userName))
				return unassignedStr;
			return userName == CommentThread.TeamUser ? teamStr : userName;
		}
	}
}
