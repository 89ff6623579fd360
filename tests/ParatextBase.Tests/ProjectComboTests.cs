/*
 * Checks that the project combo box lists each project as its short name followed by its full name
 * in parentheses, and that setting ScrTextId picks the project with that Guid while null picks
 * none.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Base;
using Paratext.Data;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class ProjectComboTests
	{
		[Test]
		public void ComboListsProjectsByAnnotatedNameAndChoosesById()
		{
			// A folder named by a new GUID keeps projects from other runs and fixtures out of the
			// collection; the finally block deletes it.
			string projects = Path.Combine(Path.GetTempPath(), "ProjectCombo" + Guid.NewGuid().ToString("N"));
			foreach (string name in new[] { "AAA", "BBB" })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><FullName>" + name.ToLower() +
					" text</FullName><Guid>" + name + "1</Guid></ScriptureText>");
			}
			try
			{
				ScrTextCollection.Initialize(projects, false);
				using (var combo = new ScrTextComboBox { AllowNone = true })
				{
					combo.LoadAll();
					// With AllowNone set, the projects follow a first item, so Skip(1) leaves only
					// them: Name AAA with FullName aaa text gives "AAA (aaa text)".
					Assert.That(combo.Items.Cast<string>().Skip(1), Is.EqualTo(new[] { "AAA (aaa text)", "BBB (bbb text)" }));
					combo.ScrTextId = ScrTextCollection.Get("BBB").Guid;
					Assert.That(combo.ScrText.Name, Is.EqualTo("BBB"));
					combo.ScrTextId = null;
					Assert.That(combo.ScrText, Is.Null);
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
