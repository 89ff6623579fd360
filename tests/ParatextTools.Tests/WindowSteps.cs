using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace ParatextTools.Tests
{
	/// <summary>Steps the main program's window tests share: waiting for a window a job opens, running the program's
	/// message loop, finding a window's controls</summary>
	internal static class WindowSteps
	{
		/// <summary>Runs the job; the first window of type T it opens (modal or not) is closed, with the windows it opened,
		/// and its title given back</summary>
		public static string Opens<T>(Action job) where T : Form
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
			Assert.That(found, Is.Not.Null, typeof(T).Name + " did not open");
			return title;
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
	}
}
