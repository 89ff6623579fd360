/*
 * Checks the sort order of UserIssueCount: ordinary names come first in case-sensitive order, so
 * "Zed" precedes "adam". "Team" comes after them and the empty name comes last, whatever the
 * counts.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Paratext.ProjectProgress;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ProgressResultTests
	{
		[Test]
		public void UserIssuesSortOrdinaryNamesThenTeamThenNobody()
		{
			var counts = new List<UserIssueCount> { new UserIssueCount("", 1), new UserIssueCount("Team", 2),
				new UserIssueCount("adam", 3), new UserIssueCount("Zed", 4) };
			counts.Sort();
			Assert.That(counts.Select(c => c.UserName), Is.EqualTo(new[] { "Zed", "adam", "Team", "" }));
		}
	}
}
