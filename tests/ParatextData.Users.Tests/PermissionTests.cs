/*
 * Checks per-chapter edit permissions read from a project's permission file. A translator has
 * Manual and Automatic chapters, and an observer has an entry that still gives no edit. A Normal
 * licence file counts as Unlicensed when the registry server refuses it. Permissions set for every
 * chapter are saved and reloaded.
 */
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;
using SIL.Scripture;

namespace ParatextData.Users.Tests
{
	public partial class ServerAccessTests
	{
		[Test]
		public void ProjectPermissions_AreKeptPerChapter_AndUnconfirmedLicenceCountsForNothing()
		{
			string projects = Path.Combine(folder, "projects");
			string project = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ff</Guid></ScriptureText>");
			// The translator has Manual on chapter 2 and Automatic on chapter 3; the observer has
			// a Manual entry with Chapters '0'.
			File.WriteAllText(Path.Combine(project, PermissionManager.FileName),
				"<ProjectUserAccess><User UserName='Ann' Role='Translator'><Edit Set='Manual' Book='40' Chapters='2' /><Edit Set='Automatic' Book='40' Chapters='3' /></User>" +
				"<User UserName='Obs' Role='Observer'><Edit Set='Manual' Book='40' Chapters='0' /></User></ProjectUserAccess>");
			// The licence file says Normal, but the assert below shows it unlicensed once the
			// registry refuses it.
			File.WriteAllText(Path.Combine(project, ProjectLicense.FileName), "{\"projectId\":\"00FF\",\"type\":\"Normal\"}");
			ScrTextCollection.Initialize(projects, false);
			// The default user is not registered here, so registry requests are refused by the
			// local server.
			RegistryServer.Initialize(null, RegistrationInfo.DefaultUser);
			ProjectPermissionManager permissions = ScrTextCollection.Find("ABC").Permissions;

			Assert.That(permissions.CanEdit(40, 2, "Ann", PermissionSet.Merged), Is.True);
			Assert.That(permissions.CanEdit(40, 1, "Ann", PermissionSet.Merged), Is.False);
			// the edit checks of cross references (Auto) and derived translations (ManuallyEdited) ask what lets the user edit
			Assert.That(permissions.CanEdit(40, 2, "Ann", PermissionSet.Auto) && permissions.CanEdit(40, 3, "Ann", PermissionSet.ManuallyEdited), Is.True);
			Assert.That(permissions.CanEdit(40, 2, "Obs", PermissionSet.Merged), Is.False, "observers never edit");
			// The counter is shared by the whole fixture, so the test compares against its value
			// at this point.
			int refusedBefore = server.RegistryRequestsRefused;
			Assert.That(permissions.LicenseType, Is.EqualTo(ProjectLicenseType.Unlicensed));
			Assert.That(server.RegistryRequestsRefused, Is.GreaterThan(refusedBefore), "the registry server was asked and refused");

			// Every chapter of book 40 in English versification gets Manual permission, one
			// chapter at a time.
			for (int chapter = 1; chapter <= ScrVers.English.GetLastChapter(40); chapter++)
				permissions.SetPermission("Ann", 40, chapter, ScrVers.English, PermissionSet.Manual, true);
			permissions.Save();

			// A new manager reads the file that Save wrote.
			var reloaded = new ProjectPermissionManager(ScrTextCollection.Find("ABC"));
			Assert.That(reloaded.GetEditableChapterCount(40, PermissionSet.Manual, "Ann"), Is.EqualTo(-1), "all chapters make the whole book");
		}
	}
}
