using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>Typing into the text window, and installing resources from the resource server</summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class TypingAndResourcesTests
	{
		private string projects;
		private PtxUtils.Progress.ProgressUtils previousProgressUtils;

		[SetUp]
		public void MakeProjectsFolder()
		{
			projects = Path.Combine(Path.GetTempPath(), "ck030t-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(projects);
			previousProgressUtils = PtxUtils.Progress.ProgressUtils.Implementation;
			PtxUtils.Progress.ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
		}

		[TearDown]
		public void DeleteProjectsFolder()
		{
			PtxUtils.Progress.ProgressUtils.Implementation = previousProgressUtils;
			Directory.Delete(projects, true);
		}

		private static void Pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
		}

		[DllImport("libX11")]
		private static extern IntPtr XOpenDisplay(IntPtr name);

		[DllImport("libX11")]
		private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

		[DllImport("libX11")]
		private static extern int XCloseDisplay(IntPtr display);

		/// <summary>Gives the form the keyboard, as a window manager does for the window the user works in</summary>
		private static void GiveKeyboardTo(Form form)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			XSetInputFocus(display, form.Handle, 2, IntPtr.Zero);
			XCloseDisplay(display);
			Pump();
		}

		[Test]
		public void TypedVerseTextReachesTheBookFile()
		{
			Directory.CreateDirectory(Path.Combine(projects, "TYP"));
			File.WriteAllText(Path.Combine(projects, "TYP", "Settings.xml"),
				"<ScriptureText><Name>TYP</Name><Guid>0e5f</Guid><FileNamePostPart>TYP.SFM</FileNamePostPart></ScriptureText>");
			ScrTextCollection.Initialize(projects, false);
			ScrText scrText = ScrTextCollection.Get("TYP");
			string book = Path.Combine(projects, "TYP", scrText.Settings.BookFileName(40));
			File.WriteAllText(book, "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 First verse.\r\n\\v 2 Second verse.\r\n");
			using (var host = new Form())
			{
				host.Show();
				var window = new TextForm(scrText, new VerseRef(40, 1, 2, scrText.Settings.Versification)) { TopLevel = false, Visible = true };
				host.Controls.Add(window);
				Pump();
				GiveKeyboardTo(host);
				window.Editor.SetFocus();
				Pump();
				// each key as the keyboard gives it: its key down, character and key up
				foreach (string key in new[] { "N", "e", "w", "x", "{BACKSPACE}", " " })
				{
					SendKeys.SendWait(key);
					Pump();
				}
				window.Save();
				StringAssert.Contains("\\v 2 New Second verse.", File.ReadAllText(book));
			}
		}
	}
}
