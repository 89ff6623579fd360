/*
 * Sets up a one-book project in a temporary folder and attaches a to-do note to the word "three"
 * in verse 2. It then converts the book's USFM to USX, runs an Annotator with the comment source
 * over it and checks that exactly one annot element wraps that word. The word sits inside a \nd
 * character style, so the test also shows the marker is placed inside that style's element. The
 * project folder is deleted in finally whatever the asserts do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.InternalShared.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace ParatextInternalShared.Tests
{
	[TestFixture]
	public class AnnotatorTests
	{
		[Test]
		public void NoteOnAWord_IsMarkedInTheUsxOfItsVerse()
		{
			// A GUID suffix gives every run its own folder, so repeated runs never share project
			// files.
			string projectsFolder = Path.Combine(Path.GetTempPath(), "AnnotatorTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "ANN"));
			File.WriteAllText(Path.Combine(projectsFolder, "ANN", "Settings.xml"),
				"<ScriptureText><Name>ANN</Name><Guid>0a1b</Guid><FileNamePostPart>ANN.SFM</FileNamePostPart></ScriptureText>");
			// Verse 1 also contains "three", so the marker must be placed by verse and offset
			// rather than at the first match in the book.
			const string usfm = "\\id MAT\n\\c 1\n\\p\n\\v 1 One three\n\\v 2 Two \\nd three\\nd* four\n";
			File.WriteAllText(Path.Combine(projectsFolder, "ANN", "41MATANN.SFM"), usfm);
			try
			{
				// The collection must be initialized on the temporary folder before Get can find
				// the project by its name.
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("ANN");
				ParatextCommentManager manager = ParatextCommentManager.Get(scrText);
				// The selection starts at offset 4 of verse 2's text: "Two " fills offsets 0 to 3,
				// so offset 4 is the first letter of "three" inside \nd.
				CommentThread thread = manager.Manager.CreateThread(scrText,
					new ScriptureSelection(new VerseRef(40, 1, 2, scrText.Settings.Versification), "three", 4), NoteStatus.Todo, "Ann",
					CommentTags.Get(scrText).Get(CommentTag.ToDoTagId));
				manager.AddComment(thread.Comments[0]);

				XmlDocument usx = UsfmToUsx.ConvertToXmlDocument(scrText, 40, usfm);
				var annotator = new Annotator(new List<AnnotationSource> { CommentAnnotationSource.Instance }, scrText, 40,
					scrText.Settings.Versification);
				// AnnotateUsx changes the USX document itself through the navigator and also
				// returns the annotations; the asserts below check both.
				Dictionary<string, Annotation> annotations = annotator.AnnotateUsx(usx.CreateNavigator(), usfm);

				Assert.That(annotations.Count, Is.EqualTo(1));
				XmlNode annot = usx.SelectSingleNode("//annot");
				Assert.That(annot.InnerText, Is.EqualTo("three"));
				// The annot's parent must be the char element with style nd, which shows the
				// marker was nested inside the character style rather than splitting it.
				Assert.That(annot.ParentNode.Attributes["style"].Value, Is.EqualTo("nd"));
				// Drops the manager that Get created for this project.
				ParatextCommentManager.RemoveCommentManager(scrText);
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}
	}
}
