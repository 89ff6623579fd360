using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using Paratext.Data;
using Paratext.ScriptureBurrito.Metadata;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class BurritoTests
	{
		[Test]
		public void ProjectWrittenAsBurritoZipHasItsBookAsIngredient()
		{
			string projects = Path.Combine(Path.GetTempPath(), "sb019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><FullName>Abc Bible</FullName><Guid>0123456789abcdef0123456789abcdef01234567</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "ABC", "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 a\n");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				var metadata = new SBMetadata(scrText);
				var ingredient = new Ingredient { MimeType = "text/x-usfm" };
				ingredient.SetBookScope("MAT");
				metadata.Ingredients["ingredients/41MATABC.SFM"] = ingredient;
				metadata.Serialize(scrText, "metadata.json");

				string zipPath = Path.Combine(projects, "abc.zip");
				using (var zip = ZipFile.Create(zipPath))
				{
					zip.BeginUpdate();
					zip.Add(Path.Combine(projects, "ABC", "metadata.json"), "metadata.json");
					zip.Add(Path.Combine(projects, "ABC", "41MATABC.SFM"), "ingredients/41MATABC.SFM");
					zip.CommitUpdate();
				}
				var burrito = Activator.CreateInstance(typeof(SBMetadata).Assembly.GetType("Paratext.ScriptureBurrito.ZipBurrito"), zipPath);
				string metadataJson = (string)burrito.GetType().GetMethod("GetIngredientContents").Invoke(burrito, new object[] { "metadata.json" });
				var read = SBMetadata.DeserializeBurrito(new StringReader(metadataJson));

				Assert.That(read.Ingredients.Single().Value.Scope.Keys, Is.EqualTo(new[] { "MAT" }));
				Assert.That(read.Identification.Name.Values.Single(), Is.EqualTo("Abc Bible"));
				Assert.That(read.Type.FlavorType.Name == FlavorType.Scripture && read.Meta.Version == BurritoVersion.Release10, Is.True);
				string book = (string)burrito.GetType().GetMethod("GetIngredientContents").Invoke(burrito, new object[] { read.Ingredients.Keys.Single() });
				Assert.That(book, Does.StartWith("\\id MAT"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
