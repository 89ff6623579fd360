/*
 * Drives the text window and resource installation through real Windows Forms input.
 * TypingAndResourcesTests builds the TYP project in a temp folder and hosts a TextForm inside a
 * shown Form. It sends keystrokes with SendKeys while pumping messages, saves, and reads the book
 * file back; one test installs a zipped resource and checks that typing leaves it unchanged and
 * its history menu item disabled. ResourceServerTests starts the whole program and points the DBL
 * server at a local StandInServer serving a folder. It clicks the install menu item and drives the
 * dialog from a timer inside its own message loop. Both restore the global progress and internet
 * settings they change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Data;
using ICSharpCode.SharpZipLib.Zip;
using Paratext.FileMenu;
using ServerStandIns;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Typing into the text window, and installing resources from the resource server</summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class TypingAndResourcesTests
	{
		/// <summary>
		/// Per-test temp folder used as the projects root.
		/// </summary>
		private string projects;
		/// <summary>
		/// ProgressUtils.Implementation is static, so the earlier value is kept here and restored
		/// in TearDown.
		/// </summary>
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

		/// <summary>
		/// Runs queued messages and idle handlers twenty times, so that focus changes, key events
		/// and idle-time updates settle before the next step; the count is fixed and does not wait
		/// on any condition.
		/// </summary>
		private static void Pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
		}

		/// <summary>Makes the project TYP with MAT 1:1-2 and gives its book file</summary>
		private string TypProject(out ScrText scrText)
		{
			Directory.CreateDirectory(Path.Combine(projects, "TYP"));
			File.WriteAllText(Path.Combine(projects, "TYP", "Settings.xml"),
				"<ScriptureText><Name>TYP</Name><Guid>0e5f</Guid><FileNamePostPart>TYP.SFM</FileNamePostPart></ScriptureText>");
			// Re-initializes the collection on this test's folder after Settings.xml is written,
			// so Get finds TYP.
			ScrTextCollection.Initialize(projects, false);
			scrText = ScrTextCollection.Get("TYP");
			// The book path comes from the project's own file naming, so the test writes the file
			// the window loads and saves; the CRLF line ends are what the typing assertions match.
			string book = Path.Combine(projects, "TYP", scrText.Settings.BookFileName(40));
			File.WriteAllText(book, "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 First verse.\r\n\\v 2 Second verse.\r\n");
			return book;
		}

		[Test]
		public void TypedVerseTextReachesTheBookFile()
		{
			string book = TypProject(out ScrText scrText);
			// each key as the keyboard gives it: its key down, character and key up
			TypeInTextWindow(scrText, window => { }, "N", "e", "w", "x", "{BACKSPACE}", " ");
			StringAssert.Contains("\\v 2 New Second verse.", File.ReadAllText(book));
		}

		/// <summary>Opens the text window on MAT 1:2 of the project, types the keys there and saves; then the window
		/// is given to the check</summary>
		private static void TypeInTextWindow(ScrText scrText, Action<TextForm> check, params string[] keys)
		{
			using (var host = new Form())
			{
				host.Show();
				// TopLevel false lets the window be a child control of host; it opens at MAT 1:2
				// in the project's versification.
				var window = new TextForm(scrText, new VerseRef(40, 1, 2, scrText.Settings.Versification)) { TopLevel = false, Visible = true };
				host.Controls.Add(window);
				Pump();
				// The host must hold the keyboard before the editor can take focus, since SendKeys
				// goes to the active window.
				GiveKeyboardTo(host);
				Pump();
				window.Editor.SetFocus();
				Pump();
				foreach (string key in keys)
				{
					// SendWait returns once the keys are processed; braces name special keys such
					// as {ENTER} and {BACKSPACE}.
					SendKeys.SendWait(key);
					Pump();
				}
				// Save writes the book file before the check runs, and before using disposes the
				// host and window.
				window.Save();
				check(window);
			}
		}

		[Test]
		public void EnterTypedInAVerseBreaksTheParagraphAtTheCaret()
		{
			string book = TypProject(out ScrText scrText);
			TypeInTextWindow(scrText, window => { }, "H", "i", "{ENTER}", "N", "e", "w", " ");
			// Enter after Hi splits verse 2: Hi stays with \v 2, and a new \p begins before the
			// rest of the verse.
			StringAssert.Contains("\\v 2 Hi\r\n\\p New Second verse.", File.ReadAllText(book));
		}

		[Test]
		public void BackspaceAfterEnterTakesTheBreakBack()
		{
			string book = TypProject(out ScrText scrText);
			// at the verse's start, then inside its text
			TypeInTextWindow(scrText, window => { }, "{ENTER}", "{BACKSPACE}", "H", "i", "{ENTER}", "{BACKSPACE}", " ");
			StringAssert.Contains("\\p\r\n\\v 1 First verse.\r\n\\v 2 Hi Second verse.", File.ReadAllText(book));
		}

		[Test]
		public void InstalledResourceIsNotWrittenByTypingNorMarkedInHistory()
		{
			ScrTextCollection.Initialize(projects, false);
			string resourceFile = Path.Combine(projects, "RES.p8z");
			// The resource is a zip holding a Settings.xml and one SFM book, with the same MAT
			// text as TYP.
			using (var zip = new ZipOutputStream(File.Create(resourceFile)))
			{
				foreach (var entry in new Dictionary<string, string> {
					{ "Settings.xml", "<ScriptureText><Name>RES</Name><Guid>0e7f</Guid><FileNamePostPart>RES.SFM</FileNamePostPart></ScriptureText>" },
					{ "41MATRES.SFM", "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 First verse.\r\n\\v 2 Second verse.\r\n" } })
				{
					zip.PutNextEntry(new ZipEntry(entry.Key));
					byte[] bytes = Encoding.UTF8.GetBytes(entry.Value);
					zip.Write(bytes, 0, bytes.Length);
				}
			}
			// Install unpacks the zip under ResourcesDirectory into RES, where the book file is
			// read next.
			new Paratext.Data.Archiving.InstallableResource(resourceFile, null, null, null).Install();
			string book = Path.Combine(ScrTextCollection.ResourcesDirectory, "RES", "41MATRES.SFM");
			// The text before typing, compared afterwards to show that nothing was written.
			string text = File.ReadAllText(book);
			bool markPointEnabled = true;
			TypeInTextWindow(ScrTextCollection.Get("RES"), window =>
			{
				window.UpdateMenuStatus();	// as the opened menu does
				Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> all = null;
				// Flattens the menu items and all their drop-downs recursively; the variable is
				// declared null first so the lambda can call itself.
				all = items => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? all(d.DropDownItems) : new ToolStripItem[0]));
				// Single throws if the item is missing or appears twice, which fails the test
				// instead of reading the wrong item.
				markPointEnabled = window.Menus.SelectMany(m => all(m.Items)).Single(i => i.Name == "markPointInHistoryToolStripMenuItem").Enabled;
			}, "N", "e", "w", " ");
			Assert.That(File.ReadAllText(book), Is.EqualTo(text));
			Assert.That(markPointEnabled, Is.False);
		}
	}

	/// <summary>Download/Install resources, from the main window's menu, with the resource server's resources</summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class ResourceServerTests
	{

		/// <summary>The program's start hands the internet settings to the server clients: here, after they changed</summary>
		private static void SetUpServerAccess()
		{
			// RESTClient.Setup takes the current InternetAccess values; it is called after the
			// test changes them and again in finally after they are restored.
			RESTClient.Setup(InternetAccess.Status, InternetAccess.ProxyMode, InternetAccess.ProxyHost,
				InternetAccess.ProxyPort, InternetAccess.ProxyUsername, InternetAccess.ProxyPassword);
		}

		[Test]
		public void ResourceOfTheResourceServerIsInstalledAndItsWindowOpens()
		{
			string projects = ProgramStart.MakeProjectsFolder();	// removed at the end
			string served = Path.Combine(Path.GetTempPath(), "ck030s-" + Guid.NewGuid().ToString("N"));
			string api = Path.Combine(served, "dbl", "api");
			Directory.CreateDirectory(Path.Combine(api, "resource"));
			// The served folder lays out dbl/api: the resources file lists SRVR, and
			// resource/SRVR.p8z holds its zip.
			File.WriteAllText(Path.Combine(api, "resources"), "{\"resources\":[{\"name\":\"SRVR\",\"fullname\":\"Served\",\"version\":\"1.0\"}]}");
			using (var zip = new ZipOutputStream(File.Create(Path.Combine(api, "resource", "SRVR.p8z"))))
			{
				zip.PutNextEntry(new ZipEntry("Settings.xml"));
				byte[] settings = Encoding.UTF8.GetBytes("<ScriptureText><Name>SRVR</Name><Guid>0e6f</Guid></ScriptureText>");
				zip.Write(settings, 0, settings.Length);
			}
			// A listener bound to port 0 gets a free loopback port from the OS; it is stopped at
			// once so the StandInServer can bind that port.
			var portFinder = new TcpListener(IPAddress.Loopback, 0);
			portFinder.Start();
			int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
			portFinder.Stop();
			// These global settings are restored in finally, so later tests see the original
			// internet use and DBL server.
			InternetUse use = InternetAccess.RawStatus;
			string dblServer = InternetAccess.OverrideDBLServer;
			PtxUtils.Progress.ProgressUtils previous = PtxUtils.Progress.ProgressUtils.Implementation;
			MainForm main = null;
			try
			{
				using (var server = new StandInServer(port, served))
				{
					ProgramStart.Run();
					PtxUtils.Progress.ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
					main = new MainForm();
					main.Show();
					// the user's settings: internet use, and the DBL server the resources come from
					InternetAccess.RawStatus = InternetUse.Unrestricted;
					// The DBL server override points at the local server's dbl/ path, which
					// matches the served folder layout.
					InternetAccess.OverrideDBLServer = server.BaseAddress + "dbl/";
					SetUpServerAccess();
					// The menu item is a private field, read by reflection, so the click goes
					// through the menu's own handler.
					var menuItem = (ToolStripItem)typeof(MainForm).GetField("installResourcesToolStripMenuItem",
						BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
					// An ApplicationContext with no main form: Application.Run(loop) pumps
					// messages until the timer calls ExitThread.
					var loop = new ApplicationContext();
					int ticks = 0;
					Exception failure = null;
					using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
					{
						// in the window that opens the user checks the server's resource and installs it
						timer.Tick += (s, e) =>
						{
							// Each tick looks for a visible install dialog; SRVR may not be listed
							// until the server's list has loaded.
							InstallResourcesForm form = Application.OpenForms.OfType<InstallResourcesForm>().FirstOrDefault(f => f.Visible);
							try
							{
								ListViewItem item = form == null ? null : Descendants(form).OfType<ListView>().Single().Items.Cast<ListViewItem>()
									.FirstOrDefault(i => i.Text == "SRVR");
								// Once SRVR is listed it is checked and Install pressed, which
								// ends this tick; later ticks look again.
								if (item != null)
								{
									item.Checked = true;
									Descendants(form).OfType<Button>().Single(b => b.Text == "Install").PerformClick();
									return;
								}
								// Keeps waiting while ticks stay under 100 (about 10 s at 100 ms)
								// and either a dialog is still open or no SRVR window exists yet;
								// once the window appears or the time runs out, it falls through
								// to shut down.
								if (++ticks < 100 && (form != null || !main.Windows.ParatextWindows.Any(w => w.ScriptureText?.Name == "SRVR")))
									return;
							}
							catch (Exception ex)
							{
								// An exception thrown on the UI thread is kept here and rethrown
								// after the loop ends.
								failure = ex;
							}
							// an open dialog is closed first: its own loop would take the loop's end
							if (form != null)
							{
								form.CancelButton.PerformClick();
								return;
							}
							// The loop ends only once no dialog is left.
							timer.Stop();
							loop.ExitThread();
						};
						timer.Start();
						// BeginInvoke queues the click to run inside Application.Run, so the modal
						// dialog it opens is driven by the timer that is already started.
						main.BeginInvoke((Action)(() =>
						{
							main.UpdateMenuStatus();	// as the opened menu does
							menuItem.PerformClick();
						}));
						Application.Run(loop);
					}
					// ExceptionDispatchInfo rethrows the kept exception with its original stack
					// trace.
					if (failure != null)
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
					Assert.That(File.Exists(Path.Combine(ScrTextCollection.ResourcesDirectory, "SRVR", "Settings.xml")), Is.True);
					Assert.That(main.Windows.ParatextWindows.Select(w => w.ScriptureText?.Name), Has.Member("SRVR"));
				}
			}
			finally
			{
				// Runs even on failure: closes the main window, restores progress, internet
				// settings and client setup, ends the program and deletes both folders.
				main?.Close();
				main?.Dispose();
				PtxUtils.Progress.ProgressUtils.Implementation = previous;
				InternetAccess.RawStatus = use;
				InternetAccess.OverrideDBLServer = dblServer;
				SetUpServerAccess();
				ProgramStart.End();
				Directory.Delete(projects, true);
				Directory.Delete(served, true);
			}
		}
	}
}
