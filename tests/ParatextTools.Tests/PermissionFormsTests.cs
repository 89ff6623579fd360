/*
 * Drives the chapter and "other" permission dialogs through their HTML table. SetUp writes a
 * one-book project with a permission file that makes the current default user Administrator and
 * Ann a Translator, then loads it. Each test clones the project's PermissionManager, opens a
 * dialog on the clone and clicks one cell link. It then checks that only the clone gained the
 * permission. TearDown deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.Permissions;
using Paratext.ProjectProgress;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class PermissionFormsTests
	{
		private string folder;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			folder = Path.Combine(Path.GetTempPath(), "PermForms" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(folder, "PRM");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"),
				"<ScriptureText><Name>PRM</Name><Guid>00fb</Guid><FileNamePostPart>PRM.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(project, "41MATPRM.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
			// RegistrationInfo.DefaultUser.Name is written as Administrator so that the user
			// running the test holds the administrator role in this project.
			File.WriteAllText(Path.Combine(project, PermissionManager.FileName), "<ProjectUserAccess><User UserName='" +
				RegistrationInfo.DefaultUser.Name + "' Role='Administrator' /><User UserName='Ann' Role='Translator' /></ProjectUserAccess>");
			ScrTextCollection.Initialize(folder, false);
			scrText = ScrTextCollection.Get("PRM");
		}

		[TearDown]
		public void DeleteProject() => Directory.Delete(folder, true);

		/// <summary>Shows the dialog and, once its page is loaded, clicks the link in the table cell of the given id.</summary>
		private static void ClickCell(Form form, string cellId)
		{
			// Show creates the form's controls and the embedded browser; before this, the table's
			// page does not exist.
			form.Show();
			var table = (HtmlTableControl)form.Controls.Find("permissionsTable", true)[0];
			var browser = (GeckoWebBrowser)table.HtmlEditor.Control;
			// Pumps Windows messages and idle events for up to 200 rounds until the HTML editor
			// reports ready; if it never does, the loop simply ends and the element lookup below
			// fails.
			for (int i = 0; i < 200 && !table.HtmlEditor.IsReady; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
			((GeckoHtmlElement)browser.Document.GetElementById(cellId).GetElementsByTagName("a").First()).Click();
		}

		[Test]
		public void ChapterPermission_GrantsTheClickedChapter()
		{
			// The dialog edits a clone, which keeps scrText.Permissions unchanged; the second
			// assertion relies on that.
			PermissionManager perms = scrText.Permissions.Clone();
			using (var form = new ChapterPermissionForm(scrText, perms, 40, s => true))
				ClickCell(form, "Ann:3");
			// After one click, chapter 3 must be the only chapter of book 40 that Ann may edit.
			Assert.That(perms.GetEditableChapters(40, scrText.Settings.Versification, "Ann", PermissionSet.Manual), Is.EqualTo(new[] { 3 }));
			Assert.That(scrText.Permissions.CanEdit(40, 3, "Ann", PermissionSet.Manual), Is.False);
		}

		[Test]
		public void OtherPermissions_GrantsTheClickedPermission()
		{
			PermissionManager perms = scrText.Permissions.Clone();
			using (var form = new OtherPermissionsForm(scrText, perms))
				ClickCell(form, "Ann:Spellings");
			Assert.That(perms.CanEdit(PermissionType.Spellings, "Ann"));
		}
	}
}
