/*
 * Places a per-user file and an unrelated file in the old SafeMode folder and runs the migration.
 * It then checks that the user's file reappears with unchanged content under SimplifiedUi, with
 * the new name prefix, and that the old folder is gone.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.SimplifiedMenusMigrator;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class SimplifiedMenusMigratorTests
	{
		[Test]
		public void OldSafeModeFilesBecomeTheUsersSimplifiedMenusFiles()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019m-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "SafeMode"));
			File.WriteAllText(Path.Combine(projects, "SafeMode", "SafeMode_Bob.xml"), "<SafeMode/>");
			// This file does not follow the per-user name pattern, yet the whole folder is still
			// expected to be removed.
			File.WriteAllText(Path.Combine(projects, "SafeMode", "other.txt"), "");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				SafeModeToSimplifiedMenusMigrator.Migrate();
				Assert.That(File.ReadAllText(Path.Combine(projects, "SimplifiedUi", "SimplifiedUi_Bob.xml")), Is.EqualTo("<SafeMode/>"));
				Assert.That(Directory.Exists(Path.Combine(projects, "SafeMode")), Is.False);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
