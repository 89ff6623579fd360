/*
 * Builds DBL metadata for an audio bundle and uploads it to a local HTTP server. The tests check
 * the metadata's medium, version, manifest atoms and relation to a text entry, and the order of
 * the upload requests. Each test gets a new temporary folder holding the config, the staged audio
 * file and the server's files. SetUp points the config environment variables and
 * InternetAccess.OverrideDBLServer at that folder, and TearDown clears the override and deletes
 * everything. StagedAudioBundle gives the details service one list of staged files, and
 * BundlePublisher then sends a job request, the file's atoms and a completion request, which the
 * server stores as numbered files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.DBLServices;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;
using ServerStandIns;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	/// <summary>
	/// The upload test shows a Form and pumps its messages, and Windows Forms controls need a
	/// single-threaded apartment.
	/// </summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class PublishBundleTests
	{
		/// <summary>An audio bundle of staged files (what the wizard's details step gives)</summary>
		private class StagedAudioBundle : BundleCreator
		{
			/// <summary>
			/// The staged list and the manifest resources come from the same files, and each
			/// resource's URI is audio/ plus the file name: MAT_001.mp3 becomes audio/MAT_001.mp3,
			/// as the first test asserts.
			/// </summary>
			public StagedAudioBundle(params string[] files)
			{
				StagedManifestResourceFiles = files;
				ManifestResources = BundleCreatorServices.ExportFilesToManifestResources(files, (file, alt) => "audio/" + Path.GetFileName(file));
			}

			public string EntryType => "audio";
			/// <summary>
			/// Prevalidation reports nothing and no metadata file is staged, so the staged audio
			/// files are the bundle's only content.
			/// </summary>
			public IEnumerable<string> Prevalidate(XmlDocument metadata) => Enumerable.Empty<string>();
			public string StageMetadataFile(XmlDocument metadata) => null;
			public string MetadataFile => null;
			public IList<string> StageManifestResourceFiles() => StagedManifestResourceFiles;
			public IList<string> StagedManifestResourceFiles { get; }
			public IList<IManifestResource> UnchangedManifestResources => new List<IManifestResource>();
			public HashSet<string> RolesInLastUploadedPublications => new HashSet<string>();
			public IList<string> SourceFiles => new List<string>();
			public BookSet BooksToIncludeInPublications => new BookSet();
			public BookSet BooksToIncludeInSource => new BookSet();
			public IList<IManifestResource> ManifestResources { get; }
			public IList<IPublication> Publications => new List<IPublication>();
			public string SourceZipName => "source.zip";
		}

		private string folder;
		private string audio;
		private StandInServer server;
		private DBLUser user;

		[SetUp]
		public void StartServer()
		{
			// A GUID-named folder per test keeps each test's config, staged files and server files
			// apart from every other run.
			folder = Path.Combine(Path.GetTempPath(), "PublishTests" + Guid.NewGuid().ToString("N"));
			// Both variables point at the same test folder, so the settings land there whichever
			// variable the platform reads.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
			Environment.SetEnvironmentVariable("APPDATA", Path.Combine(folder, "config"));
			Directory.CreateDirectory(Path.Combine(folder, "staged"));
			audio = Path.Combine(folder, "staged", "MAT_001.mp3");
			// Writes 3000 bytes counting up from 0 and wrapping at 256 through the byte cast. The
			// upload test compares the single received atom with these bytes.
			File.WriteAllBytes(audio, Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
			// Binding port 0 lets the OS pick a free loopback port. The port is read and the
			// listener stopped, so the server can listen on that port.
			var portFinder = new TcpListener(IPAddress.Loopback, 0);
			portFinder.Start();
			int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
			portFinder.Stop();
			server = new StandInServer(port, Path.Combine(folder, "server"));
			// (the settings folder is made anew: another fixture may have set the settings up and removed them)
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);
			// Every DBL request goes to the server's dbl/ path until TearDown sets this back to
			// null.
			InternetAccess.OverrideDBLServer = server.BaseAddress + "dbl/";
			user = DBLUser.Create();
			user.Username = "archivist@example.org";
			user.DBLKey = "key1";
		}

		[TearDown]
		public void StopServer()
		{
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);
			// The override is cleared before the server is disposed, so later fixtures send no
			// requests to this server.
			InternetAccess.OverrideDBLServer = null;
			server.Dispose();
			Directory.Delete(folder, true);
		}

		[Test]
		public void MetadataOfTheBundleIsMadeAndTheBundleUploadedToTheDbl()
		{
			// Publish reports progress through ProgressUtils, so a Windows Forms implementation is
			// put in place here and reset in the finally block.
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			var form = new Form();
			try
			{
				var bundle = new StagedAudioBundle(audio);

				// With null as the first argument, no existing entry is read, and the metadata is
				// built for a new entry from the bundle.
				XmlDocument metadata = new DBLDetailsServices().GetResultsMetadata(null, null, null, user, bundle, null);

				var dblMetadata = DBLMetadata.Create(metadata);
				Assert.That(dblMetadata.TypeMedium, Is.EqualTo("audio"));
				// The version must match the template version for the audio medium.
				Assert.That(dblMetadata.Version, Is.EqualTo(DBLMetadataJsonModelToXmlServices.DBLMetadataTemplateVersion("audio")));
				Assert.That(dblMetadata.ManifestResources.Single().Uri, Is.EqualTo("audio/MAT_001.mp3"));
				// (no book's progress is known: the progress holds no items and no element of the model's array name)
				Assert.That(XElement.Parse(metadata.OuterXml).Element("progress").HasElements, Is.False);

				// The upload runs in the background; it is done when the job is marked complete
				form.Show();
				// Publish returns before the upload ends. The loop pumps messages every 10 ms, for
				// at most 2000 rounds, until a *_complete.txt request file appears.
				new BundlePublisher(null, bundle, metadata, null, null, user).Publish(false, null, form);
				for (int i = 0; i < 2000 && !(Directory.Exists(server.ReceivedFolder) &&
					Directory.GetFiles(server.ReceivedFolder, "*_complete.txt").Any()); i++)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}

				// Files are ordered by the number before the first underscore, parsed as an int so
				// that 10_ sorts after 2_ and not before it as text would.
				string[] received = Directory.GetFiles(server.ReceivedFolder).OrderBy(f => int.Parse(Path.GetFileName(f).Split('_')[0])).ToArray();
				var jobRequest = XElement.Load(received[0]);
				// The job name is built from the first request's client element, so the expected
				// names are the job request, its r1a1 atom upload and its completion, in that
				// order.
				string job = "dbl_api_upload_jobs_" + (string)jobRequest.Element("client");
				Assert.That(received.Select(Path.GetFileName), Is.EqualTo(new[] { "1_" + job + ".txt", "2_" + job + "_atoms_r1a1.txt", "3_" + job + "_complete.txt" }));
				Assert.That((string)jobRequest.Element("DBLMetadata").Attribute("id"), Is.EqualTo(dblMetadata.Id.ToString()));
				// The only atom holds the whole 3000-byte file.
				Assert.That(File.ReadAllBytes(received[1]), Is.EqualTo(File.ReadAllBytes(audio)));
			}
			finally
			{
				form.Dispose();
				ProgressUtils.ResetImplementation();
			}
		}

		[Test]
		public void EntryOfATextIsRelatedToTheTextEntryReadFromTheDbl_AMissingTextEntryIsRefused()
		{
			// Puts a latest revision file for the entry where the server serves owned entries.
			// This gives the text entry revision 3, which the relation must copy.
			string textEntry = Path.Combine(folder, "server", "dbl", "api", "owned_entries", "2880c78491b2f8ce", "revision");
			Directory.CreateDirectory(textEntry);
			File.WriteAllText(Path.Combine(textEntry, "latest"), "<DBLMetadata id=\"2880c78491b2f8ce\" revision=\"3\" typeVersion=\"2.2.1\">" +
				"<type><medium>text</medium></type><identification><name>Text</name></identification></DBLMetadata>");
			var bundle = new StagedAudioBundle(audio);

			// Passing the text entry's id makes the details service read that entry and record it
			// as the source relation of the new audio entry.
			XmlDocument metadata = new DBLDetailsServices().GetResultsMetadata(HexId.FromStr("2880c78491b2f8ce"), null, null, user, bundle, null);

			XElement relation = XElement.Parse(metadata.OuterXml).Element("relationships").Element("relation");
			Assert.That(relation.Attributes().Select(a => a.Name + "=" + a.Value),
				Is.EquivalentTo(new[] { "id=2880c78491b2f8ce", "revision=3", "type=text", "relationType=source" }));
			// The new metadata gets an id of its own, not the id of the text it relates to.
			Assert.That(DBLMetadata.Create(metadata).Id.ToString(), Is.Not.EqualTo("2880c78491b2f8ce"));
			// An id with no entry file on the server makes the service throw
			// InvalidOperationException with this message.
			Assert.That(() => new DBLDetailsServices().GetResultsMetadata(HexId.FromStr("1234567890abcdef"), null, null, user, bundle, null),
				Throws.InvalidOperationException.With.Message.EqualTo("DBL Project not found"));
		}

		[Test]
		public void AFileOfWholeFiveMegabyteChunksHasFullChunkAtomsInTheManifest()
		{
			string recording = Path.Combine(folder, "staged", "MAT_002.mp3");
			// 10 MiB of bytes i mod 251 fill exactly two 5 MiB chunks, so the manifest must list
			// two atoms of 5242880 bytes and no shorter third atom.
			File.WriteAllBytes(recording, Enumerable.Range(0, 10 * 1024 * 1024).Select(i => (byte)(i % 251)).ToArray());

			XmlDocument metadata = new DBLDetailsServices().GetResultsMetadata(null, null, null, user, new StagedAudioBundle(recording), null);

			Assert.That(XElement.Parse(metadata.OuterXml).Descendants("atom").Select(atom => (long)atom.Attribute("size")),
				Is.EqualTo(new[] { 5 * 1024 * 1024L, 5 * 1024 * 1024L }));
		}

		[Test]
		public void UploadOfAStagedFileTheManifestLacksIsRefusedBeforeAnyRequest()
		{
			// The manifest lists only the first audio file. The second file is written afterwards,
			// so the manifest lacks it.
			XmlDocument metadata = new DBLDetailsServices().GetResultsMetadata(null, null, null, user, new StagedAudioBundle(audio), null);
			string other = Path.Combine(folder, "staged", "MAT_002.mp3");
			File.WriteAllBytes(other, new byte[] { 9 });

			// UploadBundle must throw for the file the manifest lacks. The received folder was
			// never created, which shows that no request reached the server.
			Assert.That(() => new Archiver(user).UploadBundle(new[] { audio, other }, metadata.OuterXml), Throws.Exception);
			Assert.That(Directory.Exists(server.ReceivedFolder), Is.False);
		}
	}
}
