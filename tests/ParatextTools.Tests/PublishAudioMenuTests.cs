/*
 * Drives the audio publishing wizard end to end through the real main window. A temporary projects
 * folder gets one project with a Matthew book, and a separate folder gets one three-byte
 * recording. The project is opened in a text window, and its menu item opens the wizard. The test
 * fills in the audio folder, name and language code, then publishes while a timer answers every
 * modal dialog with OK. The export's metadata.xml, the copied bytes and the workspace's bundle
 * list are then checked. The finally block restores the static internet status and error reporter,
 * and deletes both folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext;
using Paratext.Base.Archiving;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using PtxUtils;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>The DBL publishing wizard run as the user does: main window, project opened in its text window, Project >
	/// Publish audio to DBL..., details, metadata, create (set-up as TextWindowMenuTests does it)</summary>
	[TestFixture]
	public class PublishAudioMenuTests
	{
		/// <summary>
		/// Single throws when no control, or more than one, has that name at any depth, so a
		/// renamed or duplicated button fails the test here.
		/// </summary>
		private static void Click(Control form, string button) => ((Button)form.Controls.Find(button, true).Single()).PerformClick();

		/// <summary>Types the value into the metadata step's field of the label</summary>
		private static void Fill(Control form, string label, string value)
		{
			// The label is matched by prefix, and the first in descendant order wins, so an
			// earlier label that starts with the same text would be picked instead.
			Label labelControl = Descendants(form).OfType<Label>().First(l => l.Text.StartsWith(label));
			var panel = (TableLayoutPanel)labelControl.Parent;
			// The field is the control in column 1 of the label's row, so this relies on each
			// label and its field sharing a row of the same TableLayoutPanel.
			panel.GetControlFromPosition(1, panel.GetRow(labelControl)).Text = value;
		}

		[Test]
		public void TextWindowItemSavesTheProjectsAudioBundle()
		{
			string projects = ProgramStart.MakeProjectsFolder();
			string folder = Path.Combine(Path.GetTempPath(), "PublishAudio" + Guid.NewGuid().ToString("N"));
			string audioFolder = Path.Combine(folder, "audio");
			string exportFolder = Path.Combine(folder, "export");
			Directory.CreateDirectory(audioFolder);
			Directory.CreateDirectory(exportFolder);
			// Three known bytes, so the copy inside the export can be compared byte for byte
			// further down.
			File.WriteAllBytes(Path.Combine(audioFolder, "MAT_001.mp3"), new byte[] { 1, 2, 3 });
			Directory.CreateDirectory(Path.Combine(projects, "PAU"));
			File.WriteAllText(Path.Combine(projects, "PAU", "Settings.xml"), "<ScriptureText><Name>PAU</Name><Guid>0e53</Guid>" +
				"<FileNamePostPart>PAU.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			// The book file name is built from the book number, the book code and the
			// FileNamePostPart of the settings above.
			File.WriteAllText(Path.Combine(projects, "PAU", "41MATPAU.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			// Kept so that the finally block can put back this static setting, which is changed
			// below.
			InternetUse internetUse = InternetAccess.RawStatus;
			MainForm main = null;
			var errors = new List<Exception>();
			ErrorReporter programsReporter = null;
			try
			{
				// Inside the program's start-up, thread exceptions and reported errors both go
				// into errors instead of being shown, and the program's own reporter is kept for
				// the restore.
				ProgramStart.Run(() =>
				{
					((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += (s, e) => errors.Add(e.Exception);
					programsReporter = ErrorReporter.Default;
					ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
				});
				InternetAccess.RawStatus = InternetUse.Never;	// no internet use, so the wizard asks for no DBL login
				main = new MainForm();
				main.Show();
				Application.DoEvents();
				main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = ScrTextCollection.Get("PAU") } }, OpenAsType.Default, false);
				Application.DoEvents();
				TextForm textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
				List<string> alerts = Alerts(() =>
				{
					ClickMenuItem(textWindow, "publishAudioToolStripMenuItem");
					Assert.That(errors, Is.Empty);

					// Single fails if the menu item opened no wizard, or more than one.
					var wizard = Application.OpenForms.OfType<PublishWizardForm>().Single();
					Assert.That(wizard.Text, Is.EqualTo("Publish audio to DBL"));
					wizard.Controls.Find("uiAudioFolder", true).Single().Text = audioFolder;
					Click(wizard, "uiNext");
					Fill(wizard, "Name", "Matthew audio");
					Fill(wizard, "Language code", "eng");
					Click(wizard, "uiNext");
					// the folder dialog answers with the export folder
					var folderDialog = (PtxUtils.UI.FolderBrowserDialogAdapter)typeof(PublishWizardForm)
						.GetField("uiFolderBrowserDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(wizard);
					// Presetting the path on the wizard's private dialog adapter means the dialog,
					// once the timer answers it with OK, yields this folder.
					folderDialog.SelectedPath = exportFolder;
					// The uiPublish click blocks while modal dialogs are open. The timer ticks
					// through their message loop every 500 ms and sets OK on every modal form
					// other than the wizard. ToList copies the forms first, because setting
					// DialogResult closes them.
					using (var timer = new Timer { Interval = 500 })
					{
						timer.Tick += (sender, e) =>
						{
							foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != wizard && f.Modal).ToList())
								dialog.DialogResult = DialogResult.OK;
						};
						timer.Start();
						Click(wizard, "uiPublish");
					}
				});
				Application.DoEvents();

				Assert.That(errors, Is.Empty);
				// The one expected alert is passed as the failure message, so any extra alerts are
				// listed if the count is wrong.
				Assert.That(alerts, Has.Count.EqualTo(1), string.Join("\n", alerts)); // continuing without a login
				// Publishing must create exactly one folder in the export folder.
				string export = Directory.GetDirectories(exportFolder).Single();
				Assert.That(Path.GetFileName(export), Does.StartWith("export_audio_dbl-"));
				XElement metadata = XElement.Load(Path.Combine(export, "metadata.xml"));
				Assert.That(metadata.Element("identification").Element("name").Value, Is.EqualTo("Matthew audio"));
				// The first manifest resource's uri is relative to the export folder, so joining
				// the two finds the copied recording.
				string uri = (string)metadata.Element("manifest").Element("resource").Attribute("uri");
				Assert.That(File.ReadAllBytes(Path.Combine(export, uri)), Is.EqualTo(new byte[] { 1, 2, 3 }));
				// The one recording, MAT_001.mp3, must be placed as the content for Matthew
				// chapter 1.
				Assert.That(metadata.Element("publications").Element("publication").Element("structure").Element("content").Attribute("role").Value,
					Is.EqualTo("MAT 1"));
				// the project's workspace keeps the recordings published
				Assert.That(File.ReadAllText(Path.Combine(projects, "PAU", ".workspace", "bundleFiles.txt")), Does.Contain("MAT_001.mp3"));
			}
			finally
			{
				InternetAccess.RawStatus = internetUse;
				// If the start-up failed before the reporter was kept, programsReporter is null
				// and the current reporter stays.
				ErrorReporter.Default = programsReporter ?? ErrorReporter.Default;
				main?.Close();
				main?.Dispose();
				ProgramStart.End();
				Directory.Delete(projects, true);
				Directory.Delete(folder, true);
			}
		}
	}
}
