using System.Drawing;
using NUnit.Framework;
using Paratext.Base;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class SplashScreenTests
	{
		/// <summary>The start shows one splash screen with the program title (a second call gives the same one)
		/// and closes it when the main window is up.</summary>
		[Test]
		public void SplashScreen_ShowsOnceAndCloses()
		{
			using (var image = new Bitmap(200, 100))
			{
				SplashScreen splash = SplashScreen.ShowSplashScreen(image, "Program 9.5", false, false, false, true);
				Assert.That(splash.Visible && splash.Text == "Program 9.5", Is.True);
				Assert.That(SplashScreen.ShowSplashScreen(image, "other", false, false), Is.SameAs(splash));

				SplashScreen.CloseSplashScreen();
				Assert.That(splash.IsDisposed, Is.True);
			}
		}
	}
}
