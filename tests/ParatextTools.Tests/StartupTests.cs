/*
 * Checks two start-up jobs against throwaway temp folders. The first copies an earlier
 * installation's settings folders into the projects folder under new names: it builds an old
 * settings tree, points the shared locator at it, copies, and then resets the locator and deletes
 * the tree. The second checks that an Hg clone from an address that cannot be reached is classed
 * as a connection problem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of the program's start: taking over an earlier installation's settings, fetching saved settings</summary>
	[TestFixture]
	public class StartupTests
	{
		[Test]
		public void EarlierVersionsSettingsFoldersAreCopiedUnderTheirNewNames()
		{
			// The random suffix gives every run its own root folder, so repeated or parallel runs
			// never share files.
			string root = Path.Combine(Path.GetTempPath(), "ck019s-" + Guid.NewGuid().ToString("N"));
			string projects = Path.Combine(root, "new"), old = Path.Combine(root, "old");
			Directory.CreateDirectory(projects);
			// Only Modules gets a source folder, with a nested file one level down; pluginData is
			// left out on purpose.
			Directory.CreateDirectory(Path.Combine(old, "Modules", "sub"));
			File.WriteAllText(Path.Combine(old, "Modules", "sub", "m.txt"), "module");
			try
			{
				// The copy's destination is the projects folder set here, because the asserts read
				// the copied tree from under it.
				ScrTextCollection.Initialize(projects, false);
				Paratext7ProjectLocator.Default.SettingsDirectory = old;
				Paratext7ProjectLocator.Default.CopyUserSettings(new[] { new KeyValuePair<string, string>("Modules", "_Modules"),
					new KeyValuePair<string, string>("pluginData", "_pluginData") });
				Assert.That(File.ReadAllText(Path.Combine(projects, "_Modules", "sub", "m.txt")), Is.EqualTo("module"));
				// pluginData had no source folder under old, so asking to copy it creates nothing
				// rather than failing.
				Assert.That(Directory.Exists(Path.Combine(projects, "_pluginData")), Is.False);
			}
			finally
			{
				// Default is a shared instance, so its settings folder is cleared before the tree
				// is deleted; later tests then never point at a missing folder.
				Paratext7ProjectLocator.Default.SettingsDirectory = null;
				Directory.Delete(root, true);
			}
		}

		[Test]
		public void ServerOutOfReachIsAConnectionProblem()
		{
			// The start offers to retry fetching the saved settings only on connection problems.
			string target = Path.Combine(Path.GetTempPath(), "ck019h-" + Guid.NewGuid().ToString("N"));
			// A null working folder is passed because a clone needs none; the call must throw, not
			// return a failure code.
			Assert.Throws<HgConnectionException>(() => Hg.Default.RunCommand(null, "clone http://127.0.0.1:1/none \"" + target + "\""));
		}
	}
}
