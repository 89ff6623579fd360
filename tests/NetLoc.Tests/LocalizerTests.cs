/*
 * Tests the localizer with language files written to a random temp folder: a German file saved as
 * LocLanguage XML, and a French file saved as XLIFF. SetUp remembers Localizer.Default and
 * TearDown puts it back, because the test replaces the static default that Localizer.Str reads.
 * The tests check lookup, fallback to the English text, language switching with its event, and the
 * machine-translation mark.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;
using NetLoc;

namespace NetLoc.Tests
{
	[TestFixture]
	public class LocalizerTests
	{
		private string locData;
		/// <summary>
		/// The default localizer from before the test, restored in TearDown.
		/// </summary>
		private Localizer previous;

		[SetUp]
		public void SetUp()
		{
			previous = Localizer.Default;
			locData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(locData);
			new LocLanguage
			{
				Id = "de",
				CombinedName = "Deutsch (German)",
				Entries = new[]
				{
					new LocLanguageEntry("Form_Save", "Speichern"),
					new LocLanguageEntry("Form_Count", "{0} Dateien"),   // drops the {1} of the English text
					new LocLanguageEntry("Form_Close", "#Schließen"),   // machine translated
				}
			}.Save(Path.Combine(locData, "de.xml"));
			var french = new LocLanguage { Id = "fr", CombinedName = "Français (French)", RightToLeft = false };
			french["Form_Save"] = "Enregistrer";
			// The XLIFF file lists Form_Open as a key with no French text, so a French lookup of
			// it gives the English "Open".
			XLiffFileUtils.SaveXLiffFile(Path.Combine(locData, "fr.xlf"), french,
				new[] { new LocKey("Form_Save", "Save"), new LocKey("Form_Open", "Open") }, "Test", "1.0");
		}

		[TearDown]
		public void TearDown()
		{
			Localizer.Default = previous;
			Directory.Delete(locData, true);
		}

		[Test]
		public void LooksUpTheCurrentLanguageAndFallsBackToTheEnglishText()
		{
			var localizer = new ParatextLocalizer(locData, "de", false);
			Localizer.Default = localizer;
			int changes = 0;
			localizer.LanguageChanged += (sender, e) => changes++;

			Assert.That(Localizer.Str("Form_Save", "Save"), Is.EqualTo("Speichern"));
			Assert.That(Localizer.Str("Form_Open", "Open"), Is.EqualTo("Open"), "missing in German");
			Assert.That(Localizer.Str("Form_Count", "{0} of {1} files"), Is.EqualTo("{0} of {1} files"),
				"a translation that loses a placeholder is not used");

			localizer.LanguageId = "fr";
			// Switching to fr raises LanguageChanged exactly once.
			Assert.That(changes, Is.EqualTo(1));
			Assert.That(Localizer.Str("Form_Save", "Save"), Is.EqualTo("Enregistrer"));
			Assert.That(Localizer.Str("Form_Open", "Open"), Is.EqualTo("Open"));

			localizer.LanguageId = "xx";   // no such file: English
			Assert.That(localizer.LanguageId, Is.EqualTo("en"));
			Assert.That(Localizer.Str("Form_Save", "Save"), Is.EqualTo("Save"));

			// Only de and fr are read from the folder; there is no English file in it.
			Assert.That(localizer.ReadLanguageFiles().Select(l => l.Id), Is.EquivalentTo(new[] { "de", "fr" }));
		}

		[Test]
		public void MachineTranslationsKeepTheirMarkOnlyWhenMarkingIsOn()
		{
			// The third argument turns marking on: when it is off, the leading # of a machine
			// translation is stripped, and when it is on, the # is kept.
			Assert.That(new ParatextLocalizer(locData, "de", false)[new LocKey("Form_Close", "Close")], Is.EqualTo("Schließen"));
			Assert.That(new ParatextLocalizer(locData, "de", true)[new LocKey("Form_Close", "Close")], Is.EqualTo("#Schließen"));
		}
	}
}
