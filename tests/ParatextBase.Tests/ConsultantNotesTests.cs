/*
 * Checks that the comment editor gives back its remembered consultant notes project only when that
 * project really is one. CNP is written with a ConsultantNotes translation info and TXT without
 * one. The saved memento setting is replaced for each case and restored in finally, where the
 * folder is also deleted.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Base.ProjectComments;
using Paratext.Base.SharedSettings;
using Paratext.Data;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class ConsultantNotesTests
	{
		[Test]
		public void LastUsedConsultantProject_IsTheRememberedConsultantNotesProjectOnly()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ConsultantNotes-" + Guid.NewGuid().ToString("N"));
			foreach (string name in new[] { "CNP", "TXT" })
			{
				Directory.CreateDirectory(Path.Combine(folder, name));
				File.WriteAllText(Path.Combine(folder, name, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>" + name +
					"1f</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart>" +
					(name == "CNP" ? "<TranslationInfo>ConsultantNotes::</TranslationInfo>" : "") + "</ScriptureText>");
			}
			var saved = Settings.Default.CommentEditorFormMemento;
			try
			{
				ScrTextCollection.Initialize(folder, false);
				Settings.Default.CommentEditorFormMemento = new CommentEditorFormMemento { LastConsultantNoteProject = "CNP" };
				Assert.That(CommentEditorForm.LastUsedConsultantProject()?.Name, Is.EqualTo("CNP"));
				Settings.Default.CommentEditorFormMemento = new CommentEditorFormMemento { LastConsultantNoteProject = "TXT" };
				// TXT exists but is not a consultant notes project, so the result is null.
				Assert.That(CommentEditorForm.LastUsedConsultantProject(), Is.Null);
			}
			finally
			{
				Settings.Default.CommentEditorFormMemento = saved;
				Directory.Delete(folder, true);
			}
		}
	}
}
