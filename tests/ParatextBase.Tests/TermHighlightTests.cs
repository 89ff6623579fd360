/*
 * Checks that term highlighting finds a rendering at the verse the project's own versification
 * gives for a term reference kept in the original numbering. The project's terms list has one
 * term, and the rendering besó is added under the update lock. BiblicalTermAnnotationSource is
 * then asked for the annotations of GEN 31:55 in the project's numbering.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Terms;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class TermHighlightTests
	{
		[Test]
		public void TextCollectionTermHighlight_FindsTheTermAtItsVerseInTheProjectsVersification()
		{
			string folder = Path.Combine(Path.GetTempPath(), "TermHighlight-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "ABC"));
			File.WriteAllText(Path.Combine(folder, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>ab1f</Guid>" +
				"<BiblicalTermsListSetting>Project:ABC:ProjectBiblicalTerms.xml</BiblicalTermsListSetting></ScriptureText>");
			// the terms list gives the verse in the original numbering: GEN 32:1 is GEN 31:55 in the project's English numbering
			File.WriteAllText(Path.Combine(folder, "ABC", "ProjectBiblicalTerms.xml"), "<BiblicalTermsList><Term Id=\"nashaq\">" +
				"<Language>Hebrew</Language><Gloss>kiss</Gloss><References><Verse>001032001</Verse></References></Term></BiblicalTermsList>");
			try
			{
				ScrTextCollection.Initialize(folder, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
				// Renderings are changed only while UpdateLock is held; disposing it ends the
				// update.
				using (renderings.UpdateLock())
					renderings.GetRendering("nashaq").RenderingsEntries = new[] { "besó" };
				// Term highlighting makes the source mark occurrences of the term's renderings.
				var source = new BiblicalTermAnnotationSource(scrText) { Highlight = ProjectTermHighlight.Term };

				var marked = source.GetAnnotations(scrText, new VerseRef("GEN 31:55", scrText.Settings.Versification),
					"\\v 55 Labán besó a sus nietos").Select(a => a.ScriptureSelection.SelectedText);

				// Only the rendering is marked, which shows that the project's GEN 31:55 was
				// matched to the term's reference.
				Assert.That(marked, Is.EqualTo(new[] { "besó" }));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
