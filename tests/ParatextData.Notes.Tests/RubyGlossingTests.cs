/*
 * Writes a Matthew file with ruby glosses, creates the glosses file and reads the glosses back
 * through a freshly loaded project.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Ruby;

namespace ParatextData.Notes.Tests
{
	[TestFixture]
	public class RubyGlossingTests : TestProjectBase
	{
		[Test]
		public void GlossesOfTheTextAreReadBackFromTheGlossesFile()
		{
			// 天地 appears three times, twice with the reading ten:chi and once with ame:tsuchi.
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATABC.SFM"),
				"\\id MAT\n\\c 1\n\\v 1 \\rb 天地|ten:chi\\rb* \\rb 天地|ame:tsuchi\\rb* \\rb 天地|ten:chi\\rb*\n");
			RubyGlossing.EnsureFileExists(scrText);
			// the projects folder loaded afresh, as at the next start (another folder in between)
			ScrTextCollection.Initialize(Directory.CreateDirectory(Path.Combine(projectsFolder, "_other")).FullName, false);
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText reread = ScrTextCollection.Get("ABC");
			Assert.That(reread, Is.Not.SameAs(scrText));

			Assert.That(RubyGlossing.HasGlosses(reread), Is.True);
			// Meanings are listed by occurrence count, highest first: ten:chi with 2, then
			// ame:tsuchi with 1.
			Assert.That(reread.RubyGlossing.GetMeaningsByCount("天地").Select(m => m.Meaning.Text + "=" + m.OccursCount),
				Is.EqualTo(new[] { "ten:chi=2", "ame:tsuchi=1" }));
			// Offsets are character positions in the string: 天地 at 1 has a gloss, while 人 at 3 has
			// none and shows as "-".
			Assert.That(reread.RubyGlossing.FindRubyLocationsInText("a天地人").Select(l => l.Offset + (l.Ruby?.BaseText ?? "-")),
				Is.EqualTo(new[] { "1天地", "3-" }));
		}
	}
}
