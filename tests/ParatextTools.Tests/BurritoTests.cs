/*
 * Checks Scripture Burrito import and export against a project ABC that SetUp builds afresh for
 * each test and TearDown deletes. MakeBurrito writes a zip whose metadata comes from SBMetadata
 * for ABC, optionally stripped of named top-level members, and whose single ingredient is a
 * changed Matthew. Import then runs BurritoUtensils.ProcessBurrito and answers its file dialog
 * from a timer. The other tests drive ScriptureBurritoCreationForm and the internal zip reader
 * directly, reaching non-public members by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using NetLoc;
using NUnit.Framework;
using Paratext.Data;
using Paratext.ScriptureBurrito;
using Paratext.ScriptureBurrito.Metadata;
using PtxUtils;
using static ParatextTools.Tests.WindowSteps;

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
			// The FullName "Abc Bible" is what the burrito's identification name must carry, as
			// the last test checks.
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><FullName>Abc Bible</FullName><Guid>0123456789abcdef0123456789abcdef01234567</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "ABC", "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 a\n");
			File.WriteAllText(Path.Combine(projects, "ABC", "ABC.ldml"), "<ldml/>");
			ScrTextCollection.Initialize(projects, false);
		}

		[TearDown]
		public void TearDown() => Directory.Delete(projects, true);

		/// <summary>A burrito of project ABC (its metadata as the export writes it, less the members named) holding a new
		/// Matthew</summary>
		private string MakeBurrito(params string[] membersLeftOut)
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			// The new Matthew is written beside the project folder, not inside it, so the
			// project's own book keeps "a" until an import replaces it.
			string book = Path.Combine(projects, "41MATABC.SFM");
			File.WriteAllText(book, "\\id MAT\n\\c 1\n\\v 1 imported\n");
			var metadata = new SBMetadata(scrText);
			var ingredient = new Ingredient { MimeType = "text/x-usfm", Size = new FileInfo(book).Length };
			// The ingredient records the size and a lower-case MD5 of the exact bytes being
			// zipped, so the metadata describes the file the burrito holds.
			ingredient.Checksum[ChecksumType.MD5] = FileUtils.CalculateFileMD5(book).ToLowerInvariant();
			ingredient.SetBookScope("MAT");
			metadata.Ingredients["ingredients/41MATABC.SFM"] = ingredient;
			// Serialize writes metadata.json into the project's folder, which is why metadataPath
			// points there.
			metadata.Serialize(scrText, "metadata.json");
			string metadataPath = Path.Combine(projects, "ABC", "metadata.json");
			var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(metadataPath));
			// Removing a required member such as "languages" yields metadata that the import's
			// validator rejects.
			foreach (string member in membersLeftOut)
				json.Remove(member);
			File.WriteAllText(metadataPath, json.ToString());
			string zipPath = Path.Combine(projects, "abc.zip");
			using (var zip = ZipFile.Create(zipPath))
			{
				zip.BeginUpdate();
				zip.Add(metadataPath, "metadata.json");
				zip.Add(book, "ingredients/41MATABC.SFM");
				zip.CommitUpdate();
			}
			// The metadata file is deleted once zipped, leaving the project folder as SetUp made
			// it.
			File.Delete(metadataPath);
			return zipPath;
		}

		/// <summary>Paratext > Import Scripture Burrito... (what its menu item runs), the burrito chosen in the file dialog</summary>
		private ScrText Import(string burritoPath)
		{
			if (Localizer.Default == null)
				Localizer.Default = new ParatextLocalizer(projects, "en");	// as the program's start sets it
			// ProcessBurrito shows a modal file dialog and blocks. A Windows Forms timer ticks on
			// the same thread while that dialog's message loop runs, so it polls every 200 ms
			// until the dialog is open.
			var choose = new Timer { Interval = 200, Enabled = true };
			choose.Tick += (s, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.StartsWith("Consume (import) Scripture Burrito"));
				if (dialog == null)
					return;
				// Disposing the timer on the first tick that finds the dialog makes sure the file
				// name is entered and Open is clicked only once.
				choose.Dispose();
				List<Control> controls = Descendants(dialog).ToList();
				// The dialog's only editable (DropDown) combo box is its file name box.
				controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = burritoPath;
				controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
			};
			return BurritoUtensils.ProcessBurrito();
		}

		[Test]
		public void ImportTakesTheBooksOfAValidBurrito()
		{
			string burrito = MakeBurrito();
			ScrText imported = null;
			List<string> alerts = Alerts(() => imported = Import(burrito));

			Assert.That(alerts, Is.Empty);
			Assert.That(imported, Is.SameAs(ScrTextCollection.Get("ABC")));
			Assert.That(File.ReadAllText(Path.Combine(projects, "ABC", "41MATABC.SFM")), Does.Contain("imported"));
		}

		[Test]
		public void ImportRefusesABurritoTheValidatorFindsWrongWithItsMessage()
		{
			// Leaving "languages" out of the metadata must make the import fail with the
			// validator's reason and leave Matthew untouched.
			string burrito = MakeBurrito("languages");
			ScrText imported = null;
			List<string> alerts = Alerts(() => imported = Import(burrito));

			Assert.That(imported, Is.Null);
			Assert.That(alerts.First(), Is.EqualTo("Burrito is toxic and cannot be consumed because:\nlanguages: is missing\n"));
			Assert.That(File.ReadAllText(Path.Combine(projects, "ABC", "41MATABC.SFM")), Does.Not.Contain("imported"));
		}

		[Test]
		public void ExportOfAProjectWithoutALanguageFilePassesTheValidator()
		{
			// Without ABC.ldml the export must still produce metadata that passes validation.
			File.Delete(Path.Combine(projects, "ABC", "ABC.ldml"));
			ScrText scrText = ScrTextCollection.Get("ABC");
			List<string> alerts = Alerts(() =>
			{
				// the window the main program offers for Wrap (export) project in a Scripture Burrito
				using (var form = new ScriptureBurritoCreationForm(scrText))
				{
					form.Show();
					try
					{
						form.Controls.Find("btnCreateSB", true).OfType<Button>().Single().PerformClick();
					}
					catch (Win32Exception)
					{
						// (no file browser here to show the burrito's folder in, after the message)
					}
				}
			});

			Assert.That(alerts, Is.EqualTo(new[] { "Scripture Burrito successfully wrapped and exported!" }));
			Assert.That(File.Exists(Path.Combine(projects, "ABC", "local", "burrito", "ingredients", "41MATABC.SFM")), Is.True);
		}

		[Test]
		public void CreationFormPutsTheProjectsBooksInTheBurrito()
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			using (var form = new ScriptureBurritoCreationForm(scrText))
			{
				// The burrito folder is made first. CreateBurrito, which is not public, is then
				// invoked by reflection, and its ingredient files are expected under
				// local/burrito/ingredients.
				scrText.FileManager.CreateDirIfNotExist(Path.Combine("local", "burrito"));
				var metadata = (SBMetadata)typeof(ScriptureBurritoCreationForm).GetMethod("CreateBurrito", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
				Assert.That(metadata.Ingredients["ingredients/41MATABC.SFM"].Scope.Keys, Is.EqualTo(new[] { "MAT" }));
				// Besides the books, the metadata gains a versification.json ingredient with the
				// Versification role.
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

			// ZipBurrito is not public, so Activator builds it from the assembly of SBMetadata,
			// taking the zip path. Its GetIngredientContents reads an entry's text by name.
			var burrito = Activator.CreateInstance(typeof(SBMetadata).Assembly.GetType("Paratext.ScriptureBurrito.ZipBurrito"), zipPath);
			MethodInfo contents = burrito.GetType().GetMethod("GetIngredientContents");
			// The scope, name, flavor and version set through SBMetadata must survive being
			// written to the zip and read back.
			var read = SBMetadata.DeserializeBurrito(new StringReader((string)contents.Invoke(burrito, new object[] { "metadata.json" })));
			Assert.That(read.Ingredients.Single().Value.Scope.Keys, Is.EqualTo(new[] { "MAT" }));
			Assert.That(read.Identification.Name.Values.Single(), Is.EqualTo("Abc Bible"));
			Assert.That(read.Type.FlavorType.Name == FlavorType.Scripture && read.Meta.Version == BurritoVersion.Release10, Is.True);
			// The one ingredient key read back leads to the book's own text, which begins with its
			// \id line.
			Assert.That((string)contents.Invoke(burrito, new object[] { read.Ingredients.Keys.Single() }), Does.StartWith("\\id MAT"));
		}
	}
}
