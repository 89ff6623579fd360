/*
 * Covers Marble resources and PT Live. SetUp writes two Marble resources under _Resources and a
 * plain project ABC, then loads them all. ESVMB is a Bible; SDBG is marked as research data and
 * has a one-entry lexicon. The tests check what MarbleDataAccess finds and what it loses once SDBG
 * is removed. They also check that a live session that cannot start reports Connecting then Off,
 * and that the local server shutdown form lists a connected user.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Marble;
using Paratext.PTLive;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class HubsTests
	{
		private string projects;

		/// <summary>
		/// The settings give the name and a TranslationInfo made of the type followed by "::". Any
		/// extra text is inserted as further settings elements.
		/// </summary>
		private void AddResource(string name, string type, string extra = "")
		{
			string folder = Path.Combine(projects, "_Resources", name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>" + name +
				"</Name><TranslationInfo>" + type + "::</TranslationInfo>" + extra + "</ScriptureText>");
		}

		[SetUp]
		public void SetUp()
		{
			projects = Path.Combine(Path.GetTempPath(), "hb019-" + Guid.NewGuid().ToString("N"));
			AddResource("ESVMB", "MarbleResource");
			AddResource("SDBG", "MarbleResource", "<MarbleResearchData>T</MarbleResearchData>");
			// The lexicon's one entry glosses its lemma in French ("fr") as "parole". The lookup
			// below uses that lemma as the Term Id.
			File.WriteAllText(Path.Combine(projects, "_Resources", "SDBG", "SDBG.xml"), "<Lexicon><Lexicon_Entry><Lemma>λόγος</Lemma>" +
				"<Sense LanguageCode=\"fr\"><Glosses><Gloss>parole</Gloss></Glosses></Sense></Lexicon_Entry></Lexicon>");
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00dd</Guid></ScriptureText>");
			ScrTextCollection.Initialize(projects, false);
		}

		[TearDown]
		public void TearDown() => Directory.Delete(projects, true);

		[Test]
		public void InstalledMarbleBibleAndLexiconGlossesAreFound()
		{
			MarbleDataAccess.Default.Initialize();
			// Only ESVMB is listed as a Bible, since SDBG is marked as research data. The
			// lowercase lookup still finds ESVMB.
			Assert.That(MarbleDataAccess.Default.AvailableBibles.Select(s => s.Name), Is.EqualTo(new[] { "ESVMB" }));
			Assert.That(MarbleDataAccess.Default.GetBible("esvmb")?.Name, Is.EqualTo("ESVMB"));
			Assert.That(MarbleDataAccess.RequiredProjectsMissing, Is.False);
			Assert.That(MarbleDataAccess.Default.FindLocalizedGlossesForTerm(new Term { Id = "λόγος" }, "fr"), Is.EqualTo(new[] { "parole" }));
			// Removing SDBG leaves a required project missing and no gloss languages.
			MarbleDataAccess.Default.RemoveResource(ScrTextCollection.Get("SDBG"));
			Assert.That(MarbleDataAccess.RequiredProjectsMissing, Is.True);
			Assert.That(MarbleDataAccess.Default.AvailableGlossLanguages, Is.Empty);
		}

		[Test]
		public void LiveSessionOnServerThatCannotStartEndsOff()
		{
			var manager = new PTLiveSessionManager(ScrTextCollection.Get("ABC"), null);
			var statuses = new System.Collections.Generic.List<PTLiveSessionManager.StatusValues>();
			// Each status change is recorded, so the list shows the order of statuses.
			manager.StatusChanged += (s, e) => statuses.Add(manager.StatusValue);
			// No server can be reached here, so BeginSession fails after going through Connecting.
			Assert.That(manager.BeginSession(), Is.False);
			Assert.That(statuses, Is.EqualTo(new[] { PTLiveSessionManager.StatusValues.Connecting, PTLiveSessionManager.StatusValues.Off }));
		}

		[Test]
		public void LocalServerShutdownWarningListsConnectedUsers()
		{
			// as LocalSyncServer.IsEndingOkay opens it when Paratext exits while other users use this computer's server
			PtxUtils.Progress.ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();
			// One client, active on project ABC.
			var status = new ServerStatusResponse { Clients = new[] { new ServerClientStatus { User = "Ann", Project = "ABC", Active = true } } };
			using (var form = new PTLiveLocalServerShutdownForm(status, "End?"))
			{
				form.Show();
				var list = form.Controls.OfType<Paratext.Base.HtmlVirtualListControl>().Single();
				// The list's table appears only after window messages and idle events are
				// processed. This pumps both up to 200 times, stopping once the "table" element
				// exists.
				for (int i = 0; i < 200 && list.HtmlEditor.DocumentHTML?.GetElementByID("table") == null; i++)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Windows.Forms.Application.RaiseIdle(EventArgs.Empty);
				}
				var page = list.HtmlEditor.DocumentHTML.GetElementByID("table").innerHTML;
				Assert.That(page, Does.Contain("<td>Ann</td>"));
			}
			PtxUtils.Progress.ProgressUtils.ResetImplementation();
		}
	}
}
