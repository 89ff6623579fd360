using NetLoc;

namespace Paratext.Data.ProjectComments.Filters
{
	/// <summary>Which threads a filter of the notes list shows.</summary>
	public enum ThreadFactoryFilterType
	{
		All,
		Unresolved,
		WithoutResolved
	}

	/// <summary>Users in the filters of note threads.</summary>
	public static class UserFilter
	{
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
