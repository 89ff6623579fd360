using System.Linq;
using NUnit.Framework;
using Paratext;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of the main window tried from the program's start, in its message loop, as a user does them one after
	/// another (WindowSteps.RunMainWindow)</summary>
	[TestFixture]
	public class MergedJobsTests
	{
		[Test]
		public void ProjectOpenedIsTheActiveWindowAndUndoTabOpenKeepsIt()
		{
			string active = null, left = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					active = main.ActiveWindow?.GetType().Name + " " + main.ActiveScriptureText?.Name;
					ClickMenuItem(main, "listToolStripMenuItem");	// Paratext > Advanced > List...
					return true;
				},
				main =>
				{
					ClickMenuItem(main, "undoMoveToolStripMenuItem");	// Layout > Undo tab open
					return true;
				},
				main =>
				{
					left = string.Join(",", main.Windows.ParatextWindows.Where(w => w.Visible).Select(w => w.GetType().Name));
					return true;
				});

			Assert.That(active, Is.EqualTo("TextForm " + Project));
			Assert.That(left, Is.EqualTo("TextForm"));
		}

		[Test]
		public void ClosingTheActiveWindowMakesTheWindowShownInItsPlaceActive()
		{
			string active = null;
			RunMainWindow(OpenProjectThroughTheOpenDialog,
				main =>
				{
					ClickMenuItem(main, "uiParallelPassagesButton");	// the toolbar's Parallel passages opens in front of the text
					return true;
				},
				main =>
				{
					main.Windows.ParatextWindows.OfType<Paratext.ParallelPassages.ParallelPassagesTool>().Single().Close();	// its tab closed
					return true;
				},
				main =>
				{
					active = main.ActiveWindow?.GetType().Name + " " + main.ActiveScriptureText?.Name;
					return true;
				});

			Assert.That(active, Is.EqualTo("TextForm " + Project));
		}
	}
}
