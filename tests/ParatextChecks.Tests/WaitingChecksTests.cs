using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using Paratext.Checks.Checks;

namespace ParatextChecks.Tests
{
	/// <summary>The checks whose classes wait for the quotation and character settings (see the project file).</summary>
	public partial class BasicChecksTests
	{
		[Test]
		public void CharactersCheckReportsAnInvalidCharacter()
		{
			Assert.That(Run(new CharactersCheck()), Has.One.StartsWith("MAT 1:3").And.Contain("\u00A7"));
		}

		[Test]
		public void QuotationCheckReportsUnclosedAndUnopenedQuotes()
		{
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATCHK.SFM"), "\\id MAT\n\\c 1\n\\p\n" +
				"\\v 1 He said, \u201CGo \u2018now.\u201D\n\\v 2 She said \u201Cyes.\n\\p\n\\v 3 Done.\u201D \u201D\n");
			List<string> results = Run(new QuotationCheck());
			Assert.That(results, Has.Count.EqualTo(2));
			Assert.That(results[0], Does.StartWith("MAT 1:1").And.Contain("||\u2018||"));
			Assert.That(results[1], Does.StartWith("MAT 1:3").And.Contain("||\u201D||"));
		}
	}
}
