/*
 * Two separate tests, each building its files under the temp folder and deleting them in finally.
 * The first records a DBL upload for a new project and checks that the archive date was committed
 * to the project's repository. The second registers a cross-reference marker in a stylesheet and
 * tokenizes a paragraph containing \ref.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using NUnit.Framework;
using Paratext.Archiving.Projects;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.Data.Repository;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ArchivingTests
	{
		[Test]
		public void RecordedUploadCommitsTheArchivedDate()
		{
			string projects = Path.Combine(Path.GetTempPath(), "up019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ae</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One\n");
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				// Sets up versioning for the project, so that the recording can be read back as a
				// committed revision.
				VersioningManager.Get(scrText);

				new TextUploadRecorder(scrText).RecordUpload(DBLMetadata.Create("<DBLMetadata id=\"2880c78491b2f8ce\" revision=\"3\" " +
					"type=\"text\" typeVersion=\"2.0\"><archiveStatus><dateUpdated>2024-05-06T07:08:09</dateUpdated></archiveStatus></DBLMetadata>"));

				// Reads Settings.xml at the tip revision, not the working file, so the assertion
				// passes only if the date was committed.
				Assert.That(Encoding.UTF8.GetString(Hg.Default.GetFileRevision(folder, "tip", "Settings.xml")), Does.Contain("2024-05-06T07:08:09"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void AddedReferenceMarkerKeepsALinkInsideItsParagraph()
		{
			string styleFile = Path.Combine(Path.GetTempPath(), "ref019-" + Guid.NewGuid().ToString("N") + ".sty");
			File.WriteAllText(styleFile, "\\Marker p\n\\Name p - Paragraph\n\\StyleType Paragraph\n");
			try
			{
				var stylesheet = new ScrStylesheet(styleFile);
				// Adds the ref marker to the one-style sheet before tokenizing.
				JumpDecorater.EnsureXrefMarkerInStylesheet(stylesheet);

				var tokens = UsfmToken.Tokenize(stylesheet, "\\p See \\ref GEN 1:1|GEN 1:1\\ref* here.\n");

				// The only paragraph token is p, so the \ref ... \ref* span stays inside that
				// paragraph.
				Assert.That(tokens.Where(t => t.Type == UsfmTokenType.Paragraph).Select(t => t.Marker), Is.EqualTo(new[] { "p" }));
			}
			finally
			{
				File.Delete(styleFile);
			}
		}
	}
}
