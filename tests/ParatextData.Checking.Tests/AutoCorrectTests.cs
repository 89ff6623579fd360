/*
 * Checks that AutoCorrectAdapter rewrites text by a project's AutoCorrect.txt rules, written as
 * find-->replace with # lines as comments, and that its Greek instance turns typed Latin letters
 * into Greek, returning the new text and caret.
 */
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.AutoCorrect;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class AutoCorrectTests : CheckingTestBase
	{
		[Test]
		public void TypedTextIsCorrectedByTheProjectsRulesAndTheGreekOnes()
		{
			File.WriteAllText(Path.Combine(projectsFolder, "CHK", "AutoCorrect.txt"), "# rules\nteh-->the\n<<-->\u201C\n");
			var autoCorrect = new AutoCorrectAdapter(ScrTextCollection.Get("CHK"));

			Assert.That(autoCorrect.AutoCorrect("In teh end", 6, out string text, out int caret), Is.True);
			// teh and the have the same length, so the caret stays at 6, just after the replaced
			// word.
			Assert.That(text + "|" + caret, Is.EqualTo("In the end|6"));
			// The two characters << become one quote mark, so the text shrinks by one and the
			// caret moves back from 10 to 9.
			Assert.That(autoCorrect.AutoCorrect("He said <<", 10, out text, out caret) && text == "He said \u201C" && caret == 9, Is.True);
			Assert.That(autoCorrect.AutoCorrect("tea", 3, out text, out caret), Is.False);

			string typed = "";
			// Each letter is fed as if just typed at the end, with the caret at the new length;
			// when nothing is corrected the plain letter is appended.
			foreach (char c in "logos ")
				typed = AutoCorrectAdapter.Greek.AutoCorrect(typed + c, typed.Length + 1, out text, out caret) ? text : typed + c;
			Assert.That(typed, Is.EqualTo("\u03BB\u03BF\u03B3\u03BF\u03C2 "), "final sigma at the word end");
		}
	}
}
