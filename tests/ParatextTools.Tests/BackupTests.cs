/*
 * Exercises project backup and restore end to end on throwaway projects folders. Each test writes
 * a minimal Settings.xml and book files, initializes ScrTextCollection on that folder, then drives
 * Backup.BackupScrText, Restorer or BackupForm and inspects the resulting zip or project. Every
 * folder name carries a fresh GUID so runs never share files, and the whole folder is deleted in
 * finally even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using Paratext.BackupRestore;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class BackupTests
	{
		[Test]
		public void BackupHoldsTheSelectedBooksAndTheProjectFiles()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				// Settings.xml gives the book file name suffix, so ScrTextCollection sees
				// 41MATABC.SFM and 42MRKABC.SFM as books of ABC; custom.sty is an extra project
				// file that is not a book.
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00dd</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
				File.WriteAllText(Path.Combine(folder, "42MRKABC.SFM"), "\\id MRK\n\\c 1\n\\v 1 One\n");
				File.WriteAllText(Path.Combine(folder, "custom.sty"), "\\Marker x\n");
				ScrTextCollection.Initialize(projects, false);
				string zipPath = Path.Combine(projects, "ABC backup");

				// BookSet(40) selects Matthew alone, so the backup must leave out the Mark file
				// while still carrying Settings.xml and custom.sty. BackupScrText adds the .zip
				// extension itself, which is why the zip is opened at zipPath + ".zip".
				Backup.BackupScrText(ScrTextCollection.Get("ABC"), zipPath, projects, new BookSet(40),
					Backup.IncludeFiguresFlags.None, "test backup", false);

				using (var zip = new ZipFile(zipPath + ".zip"))
				{
					Assert.That(zip.ZipFileComment, Is.EqualTo("test backup"));
					// Is.EquivalentTo ignores order, so only the set of entry names matters.
					Assert.That(zip.Cast<ZipEntry>().Select(e => e.Name),
						Is.EquivalentTo(new[] { "41MATABC.SFM", "Settings.xml", "custom.sty" }));
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void RestoreMakesTheProjectAgainFromItsBackup()
		{
			string projects = Path.Combine(Path.GetTempPath(), "rs019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00dd</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
				ScrTextCollection.Initialize(projects, false);
				string zipPath = Path.Combine(projects, "ABC backup");
				Backup.BackupScrText(ScrTextCollection.Get("ABC"), zipPath, projects, new BookSet(40),
					Backup.IncludeFiguresFlags.None, "test backup", false);
				// With the project folder removed and the collection refreshed, ABC can only come
				// back from the zip.
				Directory.Delete(folder, true);
				ScrTextCollection.RefreshScrTexts();

				using (var restorer = new Restorer(zipPath + ".zip"))
				{
					// A null destination, with every file set to its usual restore choice, makes
					// PerformRestore recreate ABC so the collection can find it again by name.
					restorer.ScrTextDestination = null;
					restorer.AllFiles.ForEach(f => f.RestoreThisFile = f.IsNormallyRestored);
					Assert.That(restorer.ProjectName, Is.EqualTo("ABC"));
					Assert.That(restorer.PerformRestore(), Is.True);
				}

				ScrText restored = ScrTextCollection.Get("ABC");
				Assert.That(restored.Guid.ToString(), Is.EqualTo("00dd"));
				// BookFileName(40) rebuilds Matthew's file name from the restored settings, so
				// this checks that both the settings and the book came back.
				Assert.That(File.ReadAllText(Path.Combine(restored.Directory, restored.Settings.BookFileName(40))), Does.Contain("One"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		/// <summary>
		/// WinForms controls need a single-threaded apartment, hence the STA attribute.
		/// </summary>
		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void BackupFormBacksUpTheProjectItOpensWith()
		{
			string projects = Path.Combine(Path.GetTempPath(), "bf019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00dd</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
				ScrTextCollection.Initialize(projects, false);
				string zipPath = Path.Combine(projects, "form backup.zip");
				using (var form = new BackupForm(ScrTextCollection.Get("ABC")))
				{
					Assert.That(form.cmbProject.SelectedItem, Is.SameAs(ScrTextCollection.Get("ABC")));
					form.txtUserName.Text = "tester";
					// Here the target path already ends in .zip, and the zip is later opened at
					// that exact path.
					form.txtTo.Text = zipPath;
					// The OK handler is not public, so reflection calls it with a null sender,
					// just as a click on OK would run it.
					typeof(BackupForm).GetMethod("cmdOK_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
						.Invoke(form, new object[] { null, EventArgs.Empty });
				}
				using (var zip = new ZipFile(zipPath))
					Assert.That(zip.Cast<ZipEntry>().Select(e => e.Name), Does.Contain("41MATABC.SFM"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
