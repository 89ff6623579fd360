/*
 * Checks that LanguageId builds the tag zh-Hans-TW-pinyin from a language code plus chosen script,
 * region and variant names, that it reads each subtag back, and that a numeric region is parsed
 * from a code string.
 */
using NUnit.Framework;
using Paratext.Data.Languages;

namespace ParatextData.Tests
{
	[TestFixture]
	public class LanguageIdTests
	{
		[Test]
		public void ChosenSubtagNamesMakeTheTagAndReadBack()
		{
			var id = new LanguageId("zh", "Han (Simplified variant)", "Taiwan", "pinyin", true);

			Assert.That(id.Id, Is.EqualTo("zh-Hans-TW-pinyin"));
			Assert.That(new[] { id.Script, id.Region, id.Variant }, Is.EqualTo(new[] { "Hans", "TW", "pinyin" }));
			Assert.That(LanguageId.FromEthnologueCode("en-001").Region, Is.EqualTo("001"));
		}
	}
}
