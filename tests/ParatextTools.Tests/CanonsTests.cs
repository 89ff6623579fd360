/*
 * Checks that canons chosen in CanonsForm, with one marked as default, are saved with the project
 * and loaded back both by CanonsData.Load and by a new form. A project with no saved canons starts
 * with an empty default list.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.ProjectMenu;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class CanonsTests
	{
		[Test]
		public void ChosenCanonsAndDefaultAreSavedWithTheProject()
		{
			string projects = Path.Combine(Path.GetTempPath(), "cn019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			try
			{
				File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00dd</Guid></ScriptureText>");
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("ABC");

				using (var form = new CanonsForm(scrText))
				{
					Assert.That(form.cmbDefault.Items.Count, Is.Zero);
					form.lstCanons.SetItemChecked(0, true);
					form.lstCanons.SetItemChecked(1, true);
					// The default combo offers the checked canons; the assertions bind index 1
					// here to the canon abbreviated NT.
					form.cmbDefault.SelectedIndex = 1;
					form.SaveCanons();
				}

				CanonsData saved = CanonsData.Load(scrText);
				Assert.That(saved.Canons.Count, Is.EqualTo(2));
				Assert.That(saved.DefaultCanon.Abbreviation, Is.EqualTo("NT"));
				Assert.That(saved.DefaultCanon.Books, Does.Contain("MAT").And.Not.Contain("GEN"));
				using (var form = new CanonsForm(scrText))
					Assert.That(form.cmbDefault.SelectedItem, Is.EqualTo(saved.DefaultCanon.Name));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
