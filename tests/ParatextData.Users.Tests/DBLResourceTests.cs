/*
 * Lists and installs a DBL resource through the local server set up in ServerAccessTests. The test
 * places a JSON listing and a .p8z zip under the server's dbl/api folder. It then reads the
 * listing through DBLRESTClientFactory and installs the single resource twice. Projects already in
 * the collection must stay present.
 */
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.Users;

namespace ParatextData.Users.Tests
{
	public partial class ServerAccessTests
	{
		[Test]
		public void DBLResource_ListedByDBLServer_IsDownloadedAndInstalled()
		{
			string projects = Path.Combine(folder, "projects");
			// A project opened before the install, to show the install leaves it in the
			// collection.
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ab</Guid></ScriptureText>");
			ScrTextCollection.Initialize(projects, false);
			ScrText open = ScrTextCollection.Get("ABC");
			string api = Path.Combine(folder, "server", "dbl", "api");
			Directory.CreateDirectory(Path.Combine(api, "resource"));
			// Files under folder/server are what StandInServer serves; "resources" is the listing
			// with one resource.
			File.WriteAllText(Path.Combine(api, "resources"),
				"{\"resources\":[{\"name\":\"RES\",\"fullname\":\"A resource\",\"version\":\"2.0\",\"size\":10}]}");
			// The resource archive holds only a Settings.xml.
			using (var zip = new ZipOutputStream(File.Create(Path.Combine(api, "resource", "RES.p8z"))))
			{
				zip.PutNextEntry(new ZipEntry("Settings.xml"));
				byte[] settings = System.Text.Encoding.UTF8.GetBytes("<ScriptureText><Name>RES</Name><Guid>00cd</Guid></ScriptureText>");
				zip.Write(settings, 0, settings.Length);
			}

			// Single fails unless exactly one resource is listed.
			var resource = InstallableDBLResource.GetInstallableDBLResources(RegistrationInfo.DefaultUser, new DBLRESTClientFactory(),
				null, null, null, true).Single();
			Assert.That(resource.FullName, Is.EqualTo("A resource"));
			Assert.That(resource.Installed, Is.False);

			Assert.That(resource.Install(), Is.True);
			Assert.That(resource.Installed, Is.True);
			Assert.That(resource.IsNewerThanCurrentlyInstalled(), Is.False, "the installed version is the listed one");
			// the projects open in windows stay those of the collection, and so does the resource installed again
			ScrText installed = resource.ExistingScrText;
			Assert.That(resource.Install(), Is.True);
			Assert.That(ScrTextCollection.IsPresent(open) && ScrTextCollection.IsPresent(installed), Is.True);
		}
	}
}
