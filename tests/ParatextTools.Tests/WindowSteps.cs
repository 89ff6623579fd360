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
using Paratext.Base.CommonForms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Progress;

namespace ParatextTools.Tests
{
	/// <summary>Steps the main program's window tests share: waiting for a window a job opens, running the program's
	/// message loop, finding a window's controls, the messages shown, clicking menu items, the main window run from its
	/// start, the keyboard and mouse of the X server</summary>
	internal static class WindowSteps
	{
		/// <summary>Runs the job; the first window of type T it opens (modal or not) is read (its title, by default), then
		/// closed with the windows it opened (unless close is false: the job closes it), and what was read given back</summary>
		public static string Opens<T>(Action job, Func<T, string> read = null, bool close = true) where T : Form =>
			Opens(job, typeof(T).Name, f => f is T, f => read == null ? f.Text : read((T)f), close);

		/// <summary>Runs the job; the first window of the type (or title) named it opens is read (its title, by default), then
		/// closed, and what was read given back</summary>
		public static string Opens(string formType, Action job, Func<Form, string> read = null) =>
			Opens(job, formType, f => f.GetType().Name == formType || f.Text == formType, read ?? (f => f.Text), true);

		private static string Opens(Action job, string sought, Func<Form, bool> isIt, Func<Form, string> read, bool close)
		{
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			Form found = null;
			string seen = null;
			int ticks = 0;
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					found = found ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible && isIt(f));
					if (found == null && ++ticks < 100)
						return;
					timer.Stop();
					seen = found == null ? null : read(found);
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => close && !before.Contains(f)).Reverse().ToList())
					{
						form.CancelButton?.PerformClick();	// closes without asking about changes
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
			Assert.That(found, Is.Not.Null, sought + " did not open");
			return seen;
		}

		/// <summary>Runs the steps inside a message loop, where alone the program does its deferred work
		/// (ProgressUtils.InvokeLaterOnUIThread, Application.Idle): each on a later tick, again until it gives true</summary>
		public static void InMessageLoop(params Func<bool>[] steps)
		{
			PtxUtils.Progress.ProgressUtils previous = PtxUtils.Progress.ProgressUtils.Implementation;
			PtxUtils.Progress.ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
			PtxUtils.Progress.ProgressUtils.IsMainFormClosing = false;
			var loop = new ApplicationContext();
			int next = 0, tries = 0;
			Exception failure = null;
			try
			{
				using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
				{
					timer.Tick += (s, e) =>
					{
						timer.Stop();	// a step's own message loop (a dialog) does not run the next
						try
						{
							if (steps[next]())
							{
								next++;
								tries = 0;
							}
							else if (++tries == 100)
								throw new TimeoutException("Step " + (next + 1) + " did not come about");
						}
						catch (Exception ex)
						{
							failure = ex;
						}
						if (failure != null || next == steps.Length)
							loop.ExitThread();
						else
							timer.Start();
					};
					Application.Run(loop);
				}
			}
			finally
			{
				PtxUtils.Progress.ProgressUtils.Implementation = previous;
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>Presses the mouse on the page's element, as a user's click begins (what the program's HTML windows answer)</summary>
		public static void MouseDown(Gecko.GeckoWebBrowser browser, Gecko.GeckoElement element) =>
			typeof(Gecko.GeckoWebBrowser).GetMethod("RaiseDomEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(browser, new object[] { "mousedown", element, new Gecko.DomMouseEventArgs(element, "mousedown", Gecko.GeckoMouseButton.Left) });

		public static IEnumerable<Control> Descendants(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
		}

		private class RecordingAlert : AlertImpl
		{
			public readonly List<string> Texts = new List<string>();

			protected override AlertResult ShowInternal(System.ComponentModel.IComponent owner, string text, string caption,
				AlertButtons alertButtons, AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
			{
				Texts.Add(text);
				return AlertResult.OK;
			}
		}

		/// <summary>Runs the job with the messages it shows kept (answered with OK) instead of shown, and gives them back</summary>
		public static List<string> Alerts(Action job)
		{
			AlertImpl alerts = Alert.Implementation;
			var recording = new RecordingAlert();
			Alert.Implementation = recording;
			try
			{
				job();
			}
			finally
			{
				Alert.Implementation = alerts;
			}
			return recording.Texts;
		}

		/// <summary>Clicks the main window's menu item as the user does: the opened menu is brought up to date first</summary>
		public static void ClickMenuItem(MainForm main, string menuItem)
		{
			main.UpdateMenuStatus();
			((ToolStripItem)typeof(MainForm).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
		}

		/// <summary>Clicks the text window's menu item as the user does: the menus are brought up to date as the window's menu
		/// button does before showing them</summary>
		public static void ClickMenuItem(TextForm window, string menuItem)
		{
			window.SetAllMenus(true);
			window.UpdateMenuStatus();
			Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> all = null;
			all = items => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? all(d.DropDownItems) : new ToolStripItem[0]));
			ToolStripItem item = window.Menus.SelectMany(m => all(m.Items)).Single(i => i.Name == menuItem);
			Assert.That(item.Enabled, Is.True, menuItem + " is disabled");
			item.PerformClick();
		}

		/// <summary>The project RunMainWindow makes</summary>
		public const string Project = "RMW";

		/// <summary>Runs the main window as the program starts it on a projects folder made for the test (project RMW,
		/// Matthew 1); the steps run one by one on its message loop (again, half a second later, until one gives true),
		/// then the windows close</summary>
		public static void RunMainWindow(params Func<MainForm, bool>[] steps)
		{
			string projects = ProgramStart.MakeProjectsFolder();
			Directory.CreateDirectory(Path.Combine(projects, Project));
			File.WriteAllText(Path.Combine(projects, Project, "Settings.xml"), "<ScriptureText><Name>RMW</Name><Guid>0e6f</Guid>" +
				"<FileNamePostPart>RMW.SFM</FileNamePostPart><LanguageID>eng</LanguageID><Versification>4</Versification></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, Project, "41MATRMW.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n" +
				"\\v 1 The book of the genealogy of Jesus Christ, the son of David.\r\n\\v 6 David was the king.\r\n");
			try
			{
				ProgramStart.Run();
				ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
				using (var main = new MainForm())
				using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
				{
					int step = 0, tries = 0;
					timer.Tick += (s, e) =>
					{
						timer.Stop();	// a step's dialog runs its own message loop
						if (step == 0 && tries == 0)	// the layout an earlier test's main window left (its projects are gone)
							main.Windows.ParatextWindows.ToList().ForEach(window => window.Close());
						if (steps[step](main))
							step++;
						if (step == steps.Length || ++tries == 60)
						{
							foreach (ParatextWindow window in main.Windows.ParatextWindows.ToList())
								window.Close();
							main.Close();
						}
						else
							timer.Start();
					};
					main.Shown += (s, e) => timer.Start();
					Application.Run(main);
				}
			}
			finally
			{
				ProgressUtils.ResetImplementation();
				ProgramStart.End();
				Directory.Delete(projects, true);
			}
		}

		/// <summary>Paratext > Open...: the project is chosen in the dialog and opened with OK</summary>
		public static bool OpenProjectThroughTheOpenDialog(MainForm main)
		{
			var choose = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
			choose.Tick += (s, e) =>
			{
				var dialog = Application.OpenForms.OfType<SelectScrTextsForm>().FirstOrDefault();
				if (dialog == null)
					return;
				choose.Dispose();
				Descendants(dialog).OfType<ListView>().Single().Items.Cast<ListViewItem>().Single(i => ((ScrText)i.Tag).Name == Project).Selected = true;
				((Button)dialog.AcceptButton).PerformClick();
			};
			ClickMenuItem(main, "openToolStripMenuItem");
			return true;
		}

		#region the X server: the keyboard given to a window, a mouse button pressed and released in it
		[DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11")] private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
		[DllImport("libX11")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XButtonEvent e);
		[DllImport("libX11")] private static extern int XFlush(IntPtr display);

		[StructLayout(LayoutKind.Sequential, Size = 192)]
		private struct XButtonEvent
		{
			public int type; public IntPtr serial; public int send_event; public IntPtr display; public IntPtr window, root, subwindow;
			public IntPtr time; public int x, y, x_root, y_root; public uint state, button; public int same_screen;
		}

		private static int clickTime;

		/// <summary>Gives the window the keyboard, as a window manager does for the window the user works in</summary>
		public static void GiveKeyboardTo(Control window)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			XSetInputFocus(display, window.Handle, 2, IntPtr.Zero);
			XCloseDisplay(display);
		}

		/// <summary>A button press and release sent to the control's X window, as the X server sends a click, handled at once,
		/// or, byTheLoop, left to the running message loop (as the program's Application.Run takes clicks)</summary>
		public static void MouseClick(Control control, bool byTheLoop = false)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			clickTime += 5000;	// clicks seconds apart, no double click
			var click = new XButtonEvent { window = control.Handle, display = display, x = control.Width / 2, y = control.Height / 2, button = 1, same_screen = 1,
				time = (IntPtr)clickTime };
			foreach (int type in new[] { 4, 5 })	// ButtonPress, ButtonRelease
			{
				click.type = type;
				click.state = type == 5 ? 1u << 8 : 0;	// Button1Mask while released
				XSendEvent(display, control.Handle, false, (IntPtr)(type == 4 ? 1 << 2 : 1 << 3), ref click);
				XFlush(display);
				Thread.Sleep(50);
				if (!byTheLoop)
					Application.DoEvents();
			}
			XCloseDisplay(display);
		}
		#endregion
	}
}
