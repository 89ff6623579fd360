using System.Collections.Generic;
using NUnit.Framework;
using PTLiveBase;

namespace PTLiveBase.Tests
{
	[TestFixture]
	public class OTTransformTests
	{
		static ChangeSet Change(int position, int deleted, string inserted)
		{
			return new ChangeSet { Files = new[] { new ChangeSetFile { Name = "41MATXX.SFM",
				DiffData = new DiffData { Position = position, Deleted = deleted, Inserted = inserted } } } };
		}

		[Test]
		public void LocalEditAbsorbedByARemoteOneIsTakenOutOfTheLaterLocalEdits()
		{
			// On "abcdefghij" the remote edit and the first local edit both insert at 10, so the local one
			// is dropped; the second local edit, made before it at 8, keeps its place.
			var local = new List<ChangeSet> { Change(10, 0, "XYZ"), Change(8, 0, "!") };
			RevisionFile.OTTransform(new[] { Change(10, 0, "R") }, local, "41MATXX.SFM");
			Assert.That(local[0].Files, Is.Empty);
			Assert.That(local[1].Files[0].DiffData.Position, Is.EqualTo(8));
		}
	}
}
