using NUnit.Framework;
using Paratext.Base.LogosResources;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class LogosAccessTests
	{
		/// <summary>The Logos access loads its saved choices and reports no Logos where none is installed, so the
		/// main window leaves its Logos menu item disabled.</summary>
		[Test]
		public void NoLogosInstalled_VersionZero()
		{
			Assert.That(LogosAccess.SingleInstance.GetLogosVersion(), Is.EqualTo(0));
		}
	}
}
