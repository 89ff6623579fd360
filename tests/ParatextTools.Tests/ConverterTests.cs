/*
 * Checks that the text converter reads its rules from a source project and writes a converted book
 * into a sister project. Each test writes two minimal projects into a fresh temporary folder and
 * points ScrTextCollection at it. It then reads all converter data, converts book 40 and reads
 * that book back from the target project. The folder is deleted in finally whether or not the
 * asserts pass.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Checking;
using Paratext.Data;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ConverterTests
	{
		[Test]
		public void ConvertBook_MovesMarkedMatraAfterConjunctIntoSisterProject()
		{
			// The Guid suffix gives every run its own folder, so runs never see each other's
			// projects.
			string folder = Path.Combine(Path.GetTempPath(), "Converter" + Guid.NewGuid().ToString("N"));
			foreach (string name in new[] { "ABC", "ABC2" })
			{
				Directory.CreateDirectory(Path.Combine(folder, name));
				// Each Settings.xml holds only a name, a guid and a file name suffix. The suffix
				// "ABC.SFM" is what ties "41MATABC.SFM" to project ABC, and GetText(40) reads that
				// file.
				File.WriteAllText(Path.Combine(folder, name, "Settings.xml"), "<ScriptureText><Name>" + name +
					"</Name><Guid>" + name + "0f</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
			}
			// the default final rule moves a %-marked dependent vowel after the consonant cluster following it
			File.WriteAllText(Path.Combine(folder, "ABC", "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 %\u093F\u0915\u094D\u0937\n");
			try
			{
				// This runs only after both project folders are written, so both projects are
				// there to be found by name.
				ScrTextCollection.Initialize(folder, false);
				var data = new TextConverterData(ScrTextCollection.Get("ABC"), ScrTextCollection.Get("ABC2"));
				data.ReadAll();
				// The rules are checked as parsed before any conversion is attempted.
				Assert.That(data.RegexsValid, Is.True);
				data.ConvertBook(40);
				Assert.That(ScrTextCollection.Get("ABC2").GetText(40), Does.Contain("\\v 1 \u0915\u094D\u0937\u093F"));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Test]
		public void ConvertBook_UsesAReplacementSetOffByTwoSpaces()
		{
			string folder = Path.Combine(Path.GetTempPath(), "Converter" + Guid.NewGuid().ToString("N"));
			foreach (string name in new[] { "ABC", "ABC2" })
			{
				// Both projects get a "shared" subfolder, but only the source's folder receives
				// the rules file.
				Directory.CreateDirectory(Path.Combine(folder, name, "shared"));
				File.WriteAllText(Path.Combine(folder, name, "Settings.xml"), "<ScriptureText><Name>" + name +
					"</Name><Guid>" + name + "0f</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
			}
			// One rule line: the pattern and its replacement are separated by two spaces, so "kat"
			// is replaced by "cat" in the verse below.
			File.WriteAllText(Path.Combine(folder, "ABC", "shared", "converterRegexs.txt"), "kat  cat\n");
			File.WriteAllText(Path.Combine(folder, "ABC", "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 the kat sat\n");
			try
			{
				ScrTextCollection.Initialize(folder, false);
				var data = new TextConverterData(ScrTextCollection.Get("ABC"), ScrTextCollection.Get("ABC2"));
				data.ReadAll();
				data.ConvertBook(40);
				Assert.That(ScrTextCollection.Get("ABC2").GetText(40), Does.Contain("\\v 1 the cat sat"));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
