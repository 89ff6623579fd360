using NUnit.Framework;
using Paratext.SourceLanguageTools;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class MarbleLexiconTests
	{
		[Test]
		public void EtcbcHebrewLemmaTransliteratesWithoutItsAccents()
		{
			string plain = "בְּרֵאשִׁית".Normalize(System.Text.NormalizationForm.FormD);
			string accented = "בְּרֵאשִׁ֖ית".Normalize(System.Text.NormalizationForm.FormD);
			Assert.That(modTransliteration.HebrewTrans(accented, true), Is.EqualTo(modTransliteration.HebrewTrans(plain, true)).And.Not.Empty);
			Assert.That(modTransliteration.HebrewTrans(plain, true), Is.EqualTo("bǝrēʾšît"));
		}
	}
}
