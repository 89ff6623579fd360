/*
 * Checks that a text filter defined in the note filter form selects only the notes whose comment
 * contains that text. Two threads are made at MAT 1:1 in a new project, each with one comment. The
 * adapter builds its define form through the factory lambda it is given. The form's SelectedFilter
 * is handed back to the adapter, whose Accept is then applied to each thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using Paratext.Base.ProjectComments.Filters;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class ThreadFilterTests
	{
		[Test]
		public void FilterDefinedInTheFormSelectsTheMatchingNotes()
		{
			string projects = Path.Combine(Path.GetTempPath(), "NoteFilter" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "NTS"));
			File.WriteAllText(Path.Combine(projects, "NTS", "Settings.xml"), "<ScriptureText><Name>NTS</Name><Guid>00bb</Guid></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("NTS");
				CommentManager manager = CommentManager.Get(scrText);
				CommentThread[] threads = new[] { "Check this word", "Another note" }.Select(text =>
				{
					// Both threads share the same verse, selection, status and author; only their
					// comment text differs.
					CommentThread thread = manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 1), "One", 7), NoteStatus.Todo, "Ann");
					thread.Comments[0].AddTextToContent(text);
					manager.AddComment(thread.Comments[0]);
					// The thread is fetched back from the manager after its comment is added, and
					// that thread is the one tested.
					return manager.FindThread(thread.Id);
				}).ToArray();
				var adapter = new ThreadFilterSelectionAdapter(new[] { scrText }, (filter, texts, managers, state) => new ThreadDefineFilterForm(filter, texts, managers, state));
				using (var form = (ThreadDefineFilterForm)adapter.GetDefineFilterForm(adapter.compoundFilterManagers, new CustomCompoundFilter()))
				{
					// The text box is found by name among all nested controls; word occurs only in
					// Check this word.
					form.Controls.Find("txtBxTextFilter", true).Single().Text = "word";
					adapter.CustomCompoundFilter = form.SelectedFilter;
					// Accept is true only for the first thread, whose comment contains word.
					Assert.That(threads.Select(adapter.Accept), Is.EqualTo(new[] { true, false }));
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
