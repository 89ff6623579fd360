using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;

namespace ParatextData.Checking.Tests
{
	/// <summary>A project "CHK" (with Matthew) in a temporary projects folder, loaded through the collection.</summary>
	public abstract class CheckingTestBase
	{
		protected string projectsFolder;

		[SetUp]
		public void CreateProject()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "CheckingTests-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projectsFolder, "CHK");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>CHK</Name><Guid>0c0c</Guid><FileNamePostPart>CHK.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATCHK.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 In the beginning was the other word.\n\\v 2 Then the end.\n");
			ScrTextCollection.Initialize(projectsFolder, false);
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}

		/// <summary>The project as read from disk again (a new ScrText)</summary>
		protected ScrText ReloadedProject()
		{
			ScrTextCollection.RefreshScrTexts(true);
			return ScrTextCollection.Get("CHK");
		}
	}
}
