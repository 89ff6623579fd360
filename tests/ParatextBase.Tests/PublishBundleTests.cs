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
	[TestFixture, Apartment(ApartmentState.STA)]
	public class PublishBundleTests
	{
		/// <summary>An audio bundle of staged files (what the wizard's details step gives)</summary>
		private class StagedAudioBundle : BundleCreator
		{
			public StagedAudioBundle(params string[] files)
			{
				StagedManifestResourceFiles = files;
				ManifestResources = BundleCreatorServices.ExportFilesToManifestResources(files, (file, alt) => "audio/" + Path.GetFileName(file));
			}

			public string EntryType => "audio";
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

		[Test]
		public void MetadataOfTheBundleIsMadeAndTheBundleUploadedToTheDbl()
		{
			string folder = Path.Combine(Path.GetTempPath(), "PublishTests" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
			Environment.SetEnvironmentVariable("APPDATA", Path.Combine(folder, "config"));
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);	// fixed (and removed) by an earlier fixture of the run
			Directory.CreateDirectory(Path.Combine(folder, "staged"));
			string audio = Path.Combine(folder, "staged", "MAT_001.mp3");
			File.WriteAllBytes(audio, Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
			var portFinder = new TcpListener(IPAddress.Loopback, 0);
			portFinder.Start();
			int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
			portFinder.Stop();
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			var form = new Form();
			try
			{
				using (var server = new StandInServer(port, Path.Combine(folder, "server")))
				{
					InternetAccess.OverrideDBLServer = server.BaseAddress + "dbl/";
					var user = DBLUser.Create();
					user.Username = "archivist@example.org";
					user.DBLKey = "key1";
					var bundle = new StagedAudioBundle(audio);

					XmlDocument metadata = new DBLDetailsServices().GetResultsMetadata(null, null, null, user, bundle, null);

					var dblMetadata = DBLMetadata.Create(metadata);
					Assert.That(dblMetadata.TypeMedium, Is.EqualTo("audio"));
					Assert.That(dblMetadata.Version, Is.EqualTo(DBLMetadataJsonModelToXmlServices.DBLMetadataTemplateVersion("audio")));
					Assert.That(dblMetadata.ManifestResources.Single().Uri, Is.EqualTo("audio/MAT_001.mp3"));

					// The wizard publishes from its window's message loop, which runs the success callback (closing it here).
					bool published = false;
					form.Shown += (sender, e) => new BundlePublisher(null, bundle, metadata, null, null, user)
						.Publish(false, null, form, () => { published = true; form.Close(); });
					using (var timeout = new System.Windows.Forms.Timer { Interval = 20000 })
					{
						timeout.Tick += (sender, e) => form.Close();
						timeout.Start();
						Application.Run(form);
					}

					Assert.That(published, Is.True);
					string[] received = Directory.GetFiles(server.ReceivedFolder).OrderBy(f => int.Parse(Path.GetFileName(f).Split('_')[0])).ToArray();
					var jobRequest = XElement.Load(received[0]);
					string job = "dbl_api_upload_jobs_" + (string)jobRequest.Element("client");
					Assert.That(received.Select(Path.GetFileName), Is.EqualTo(new[] { "1_" + job + ".txt", "2_" + job + "_atoms_r1a1.txt", "3_" + job + "_complete.txt" }));
					Assert.That((string)jobRequest.Element("DBLMetadata").Attribute("id"), Is.EqualTo(dblMetadata.Id.ToString()));
					Assert.That(File.ReadAllBytes(received[1]), Is.EqualTo(File.ReadAllBytes(audio)));
				}
			}
			finally
			{
				InternetAccess.OverrideDBLServer = null;
				form.Dispose();
				ProgressUtils.ResetImplementation();
				Directory.Delete(folder, true);
			}
		}
	}
}
