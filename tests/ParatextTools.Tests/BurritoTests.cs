using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using Paratext.Data;
using Paratext.ScriptureBurrito;
using Paratext.ScriptureBurrito.Metadata;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class BurritoTests
	{
		private string projects;

		/// <summary>Project ABC (Matthew, an LDML file) in a new projects folder</summary>
		[SetUp]
		public void SetUp()
		{
			projects = Path.Combine(Path.GetTempPath(), "sb019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><FullName>Abc Bible</FullName><Guid>0123456789abcdef0123456789abcdef01234567</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "ABC", "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 a\n");
			File.WriteAllText(Path.Combine(projects, "ABC", "ABC.ldml"), "<ldml/>");
			ScrTextCollection.Initialize(projects, false);
		}

		[TearDown]
		public void TearDown() => Directory.Delete(projects, true);

		[Test]
		public void CreationFormPutsTheProjectsBooksInTheBurrito()
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			using (var form = new ScriptureBurritoCreationForm(scrText))
			{
				scrText.FileManager.CreateDirIfNotExist(Path.Combine("local", "burrito"));
				var metadata = (SBMetadata)typeof(ScriptureBurritoCreationForm).GetMethod("CreateBurrito", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
				Assert.That(metadata.Ingredients["ingredients/41MATABC.SFM"].Scope.Keys, Is.EqualTo(new[] { "MAT" }));
				Assert.That(metadata.Ingredients["ingredients/versification.json"].Role == IngredientRole.Versification, Is.True);
				Assert.That(File.Exists(Path.Combine(projects, "ABC", "local", "burrito", "ingredients", "41MATABC.SFM")), Is.True);
			}
		}

		[Test]
		public void BurritoZipGivesBackItsMetadataAndBook()
		{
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
			MethodInfo contents = burrito.GetType().GetMethod("GetIngredientContents");
			var read = SBMetadata.DeserializeBurrito(new StringReader((string)contents.Invoke(burrito, new object[] { "metadata.json" })));
			Assert.That(read.Ingredients.Single().Value.Scope.Keys, Is.EqualTo(new[] { "MAT" }));
			Assert.That(read.Identification.Name.Values.Single(), Is.EqualTo("Abc Bible"));
			Assert.That(read.Type.FlavorType.Name == FlavorType.Scripture && read.Meta.Version == BurritoVersion.Release10, Is.True);
			Assert.That((string)contents.Invoke(burrito, new object[] { read.Ingredients.Keys.Single() }), Does.StartWith("\\id MAT"));
		}
	}
}
