using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>The main window in use: an item clicked in the open main menu, Settings..., Verify project repositories</summary>
	public partial class MainMenuItemsTests
	{
		[Test]
		public void ProgramRunsOnAfterAnItemIsClickedInTheMainMenu()
		{
			Adaptor.FirefoxHtmlEditor page = OpenMainMenu();
			Control popup = page;
			while (!(popup is ToolStripDropDown))
				popup = popup.Parent;
			bool clickTaken = false;
			InMessageLoop(() =>
			{
				// the item's link in the menu's page, as the user clicks it
				page.Document.GetElementsByTagName("a").First(a => a.GetAttribute("href").EndsWith("closeAllToolStripMenuItem")).Click();
				return true;
			}, () => popup.IsDisposed && !main.Windows.ParatextWindows.Any(), () =>
			{
				Control windows = Descendants(main).OfType<WeifenLuo.WinFormsUI.Docking.DockPanel>().Single();
				windows.MouseDown += (s, e) => clickTaken = true;
				MouseClick(windows, true);	// the next click, anywhere, taken by the program's message loop
				return true;
			}, () => clickTaken);
		}

		[Test]
		public void VerifyProjectRepositoriesTellsOfAProjectItCanNotRestore()
		{
			string lost = Directory.GetFiles(Path.Combine(scrText.Directory, ".hg", "store", "data")).First();
			byte[] kept = File.ReadAllBytes(lost);
			File.Delete(lost);	// a file of the project's history lost
			try
			{
				Assert.That(Alerts(() => Click("verifyProjectRepositoriesToolStripMenuItem")), Has.Some.Contains("Unable to restore MMI"));
			}
			finally
			{
				File.WriteAllBytes(lost, kept);
			}
		}
	}
}
