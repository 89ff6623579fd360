using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using NUnit.Framework;
using Paratext.Plugins.Legacy;

namespace ParatextTools.Tests
{
	/// <summary>The program's load of the add-ins with an add-in folder holding an assembly whose add-in class derives from a
	/// type of an assembly that is not there</summary>
	[TestFixture]
	public class BrokenAddInTests
	{
		private static void Compile(string output, string source, params string[] references)
		{
			var options = new CompilerParameters(references) { OutputAssembly = output };
			CompilerResults result = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
			Assert.That(result.Errors.HasErrors, Is.False, string.Join("\n", result.Errors.Cast<CompilerError>()));
		}

		[Test]
		public void AddInThatCantBeLoadedIsSkippedWithAWarning()
		{
			string built = Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N"));
			string addInFolder = Path.Combine(TestContext.CurrentContext.TestDirectory, "Plugins", "AddIns", "BrokenAddIn");
			Directory.CreateDirectory(built);
			Directory.CreateDirectory(addInFolder);
			var log = new StringWriter();
			var listener = new TextWriterTraceListener(log);
			try
			{
				string missing = Path.Combine(built, "MissingBase.dll");	// not installed with the add-in
				Compile(missing, "public class MissingBase { }");
				Compile(Path.Combine(addInFolder, "BrokenAddIn.dll"), "[System.AddIn.AddIn(\"Broken\")] public class Broken : MissingBase { }",
					missing, typeof(System.AddIn.AddInAttribute).Assembly.Location);
				Trace.Listeners.Add(listener);
				var manager = new LegacyPluginManager();	// as the program's start makes it
				listener.Flush();
				Assert.That(manager.InstalledPlugins?.Select(p => p.Name) ?? new string[0], Has.No.Member("Broken"));
				Assert.That(log.ToString(), Does.Contain("BrokenAddIn.dll"));
			}
			finally
			{
				Trace.Listeners.Remove(listener);
				Directory.Delete(addInFolder, true);
				Directory.Delete(built, true);
			}
		}
	}
}
