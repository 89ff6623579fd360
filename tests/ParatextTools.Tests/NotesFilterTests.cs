using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.ProjectComments;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class NotesFilterTests
	{
		[Test]
		public void NotesWindowFilteredToUnresolvedLeavesResolvedThreadsOut()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019n-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ac</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One two\n\\v 2 two three\n");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				CommentManager manager = CommentManager.Get(scrText);
				manager.AddComment(manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 1), "One", 0),
					NoteStatus.Todo, "Ann").Comments[0]);
				manager.AddComment(manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 2), "two", 0),
					NoteStatus.Resolved, "Ann").Comments[0]);
				using (var form = new CommentListForm(new[] { scrText }))
				{
					form.SetFilter(ThreadFactoryFilterType.Unresolved);
					Assert.That(form.ListedThreads.Select(t => t.VerseRef.ToString()), Is.EqualTo(new[] { "MAT 1:1" }));
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
