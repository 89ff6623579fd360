/*
 * Shares one running program and main window across three tests that run in a fixed Order. The
 * third test closes the main window, so it must come last. OneTimeSetUp copies a prebuilt add-in
 * next to the test binaries, writes the LAT project, starts the program and opens a window on that
 * project. OneTimeTearDown ends the program, deletes the folders and resets the default plugin
 * manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Plugins.Legacy;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>An add-in (test data, built against the add-in side views) installed under Plugins/AddIns beside the program:
	/// the main window on a project offers it, runs it with the active project in a process of its own, and waits for that
	/// process when it closes</summary>
	[TestFixture]
	public class LegacyAddInsTests
	{
		private string projects, addInFolder;
		private MainForm main;
		private ScrText scrText;

		[OneTimeSetUp]
		public void InstallTheAddInAndStartTheMainWindow()
		{
			projects = ProgramStart.MakeProjectsFolder();
			string bin = TestContext.CurrentContext.TestDirectory;
			addInFolder = Path.Combine(bin, "Plugins", "AddIns", "LegacyAddInSample");
			Directory.CreateDirectory(addInFolder);
			// Overwrites any copy left over from an earlier run.
			File.Copy(Path.Combine(bin, "TestData", "LegacyAddInSample", "LegacyAddInSample.dll"), Path.Combine(addInFolder, "LegacyAddInSample.dll"), true);
			Directory.CreateDirectory(Path.Combine(projects, "LAT"));
			File.WriteAllText(Path.Combine(projects, "LAT", "Settings.xml"),
				"<ScriptureText><Name>LAT</Name><Guid>1a2b</Guid><FileNamePostPart>LAT.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "LAT", "41MATLAT.SFM"),
				"\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 The book of the genealogy of Jesus.\\f + \\ft A note.\\f*\r\n\\v 2 Abraham.\r\n");
			ProgramStart.Run();
			// A null plugin list means the manager was built before the add-in existed, so a new
			// manager rescans the folder.
			if (LegacyPluginManager.Default.InstalledPlugins == null)	// the program's start ran before the add-in was installed
				LegacyPluginManager.Default = new LegacyPluginManager();
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("LAT");
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
			Application.DoEvents();
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			// Null when setup failed before the folder was made; there is nothing to undo then.
			if (projects == null)
				return;
			// The third test has normally already closed the window.
			if (!main.IsDisposed)
				main.Close();
			main.Dispose();
			ProgramStart.End();
			Directory.Delete(projects, true);
			Directory.Delete(addInFolder, true);
			// A fresh manager, so that Default no longer refers to the add-in whose folder was
			// just deleted.
			LegacyPluginManager.Default = new LegacyPluginManager();
		}

		private ToolStripMenuItem MenuItem(string field)
		{
			// Refreshes the menu state for the open project before the private field is read.
			main.UpdateMenuStatus();
			return (ToolStripMenuItem)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
		}

		[Test, Order(1)]
		public void AddInsMenuItemRunsItWithTheActiveProject()
		{
			ToolStripItem item = MenuItem("advancedToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Sample add-in");
			item.PerformClick();
			// The add-in writes its output into the project's pluginData folder. Here that is the
			// text of MAT 1:1 without its footnote, then "|", then a name.
			string result = Path.Combine(scrText.Directory, "pluginData", "LegacyAddInSample", "LegacyAddInSample", "result");
			Assert.That(File.ReadAllText(result), Is.EqualTo("1 The book of the genealogy of Jesus.|Jesus"));
			// Pumps messages for up to 100 × 20 ms = 2 s, until the add-in has moved the main
			// window's reference to 40001002, that is MAT 1:2.
			for (int i = 0; i < 100 && main.Reference.BBBCCCVVV != 40001002; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.That(main.Reference.ToString(), Is.EqualTo("MAT 1:2"));
		}

		[Test, Order(2)]
		public void PluginManagerListsTheAddIn()
		{
			ToolStripMenuItem item = MenuItem("pluginManagerToolStripMenuItem");
			Assert.That(item.Available, Is.True);
			string listed = Opens<LegacyPluginListForm>(item.PerformClick,
				list => string.Join("\n", list.Controls.OfType<CheckedListBox>().Single().Items.Cast<string>()));
			Assert.That(listed, Is.EqualTo("Sample add-in 1.0 - Keeps a verse of the project"));
		}

		/// <summary>The add-in takes a moment to end when asked to shut down: the main window waits for it</summary>
		[Test, Order(3)]
		public void ClosingTheMainWindowWaitsForTheAddInToEnd()
		{
			WaitForPluginsToShutDownTopForm wait = null;
			// Captures the wait form while it is open, so its DialogResult can be checked after it
			// closes.
			Assert.That(Opens<WaitForPluginsToShutDownTopForm>(main.Close, form => (wait = form).Controls.Find("lblPlugins", true).Single().Text, false),
				Is.EqualTo("Sample add-in" + Environment.NewLine));
			Assert.That(wait.DialogResult, Is.EqualTo(DialogResult.OK));	// closed by itself: the add-in's process ended
		}
	}
}
