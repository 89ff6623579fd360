using NUnit.Framework;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace SIL.Scripture.Tests
{
	[TestFixture]
	public class VerseControlTests
	{
		[Test]
		public void MovingRaisesVerseRefChanged()
		{
			using (var control = new VerseControl())
			{
				control.VerseRef = new VerseRef("GEN 1:31", ScrVers.English);
				int changes = 0;
				control.VerseRefChanged += (s, e) => changes++;

				control.NextVerse();

				Assert.AreEqual(1, changes);
				Assert.AreEqual("GEN 2:1", control.VerseRef.ToString());
			}
		}
	}
}
