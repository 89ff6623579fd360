using NUnit.Framework;
using System.Linq;
using SIL.Scripture;

namespace SIL.Scripture.Tests
{
	[TestFixture]
	public class VerseRefTests
	{
		[Test]
		public void ParseAndPrint()
		{
			var range = new VerseRef("MAT 5:3-7", ScrVers.English);
			Assert.AreEqual(40, range.BookNum);
			Assert.AreEqual(5, range.ChapterNum);
			Assert.AreEqual(3, range.VerseNum);
			Assert.AreEqual(40005003, range.BBBCCCVVV);
			Assert.AreEqual("MAT 5:3-7", range.ToString());
			Assert.AreEqual(5, new VerseRef(range).AllVerses().Count());

			var segment = new VerseRef("ROM 2:1a");
			Assert.AreEqual("a", segment.Segment());
			Assert.AreEqual("GEN 1:1", new VerseRef(1001001).ToString());
		}

		[Test]
		public void BadReferences()
		{
			Assert.Throws<VerseRefException>(() => new VerseRef("XYZ 1:1"));
			Assert.IsFalse(VerseRef.TryParse("GEN 1", out _));
			Assert.AreEqual(VerseRef.ValidStatusType.OutOfRange, new VerseRef("GEN 1:32").ValidStatus);
			Assert.AreEqual(VerseRef.ValidStatusType.VerseOutOfOrder, new VerseRef("GEN 1:5-3").ValidStatus);
		}

		[Test]
		public void ChangeVersification()
		{
			var vref = new VerseRef("MAL 4:5", ScrVers.English);
			vref.ChangeVersification(ScrVers.Original);
			Assert.AreEqual("MAL 3:23", vref.ToString());
			vref.ChangeVersification(ScrVers.English);
			Assert.AreEqual("MAL 4:5", vref.ToString());

			var psalm = new VerseRef("PSA 3:1", ScrVers.English);
			psalm.ChangeVersification(ScrVers.Original);
			Assert.AreEqual("PSA 3:2", psalm.ToString());
		}

		[Test]
		public void CustomVersificationFromVrsText()
		{
			ScrVers custom = Versification.Table.Implementation.Load(
				new System.IO.StringReader("GEN 1:30\n-GEN 1:5"), "custom.vrs", ScrVers.English, "Test custom");

			Assert.IsTrue(custom.IsCustomized);
			Assert.IsFalse(new VerseRef("GEN 1:31", custom).Valid);
			Assert.IsTrue(new VerseRef("GEN 1:5", custom).IsExcluded);
			Assert.AreEqual(ScrVers.English, custom.BaseVersification);
		}
	}
}
