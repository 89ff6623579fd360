/*
 * Each test gets its own project folder with one Matthew book of two chapters. The regular
 * expression script is copied from the build output into the collection's checking scripts folder.
 * The regex tool form is then driven through matching, replacing and counting over the project's
 * books. TearDown deletes the folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Data;
using Paratext.RegExPal;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class RegexPalTests
	{
		private string folder;

		[SetUp]
		public void CreateProject()
		{
			folder = Path.Combine(Path.GetTempPath(), "RegexPal" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(folder, "ABC");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00fe</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The numbers 12 and 345 have two and three digits, so the two-or-more-digits pattern
			// used later finds both of them.
			File.WriteAllText(Path.Combine(project, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One 12\n\\c 2\n\\v 1 Two 345\n");
			ScrTextCollection.Initialize(folder, false);
			// The checking scripts folder of the projects folder holds the engine's script, as the
			// program ships it.
			Directory.CreateDirectory(ScrTextCollection.CMSDirectory);
			string bin = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The script must be shipped in the cms folder beside the test assembly; File.Copy
			// throws if it is absent.
			File.Copy(Path.Combine(bin, "cms", "regEx_utf8.py"), Path.Combine(ScrTextCollection.CMSDirectory, "regEx_utf8.py"));
		}

		[TearDown]
		public void DeleteProject() => Directory.Delete(folder, true);

		/// <summary>
		/// Takes the first control of that name at any depth. The cast throws if that control is of
		/// another type.
		/// </summary>
		private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		[Test]
		public void Match_ListsMatchesAndCountExtractCountsProjectBooks()
		{
			using (var form = new RegexPalForm(ScrTextCollection.Get("ABC")))
			{
				form.Show();
				Find<TextBox>(form, "txtRegEx").Text = @"\d+";
				Find<TextBox>(form, "txtData").Text = "a 1 bb 22";
				Find<Button>(form, "cmdMatch").PerformClick();
				// Entries read start-end: text, with an exclusive end. In "a 1 bb 22", "1" sits at
				// index 2, giving 2-3, and "22" starts at 7, giving 7-9.
				Assert.That(Find<ListBox>(form, "lstMatches").Items, Is.EqualTo(new[] { "2-3: 1", "7-9: 22" }));

				// \g<0> is Python's whole-match reference in a replacement template, so each
				// number is wrapped in angle brackets.
				Find<TextBox>(form, "txtReplacement").Text = "<\\g<0>>";
				Find<Button>(form, "cmdReplace").PerformClick();
				Assert.That(Find<TextBox>(form, "txtResults").Text, Is.EqualTo("a <1> bb <22>"));

				Find<TextBox>(form, "txtRegEx").Text = @"\d\d+";
				// Counts over the project's book rather than the data box. With CombineDigits, 12
				// and 345 are counted under one key, which gives the closing "#\t2".
				form.RunCountExtract(RunCountExtractOptions.Count | RunCountExtractOptions.CombineDigits);
				Assert.That(Find<TextBox>(form, "txtResults").Text, Does.EndWith("#\t2"));
			}
		}
	}
}
