/*
 * Supplies comparison functions for ordering note threads by location, by last modification or by
 * assignee.
 */
using System;
using Paratext.Data.ProjectComments;

namespace Paratext.ProjectComments;

public static class CommentComparer
{
	private const int unassignedScore = 1;
	private const int teamScore = 2;
	private const int reviewedScore = 3;
	private const int assignedUserScore = 4;

	/// <summary>
	/// Orders by verse, then by the first comment's start position, then by ordinal thread id; each
	/// thread needs at least one comment.
	/// </summary>
	public static int VerseComparer(CommentThread a, CommentThread b)
	{
		var comparison = a.VerseRef.CompareTo(b.VerseRef);
		if (comparison != 0)
			return comparison;

		comparison = a.Comments[0].StartPosition.CompareTo(b.Comments[0].StartPosition);
		return comparison != 0 ? comparison : string.Compare(a.Id, b.Id, StringComparison.Ordinal);
	}

	/// <summary>
	/// The arguments are reversed so that newer threads sort first.
	/// </summary>
	public static int DateComparer(CommentThread a, CommentThread b) => b.ModifiedDate.CompareTo(a.ModifiedDate);

	public static int AssignedToComparer(CommentThread a, CommentThread b)
	{
		var assignedUserA = a.AssignedUser;
		var assignedUserB = b.AssignedUser;

		var scoreA = CalculateScore(assignedUserA);
		var scoreB = CalculateScore(assignedUserB);

		if (scoreA == scoreB)
		{
			if (scoreA == unassignedScore)
				return string.Compare(a.Comments[0].User, b.Comments[0].User, StringComparison.Ordinal);
			return string.Compare(assignedUserA, assignedUserB, StringComparison.Ordinal);
		}

		// Higher scores sort first: a named user, then the reviewed marker, then Team, then
		// unassigned; for example a unassigned (1) and b Team (2) give 2 - 1 = 1, placing a after
		// b.
		return scoreB - scoreA;
	}

	private static int CalculateScore(string userName) =>
		userName == ""
			? unassignedScore
			: userName == "Team"
				? teamScore
				: userName == Data.ProjectComments.CommentThread.ReviewedUser
					? reviewedScore
					: assignedUserScore;
}
