/*
 * Checks that choosing a recent file that was deleted since it was opened shows an error box and
 * leaves the form with no index. Opening and disposing a form on a saved file puts the file in the
 * recent files, and the file is then deleted. A timer finds the message box that the menu click
 * shows, reads its text by reflection and closes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NamesIndexTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace NamesIndexTool.Tests
{
	[TestFixture]
	public class RecentFilesTests
	{
		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void RecentFileDeletedSince_IsReportedAsUnreadable()
		{
			string path = Path.Combine(Path.GetTempPath(), "NamesIndexRecent" + Guid.NewGuid().ToString("N") + ".nix");
			NamesIndex.Save(new NamesIndex { TextName = "ABC", Canon = new CustomCanon(new[] { "MAT" }) }, path);
			new MainForm(path).Dispose();   // opening it puts it in the recent files
			File.Delete(path);

			string reported = null;
			using (var form = new MainForm(null))
			using (var timer = new Timer { Interval = 100 })
			{
				form.Show();
				// The box is open while the click is running, so the check has to run from a timer
				// tick. Each tick waits until some form other than the main form is open, then
				// stops the timer so the box is handled once.
				timer.Tick += (s, e) =>
				{
					Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != form);
					if (box == null)
						return;
					timer.Stop();
					// the text the box shows (a field of Mono's message box)
					reported = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
					box.Close();
				};
				timer.Start();
				// The File menu is taken as the first item of the main menu strip, and the recent
				// list is found by its text.
				var file = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
				var recent = file.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Recent files");
				recent.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == path).PerformClick();

				Assert.That(reported, Is.EqualTo("Cannot read " + path));
				Assert.That(form.NamesIndex, Is.Null);
			}
		}
	}
}
