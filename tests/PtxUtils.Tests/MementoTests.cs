/*
 * Checks that Memento keeps separate named sections in one settings file. Writing TextLists a
 * second time replaces only that section, Other keeps its value, and reading a section never
 * written gives null. The file gets a random temp name and is deleted even when an assertion
 * fails.
 */
using System.IO;
using NUnit.Framework;

namespace PtxUtils.Tests
{
	[TestFixture]
	public class MementoTests
	{
		public class Lists
		{
			public string[] Names;
		}

		[Test]
		public void SectionsOfASettingsFileAreSavedAndReadSeparately()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				Memento.SetXml(new Lists { Names = new[] { "A", "B" } }, path, "TextLists");
				Memento.SetXml(new Lists { Names = new[] { "C" } }, path, "Other");
				Memento.SetXml(new Lists { Names = new[] { "D" } }, path, "TextLists");

				Assert.That(Memento.GetXml<Lists>(path, "TextLists").Names, Is.EqualTo(new[] { "D" }));
				Assert.That(Memento.GetXml<Lists>(path, "Other").Names, Is.EqualTo(new[] { "C" }));
				Assert.That(Memento.GetXml<Lists>(path, "Missing"), Is.Null);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
