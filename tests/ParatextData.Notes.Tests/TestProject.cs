/*
 * Gives each notes test a fresh projects folder under the temporary path that holds one project,
 * ABC, with a one-verse Matthew book, loaded through ScrTextCollection.Initialize. TearDown
 * deletes the whole folder, including any other projects or repositories a test wrote into it.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;

namespace ParatextData.Notes.Tests
{
	/// <summary>A project folder in a temporary projects folder, loaded through the collection.</summary>
	public abstract class TestProjectBase
	{
		protected string projectsFolder;
		protected ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			// A new GUID for each run keeps the folders of different tests and runs apart.
			projectsFolder = Path.Combine(Path.GetTempPath(), "NotesTests-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projectsFolder, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ab</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			scrText = ScrTextCollection.Get("ABC");
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}
	}
}
