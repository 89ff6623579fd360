/*
 * Sets up a temporary project with Matthew, makes its study Bible project, and commits two
 * revisions: the first without the additions file, the second with one footnote on MAT 1:1. It
 * then builds the internal verse log form by reflection and runs its search directly on the test
 * thread. Alerts records the messages the search shows. The test expects exactly one message,
 * "Invalid rev", and the search element enabled again afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.StudyBibleTools;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;
using quavitra;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Study Bible verse log (Tools menu); needs Mercurial ("hg").</summary>
	[TestFixture]
	public class StudyBibleVerseLogTests
	{
		[Test]
		public void SearchThatFailsSaysWhyAndCanBeRunAgain()
		{
			// A GUID-named folder keeps each run apart, and the finally block deletes it even when
			// an assertion fails.
			string projects = Path.Combine(Path.GetTempPath(), "sbl019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>05bl</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One\n");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText additions;
				// The form is only needed to make the study Bible project, so it is disposed at
				// once and only the returned ScrText is kept.
				using (var form = new StudyBibleForm(ScrTextCollection.Get("ABC")))
					additions = form.CreateProject("ABCSB", "ABC Study Bible");
				// the project's first revision has no additions file
				VersionedText versionedText = VersioningManager.Get(additions);
				versionedText.Commit("Created");
				additions.FileManager.WriteAllText("StudyBibleAdditions.xml", "<StudyBibleAdditions/>");
				var note = new UsfmModify { Type = ModificationType.AddUsfm };
				note.Attachment.Type = AttachmentType.Word;
				note.Attachment.VerseRefStr = "MAT 1:1";
				note.Attachment.SelectedText = "One";
				note.SetUsfmContent("\\f + \\ft a note\\f*", null, 40, false);
				additions.StudyBibleOperations.AddAddition(note);
				// Save writes the additions to disk, so the next commit has a change to record,
				// and the assertion requires that it records one.
				additions.StudyBibleOperations.Save(-1, false);
				Assert.That(versionedText.Commit("Added a note"), Is.True);

				// the form is internal: made as the Tools menu makes it; the search runs as the Search button runs it
				// (here on the UI thread, after the button has been disabled)
				ProgressUtils.Implementation = new ProgressUtilsImpl();
				Type formType = typeof(StudyBibleForm).Assembly.GetType("Paratext.StudyBibleTools.StudyBibleVerseLogForm");
				using (var log = (Form)Activator.CreateInstance(formType, additions))
				{
					log.Show();
					var page = log.Controls.OfType<HtmlEditorAdaptor>().Single().DocumentHTML;
					// The search element is disabled here, so the last assertion shows that the
					// search clears the attribute even when it fails.
					page.GetElementByID("search").SetAttribute("disabled", "", 0);
					// GetField with only a name finds public fields only, so these two must be
					// public instance fields of the form.
					formType.GetField("_verseRef").SetValue(log, new VerseRef("MAT 1:1", additions.Settings.Versification));
					formType.GetField("_numberOfRevs").SetValue(log, 10);
					// ThreadedPopulate runs synchronously, and Alerts answers each message with OK
					// instead of showing a dialog, so the failure cannot block the test.
					List<string> alerts = Alerts(() => formType.GetMethod("ThreadedPopulate").Invoke(log, null));
					Assert.That(alerts, Is.EqualTo(new[] { "Invalid rev" }));
					Assert.That(page.GetElementByID("search").HasAttribute("disabled"), Is.False);
				}
			}
			finally
			{
				// Puts back the default progress implementation that replaced it above.
				ProgressUtils.ResetImplementation();
				Directory.Delete(projects, true);
			}
		}
	}
}
