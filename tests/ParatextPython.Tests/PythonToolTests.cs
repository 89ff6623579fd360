/*
 * Runs small Python scripts through an IronPython engine and compares what they print. One script
 * reads a chapter of a project through ScrTextPy and VerseRefPy; the other calls ScrLanguagePy's
 * conversion and comparison methods. RunTool imports each script as a module, so its top-level
 * code runs on import and its print output is captured as UTF-8.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using NUnit.Framework;
using Paratext.Data;

namespace ParatextPython.Tests
{
	[TestFixture]
	public class PythonToolTests
	{
		[Test]
		public void CustomTool_ReadsVerseThroughScrTextPy()
		{
			string folder = Path.Combine(Path.GetTempPath(), "PythonTests" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(folder, "ABC");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ff</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The book has two chapters, so getting chapter 2's text shows the text is chosen by
			// reference.
			File.WriteAllText(Path.Combine(project, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n\\c 2\n\\v 1 Two\n");
			// The collection is initialized before the script runs, so ScrTextPy(Project) can find
			// ABC by name.
			ScrTextCollection.Initialize(folder, false);
			File.WriteAllText(Path.Combine(folder, "ReadVerse.py"),
				"from Paratext.Python import ScrTextPy, VerseRefPy\n" +
				"print(ScrTextPy(Project).GetText(VerseRefPy(40, 2, 1), 1, 0))\n");
			// With these arguments the whole of chapter 2 comes back, \c line included; print adds
			// the final newline after the text's own.
			Assert.That(RunTool(folder, "ReadVerse"), Is.EqualTo("\\c 2\n\\v 1 Two\n\n"));
			Directory.Delete(folder, true);
		}

		[Test]
		public void CustomTool_ReadsLanguageThroughScrLanguagePy()
		{
			string folder = Path.Combine(Path.GetTempPath(), "PythonTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Lang.py"), "# coding: utf-8\nfrom Paratext.Python import ScrLanguagePy\n" +
				"l = ScrLanguagePy('en')\nprint(l.ToBase(u'caf\u00e9'), l.ToUpper('ab'), l.Compare('a', 'A', 1), l.Compare('b', 'a', 0))\n");
			// Expected output: ToBase strips the accent from café, ToUpper gives AB, comparing a
			// with A returns 0 when the third argument is 1, and comparing b with a returns 1 when
			// it is 0.
			Assert.That(RunTool(folder, "Lang"), Is.EqualTo("cafe AB 0 1\n"));
			Directory.Delete(folder, true);
		}

		static string RunTool(string folder, string module)
		{
			// Hosted as the checking tools' runner hosts a tool: search paths of the tool folder and
			// the program folder only, the project name as a builtin, a script that imports the tool.
			ScriptEngine engine = IronPython.Hosting.Python.CreateEngine();
			// The search paths are the tool folder, for the script's module, and the test
			// assembly's folder, so ParatextPython.dll can be found.
			engine.SetSearchPaths(new[] { folder, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) });
			var output = new MemoryStream();
			// Everything the script prints goes to this stream, which is read back as UTF-8 after
			// the run.
			engine.Runtime.IO.SetOutput(output, Encoding.UTF8);
			// As a builtin, Project is visible in every module without an import; its value names
			// the project the first test creates.
			IronPython.Hosting.Python.GetBuiltinModule(engine).SetVariable("Project", "ABC");
			// The bootstrap loads ParatextPython.dll through clr before importing the tool,
			// because the tool's Paratext.Python import needs it.
			engine.CreateScriptSourceFromString("import sys\r\nimport clr\r\nclr.AddReference('ParatextPython.dll')\r\n\r\nimport " + module + "\r\n",
				SourceCodeKind.File).Execute(engine.CreateScope());
			return Encoding.UTF8.GetString(output.ToArray());
		}
	}
}
