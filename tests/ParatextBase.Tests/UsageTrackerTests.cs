using System.IO;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using Paratext.Base;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class UsageTrackerTests
	{
		/// <summary>
		/// Uses are counted in the usage data file, found again by the version pattern the usage form gives, and
		/// clearing the current counts leaves the total.
		/// </summary>
		[Test]
		public void TrackUsage_CountsUsesAndClearsCurrentCounts()
		{
			string file = Path.GetTempFileName();
			File.Delete(file);
			UsageTracker.Default = new UsageTracker("Paratext 9.5", null, null, file);
			UsageTracker.TrackUsage("Form", "FindForm", "Show");
			UsageTracker.TrackUsage("Form", "FindForm", "Show");

			var reread = new UsageTracker("Paratext 9.5", null, null, file);
			var item = reread.GetUsageDataAsync("Paratext %", true, false, CancellationToken.None).Result.Single();
			Assert.That(item.Count == 2 && item.CurrentCount == 2, Is.True);
			Assert.That(reread.GetUsageDataAsync("Paratext 9.4", false, false, CancellationToken.None).Result, Is.Empty);

			reread.ClearCurrentCounts("Paratext %");
			Assert.That(reread.GetUsageDataAsync("Paratext %", true, false, CancellationToken.None).Result, Is.Empty);
			Assert.That(reread.GetUsageDataAsync("Paratext %", false, false, CancellationToken.None).Result.Single().Count, Is.EqualTo(2));
			UsageTracker.Default = null;
			File.Delete(file);
		}
	}
}
