using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Repository;
using PtxUtils;

namespace ParatextTools.Tests
{
	/// <summary>Send/Receive settings, history and Study Bible jobs; needs Mercurial ("hg").</summary>
	[TestFixture]
	public class RepositoryTests
	{
		private string projects;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			projects = Path.Combine(Path.GetTempPath(), "sr019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ab</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One two\n");
			ScrTextCollection.Initialize(projects, false);
			scrText = ScrTextCollection.Get("ABC");
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projects, true);
		}

		[Test]
		public void SendReceiveMementoTellsOfChangesOnTheServerSinceTheLastRun()
		{
			var saved = SendReceiveProjectsForm.GetMemento();
			string server = Path.Combine(projects, "server");
			SendReceiveProjectsForm.ServerAddress = server;
			try
			{
				var options = new SRProjectSelectionOptions(new[] { scrText.Guid }, true, true);
				Func<bool> modified = () =>
				{
					var memento = SendReceiveProjectsForm.GetMemento();
					var source = SendReceiveProjectsForm.GetCurrentSource(memento, false, out _);
					var list = SendReceiveProjectsForm.CreateSharedProjectList(source, memento, options, out _);
					return SendReceiveMementoUtils.GetModifiedStatusOfSharedProjects(list, memento, source).Single().Value;
				};
				Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
				Assert.That(modified(), Is.False);

				string other = Path.Combine(projects, "other"), shared = Path.Combine(server, "ABC." + scrText.Guid);
				Hg.Default.Clone(shared, other);
				File.WriteAllText(Path.Combine(other, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 Un two\n");
				Hg.Default.Commit(other, "Bob", "verse 1");
				Hg.Default.Push(other, shared);
				Assert.That(modified(), Is.True);

				Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
				Assert.That(modified(), Is.False);
			}
			finally
			{
				Memento.Set(typeof(SendReceiveProjectsForm), "SendReceiveProjectsForm", saved);
			}
		}
	}
}
