/*
 * Opens the help windows against the help data file deployed next to the help assembly, then runs
 * a real message loop until their embedded pages show the expected text. Each test installs a
 * Windows Forms synchronization context and a progress implementation, and disposes every open
 * form afterwards. Pages are read through private browser fields by reflection, and small fakes
 * supply a menu so the title bar search can list a menu command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Adaptor;
using HelpSystem.Internal;
using NUnit.Framework;
using Paratext.SubsystemInterfaces;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;

namespace HelpSystem.Tests
{
	/// <summary>The help windows as the main program opens them, on the help data shipped beside it.</summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class HelpWindowTests
	{
		[SetUp]
		public void SetUp()
		{
			// Installed so posts made on this thread queue on the Windows Forms message loop that
			// Pump runs.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			HelpSystemAccess.Initialize("Paratext", Path.Combine(Path.GetDirectoryName(typeof(HelpSystemAccess).Assembly.Location), "HelpData.xml"));
		}

		[TearDown]
		public void TearDown()
		{
			// ToList copies the collection first, because disposing a form removes it from
			// OpenForms during enumeration.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				form.Dispose();
			ProgressUtils.ResetImplementation();
		}

		/// <summary>Runs the message loop (the help windows post their pages to it) until the condition holds.</summary>
		private static void Pump(Func<bool> done)
		{
			var loop = new ApplicationContext();
			var timer = new System.Windows.Forms.Timer { Interval = 20 };
			int ticks = 0;
			timer.Tick += (s, e) =>
			{
				// At 20 ms a tick, 250 ticks end the loop after about five seconds even if the
				// condition never holds; the test's assertion then reports the failure.
				if (done() || ++ticks > 250)
					loop.ExitThread();
			};
			timer.Start();
			Application.Run(loop);
			timer.Dispose();
		}

		private static string Page(object owner, string field)
		{
			var browser = (IHtmlEditorAdaptor) owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
			// A null at any step, such as a page not loaded yet, yields an empty string, so Pump's
			// condition just stays false.
			return browser?.HtmlDocument2?.GetBody()?.innerHTML ?? "";
		}

		[Test]
		public void HelpBrowser_ShowsTopicFromHelpData()
		{
			var browser = HelpSystemAccess.CreateAndShowHelp("Find text", "", null, null);

			Pump(() => Page(browser, "uiBrowser").Contains("Choose Find from the Edit menu"));
			Assert.That(Page(browser, "uiBrowser"), Does.Contain("Choose Find from the Edit menu"));
		}

		private class MenuItem : IMenuItem
		{
			public bool Available => true;
			public bool Enabled => true;
			public string Name => "findToolStripMenuItem";
			public string Text => "Find...";
			public bool Checked => false;
			public bool IsBinaryOption => false;
			public void PerformClick() { }
		}

		private class MenuProvider : IWindowMenuProvider
		{
			public readonly MenuItem Find = new MenuItem();
			/// <summary>
			/// One Find item under the Edit menu, which the search should list as a main menu
			/// command.
			/// </summary>
			public IEnumerable<WindowMenuItem> GetWindowMenuItems() => new[] { new WindowMenuItem(null, null, null, Find, "Edit", false) };
			public void MenuItemToggled(string menuText, bool isChecked) { }
		}

		[Test]
		public void TitleBarSearch_ListsMenuCommandAndHelpTopic()
		{
			HelpSystemAccess.HelpManager.WindowMenuProvider = new MenuProvider();
			var form = new Form();
			var search = new TextBox();
			var icon = new Label();
			form.Controls.AddRange(new Control[] { search, icon });
			var adapter = new HelpLauncherAdapter(search, icon);
			form.Show();
			search.Focus();
			// Setting the text of the focused search box starts the search, and the results page
			// fills asynchronously, hence the pump.
			search.Text = "find";

			Pump(() => Page(adapter, "content").Contains("Find text in a project"));
			string page = Page(adapter, "content");
			Assert.That(page, Does.Contain("Main menu").And.Contain(">Find</span>..."));
			Assert.That(page, Does.Contain("open:Find text"));
		}

		/// <summary>
		/// Adds nothing to Form but its type name, the only thing that sets this dialog apart from
		/// a plain form.
		/// </summary>
		private class ConvertProjectForm : Form
		{
		}

		[Test]
		public void GuideButton_ShowsGuideOfDialog()
		{
			var dialog = new ConvertProjectForm();
			var guideButton = new Button();
			dialog.Controls.Add(guideButton);
			HelpSystemAccess.AdaptGuideButton(guideButton);
			dialog.Show();

			// The guide opens as its own form, so the pump waits until one is visible.
			Pump(() => Application.OpenForms.OfType<GuideForm>().Any(f => f.Visible));
			GuideForm guide = Application.OpenForms.OfType<GuideForm>().Single();
			Assert.That(Page(guide, "uiHtmlEditor"), Does.Contain("give the new project a name"));
		}
	}
}
