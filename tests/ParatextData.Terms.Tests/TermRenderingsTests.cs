/*
 * Tests term renderings for a project whose Matthew 2 verses contain "rey". A rendering for the
 * major biblical term βασιλεύς is edited under UpdateLock, saved, and read back through a new
 * TermRenderings together with its change history, its denied verse and its glossary word. The
 * note is stripped from the rendering entry to find the word in the term's verse that is not
 * denied, and a glossary book written afterwards supplies the definition.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using SIL.Scripture;

namespace ParatextData.Terms.Tests
{
	[TestFixture]
	public class TermRenderingsTests
	{
		private string projectsFolder;

		[SetUp]
		public void CreateProject()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "TermsTests-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projectsFolder, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ff</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"),
				"\\id MAT\n\\c 2\n\\v 1 Llegaron unos magos.\n\\v 2 ¿Dónde está el rey de los judíos?\n");
			ScrTextCollection.Initialize(projectsFolder, false);
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}

		[Test]
		public void RenderingIsSavedAndFoundInTheTermsVerse()
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			Term king = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major)).Get("βασιλεύς");
			TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
			// The edits are made while the update lock is held; IsModified afterwards shows that
			// they are still unsaved.
			using (renderings.UpdateLock())
			{
				TermRendering rendering = renderings.GetRendering(king.Id);
				rendering.RenderingsEntries = new[] { "rey (title)", "monarca" };
				// PerformAsUser makes the change record the given project user name, which the
				// history check below reads back.
				RegistrationInfo.PerformAsUser("Ann", () => rendering.Changes.Add(
					new TermRenderingChange(new string[0], rendering.RenderingsEntries, "", scrText)));
				// Denials hold BBBCCCVVV numbers, the same form compared with VerseRef.BBBCCCVVV
				// below.
				rendering.Denials.Add(40001006);
				rendering.Glossary = "rey";
			}
			Assert.That(renderings.IsModified);
			scrText.Reload(); // (as saving an inventory does) changes not yet saved stay
			Assert.That(renderings.GetRendering(king.Id).RenderingsEntries, Is.EqualTo(new[] { "rey (title)", "monarca" }));
			renderings.Save();
			renderings.CancelChanges();

			// After Save and CancelChanges, GetTermRenderings returns a different instance, so the
			// checks below see what was saved.
			TermRenderings reloaded = TermRenderings.GetTermRenderings(scrText);
			Assert.That(reloaded, Is.Not.SameAs(renderings));
			TermRendering saved = reloaded.GetRendering(king.Id);
			Assert.That(saved.RenderingsEntries, Is.EqualTo(new[] { "rey (title)", "monarca" }));
			Assert.That(saved.Denials, Is.EqualTo(new[] { 40001006 }));
			// the history tells of the project's user (not the computer's login)
			Assert.That(saved.Changes.Single().UserName, Is.EqualTo("Ann"));

			// "rey (title)" splits into the entry "rey" and the note "title"; the verse must
			// contain the entry with a space on each side.
			string entry = TermRendering.RemoveNotesFromRenderingEntry(saved.RenderingsEntries.First(), out string note);
			Assert.That(note, Is.EqualTo("title"));
			VerseRef verse = king.VerseRefs().Single(v => !saved.Denials.Contains(v.BBBCCCVVV));
			Assert.That(scrText.GetText(verse, false), Does.Contain(" " + entry + " "));

			// The definition of "rey" runs from its \k entry up to the next \k entry and includes
			// the plain \p paragraph between them.
			File.WriteAllText(scrText.BookFilePath(Canon.BookIdToNumber("GLO")),
				"\\id GLO\n\\p \\k rey\\k* Gobernante de un reino.\n\\p Lo hereda.\n\\p \\k reina\\k* Esposa del rey.\n");
			Assert.That(new GlossaryParser(scrText).GetDefinition(saved.Glossary), Is.EqualTo("Gobernante de un reino.\n\\p Lo hereda."));
		}

		[Test]
		public void RenderingWithNoteNotAtItsEndIsRefused()
		{
			// A note in parentheses followed by more text is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => TermRendering.RemoveNotesFromRenderingEntry("rey (title) de", out _));
		}
	}
}
