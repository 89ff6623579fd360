using System;
using System.IO;
using System.Reflection;
using NetLoc;
using NUnit.Framework;
using Paratext;
using Paratext.Data;

namespace ParatextTools.Tests
{
	/// <summary>The checks the main program offers the parts below it</summary>
	[TestFixture]
	public class ProgramChecksTests
	{
		[Test]
		public void ChapterVerseCheckOfAChapterLooksAtThatChapterOnly()
		{
			string projects = Path.Combine(Path.GetTempPath(), "cvc019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			try
			{
				File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
					"<ScriptureText><Name>ABC</Name><Guid>0cvc</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
				// chapter 1 in order, chapter 2 with a verse out of order
				File.WriteAllText(Path.Combine(projects, "ABC", "41MATABC.SFM"),
					"\\id MAT\n\\c 1\n\\p\n\\v 1 One\n\\v 2 Two\n\\c 2\n\\p\n\\v 2 Two\n\\v 1 One\n");
				if (Localizer.Default == null)
					Localizer.Default = new ParatextLocalizer(projects, "en");
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				// the program's implementation of IParatextAccess (set in its DependencyLookup at start)
				object access = Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Paratext.Program+ParatextAccessImpl"), true);
				MethodInfo cvCheck = access.GetType().GetMethod("CVCheck");
				Assert.That(cvCheck.Invoke(access, new object[] { scrText, 40, 1 }), Is.False);
				Assert.That(cvCheck.Invoke(access, new object[] { scrText, 40, 2 }), Is.True);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
