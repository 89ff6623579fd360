/*
 * Checks that safe mode disables the controls named in a user's file and enables them again when
 * turned off. Also checks that replacing one user's items with another user's rewrites the target
 * user's file. SetUp makes a new projects folder with the safe-mode subfolder and initializes the
 * collection there before any manager is fetched. UserFile writes the XML list of control paths
 * that a manager reads for its user.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using NUnit.Framework;
using Paratext.Base.SafeMode;
using Paratext.Data;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class SafeModeTests
	{
		private string projects;

		[SetUp]
		public void SetUp()
		{
			projects = Path.Combine(Path.GetTempPath(), "SafeModeTests" + Guid.NewGuid().ToString("N"));
			// UserFile writes into this subfolder, so it must exist first.
			Directory.CreateDirectory(Path.Combine(projects, SafeModeManager.safeModeDirName));
			// The localizer is shared by the whole process and is set only once, by whichever
			// fixture runs first.
			if (Localizer.Default == null)
				Localizer.Default = new ParatextLocalizer(projects, "en");
			ScrTextCollection.Initialize(projects, false);
		}

		private string UserFile(string user, params string[] items)
		{
			string path = Path.Combine(projects, SafeModeManager.safeModeDirName, "SimplifiedUi_" + user + ".xml");
			// Each item becomes an Item element, so /saveButton gives
			// <UnsafeItems><Item>/saveButton</Item></UnsafeItems>; with no items the element is
			// empty.
			File.WriteAllText(path, "<UnsafeItems>" + string.Concat(Array.ConvertAll(items, i => "<Item>" + i + "</Item>")) + "</UnsafeItems>");
			return path;
		}

		[Test]
		public void SafeModeDisablesTheUsersUnsafeButtonsAndTurningItOffEnablesThem()
		{
			// Only the button named saveButton is listed, so closeButton must stay enabled.
			UserFile("Tester", "/saveButton");
			var form = new Form();
			var save = new Button { Name = "saveButton" };
			var close = new Button { Name = "closeButton" };
			form.Controls.Add(save);
			form.Controls.Add(close);
			try
			{
				form.Show();
				SafeModeManager manager = SafeModeManager.Get("Tester");
				manager.SafeMode = true;
				Assert.That(save.Enabled, Is.False);
				Assert.That(close.Enabled, Is.True);
				// Enabling the button directly while safe mode is on must not take effect.
				save.Enabled = true;
				Assert.That(save.Enabled, Is.False, "blocked button stays disabled");
				manager.SafeMode = false;
				Assert.That(save.Enabled, Is.True);
			}
			finally
			{
				form.Close();
			}
		}

		[Test]
		public void ReplacingTheItemsSavesThemToTheUsersFile()
		{
			UserFile("Source", "/printButton");
			string path = UserFile("Target", "/saveButton");
			SafeModeManager.Get("Target").ReplaceWith(SafeModeManager.Get("Source"));
			Assert.That(File.ReadAllText(path), Does.Contain("/printButton").And.Not.Contain("/saveButton"));
		}
	}
}
