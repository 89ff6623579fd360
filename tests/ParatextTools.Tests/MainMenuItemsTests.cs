using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>The main window's menu as the user opens it (the title bar's menu button) and its items that had no job,
	/// started as MainWindowTests starts the main window (behind the registration check)</summary>
	[TestFixture]
	public class MainMenuItemsTests
	{
		private string projects;
		private MainForm main;
		private ScrText scrText;
		private TextForm textWindow;
		private readonly List<Exception> errors = new List<Exception>();
		private ErrorReporter programsReporter;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			Directory.CreateDirectory(Path.Combine(projects, "MMI"));
			File.WriteAllText(Path.Combine(projects, "MMI", "Settings.xml"),
				"<ScriptureText><Name>MMI</Name><Guid>0e5f</Guid><FileNamePostPart>MMI.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "MMI", "41MATMMI.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n\\v 2 More.\r\n\\c 2\r\n\\p\r\n\\v 1 Two.\r\n");
			ProgramStart.Run(() =>
			{
				((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += (s, e) => errors.Add(e.Exception);
				programsReporter = ErrorReporter.Default;
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("MMI");
			Paratext.Data.Repository.VersioningManager.Get(scrText);
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
			Application.DoEvents();
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			if (projects == null)
				return;
			main?.Close();
			main?.Dispose();
			ErrorReporter.Default = programsReporter;
			ProgramStart.End();
			Directory.Delete(projects, true);
		}

		[TearDown]
		public void CloseTheJobsWindows()
		{
			foreach (ParatextWindow window in main.Windows.ParatextWindows.Where(w => w != textWindow).ToList())
				window.Close();
			textWindow.MakeActive();
			Application.DoEvents();
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>Runs the job; the first window of type T it opens (modal or not) is closed, with the windows it opened,
		/// and its title given back</summary>
		private static string Opens<T>(Action job) where T : Form
		{
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			T found = null;
			string title = null;
			int ticks = 0;
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					found = found ?? Application.OpenForms.OfType<T>().FirstOrDefault(f => !before.Contains(f) && f.Visible);
					if (found == null && ++ticks < 100)
						return;
					timer.Stop();
					title = found?.Text;
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f)).Reverse().ToList())
					{
						form.CancelButton?.PerformClick();
						if (!form.IsDisposed && form.Visible)
							form.Close();
					}
				};
				job();
				while (timer.Enabled)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			Assert.That(found, Is.Not.Null, typeof(T).Name + " did not open");
			return title;
		}

		private static IEnumerable<Control> Descendants(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
		}

		private ToolStripItem Item(string menuItem) =>
			(ToolStripItem)typeof(MainForm).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);

		/// <summary>Clicks the menu item as the user does: the opened menu is brought up to date first</summary>
		private void Click(string menuItem)
		{
			main.UpdateMenuStatus();
			Item(menuItem).PerformClick();
		}

		#region the mouse: a button press and release sent to the control's X window, as the X server sends a click
		[DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XButtonEvent e);
		[DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);

		[StructLayout(LayoutKind.Sequential, Size = 192)]
		private struct XButtonEvent
		{
			public int type; public IntPtr serial; public int send_event; public IntPtr display; public IntPtr window, root, subwindow;
			public IntPtr time; public int x, y, x_root, y_root; public uint state, button; public int same_screen;
		}

		private static void MouseClick(Control control)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			var click = new XButtonEvent { window = control.Handle, display = display, x = control.Width / 2, y = control.Height / 2, button = 1, same_screen = 1 };
			foreach (int type in new[] { 4, 5 })	// ButtonPress, ButtonRelease
			{
				click.type = type;
				click.state = type == 5 ? 1u << 8 : 0;	// Button1Mask while released
				XSendEvent(display, control.Handle, false, (IntPtr)(type == 4 ? 1 << 2 : 1 << 3), ref click);
				XFlush(display);
				Thread.Sleep(50);
				Application.DoEvents();
			}
			XCloseDisplay(display);
		}
		#endregion

		[Test]
		public void ZZProbe()
		{
			var log = new List<string>();
			var dp = (WeifenLuo.WinFormsUI.Docking.DockPanel)typeof(MainForm).GetField("dockPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
			dp.ActiveContentChanged += (s, e) => log.Add("dp.ActiveContentChanged " + dp.ActiveContent);
			dp.ActiveDocumentChanged += (s, e) => log.Add("dp.ActiveDocumentChanged " + dp.ActiveDocument);
			dp.ActivePaneChanged += (s, e) => log.Add("dp.ActivePaneChanged");
			Click("listToolStripMenuItem");
			Application.DoEvents();
			var list = main.Windows.ParatextWindows.First(w => w != textWindow);
			foreach (var w in new[] { textWindow, list })
			{
				var ww = w;
				ww.Enter += (s, e) => log.Add("Enter " + ww.GetType().Name);
				ww.GotFocus += (s, e) => log.Add("GotFocus " + ww.GetType().Name);
				ww.Activated += (s, e) => log.Add("Activated " + ww.GetType().Name);
				ww.WindowActivated += (s, e) => log.Add("WindowActivated " + ww.GetType().Name);
			}
			log.Add("-- text MakeActive");
			textWindow.MakeActive(); Application.DoEvents();
			log.Add("-- list MakeActive");
			list.MakeActive(); Application.DoEvents();
			log.Add("-- text MakeActive");
			textWindow.MakeActive(); Application.DoEvents();
			log.Add("-- list Select " + main.ContainsFocus + " " + Form.ActiveForm);
			list.Select(); Application.DoEvents();
			log.Add("-- text Focus " + list.ContainsFocus);
			textWindow.Focus(); Application.DoEvents();
			log.Add("-- list click " + list.Visible + " " + textWindow.Visible + string.Join(",", list.Controls.Cast<Control>().Select(c => c.GetType().Name + c.Visible)));
			list.MakeActive(); Application.DoEvents();
			log.Add("-- text MakeActive " + list.Visible + " " + textWindow.Visible + string.Join(",", list.Controls.Cast<Control>().Select(c => c.GetType().Name + c.Visible)));
			log.Add("-- list MakeActive+Select");
			list.MakeActive(); list.Select(); Application.DoEvents();
			log.Add("-- text MakeActive+Select");
			textWindow.MakeActive(); textWindow.Select(); Application.DoEvents();
			log.Add("-- list MakeActive");
			list.MakeActive(); Application.DoEvents();
			var tc = Descendants(list).LastOrDefault(c => c.Visible && c.Width > 20 && c.CanSelect);
			log.Add("clicking " + tc);
			if (tc != null) MouseClick(tc); Application.DoEvents();
			log.Add("active: " + main.ActiveWindow?.GetType().Name + " global " + main.Windows.GlobalActiveWindow?.GetType().Name + " dp " + dp.ActiveContent);
			Assert.Fail(string.Join("\n", log));
		}

		[Test]
		public void TitleBarMenuButtonShowsTheMainMenusItems()
		{
			Control button = Descendants(main).OfType<Paratext.Base.MegaMenu.MegaMenuButton>().Single(b => b.IsMainMenuIcon);
			MouseClick(button);
			Control menu = null;
			for (int i = 0; i < 100 && menu == null; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
				var popup = (ToolStripDropDown)typeof(Paratext.Base.MegaMenu.MegaMenuButton)
					.GetField("activePopup", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);	// the menu shown
				menu = popup?.Items.OfType<ToolStripControlHost>().Select(h => h.Control).FirstOrDefault();
			}
			Assert.That(menu, Is.Not.Null, "the menu did not open");
			string text = Descendants(menu).OfType<Adaptor.FirefoxHtmlEditor>().Single().GetDocument();	// the menu's page
			Paratext.Base.MegaMenu.MegaMenuButton.ClosePopupMenu();
			Assert.That(text, Does.Contain("Send/Receive projects...").And.Contain("Exit").And.Contain("Help contents"));
		}
	}
}
