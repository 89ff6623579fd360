/*
 * Validates burrito metadata by running a small Python script in an embedded IronPython engine.
 * The metadata stream is the script's standard input and its standard error is captured in memory.
 * Returns the captured error text, null if nothing was written to standard error, or a fixed
 * message if the script itself throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.ProblemReporter;

namespace Paratext.ScriptureBurrito
{
	static class FoodInspector
	{
		public static string InspectBurrito(Stream metadataStream)
		{
			var py = IronPython.Hosting.Python.CreateEngine();
			// The search paths are replaced with the validator folder, its site-packages archive
			// and the Python library zip beside this assembly, so the script's imports resolve
			// only from these.
			var paths = py.GetSearchPaths();
			paths.Clear();
			paths.Add(Path.Combine(ParatextInfo.BaseFolder, "ScriptureBurrito", "SchemaValidator"));
			paths.Add(Path.Combine(ParatextInfo.BaseFolder, "ScriptureBurrito", "SchemaValidator", "site-packages.zip"));
			paths.Add(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PythonLib.zip"));
			py.SetSearchPaths(paths);

			var script = CreatePythonScript();
			var source =
				py.CreateScriptSourceFromString(script, SourceCodeKind.File);

			var ms = new MemoryStream();
			py.Runtime.IO.SetInput(metadataStream, Encoding.UTF8);
			py.Runtime.IO.SetErrorOutput(ms, Encoding.UTF8);

			try
			{
				source.Execute(py.CreateScope());
			}
			catch (Exception exc)
			{
				var eo = py.GetService<ExceptionOperations>();
				string error = eo.FormatException(exc);
				Trace.TraceError("{0}", error);
				ErrorReporter.Default.ReportException(exc);
				return "Error when attempting to inspect food";
			}
			finally
			{
				// Puts the engine's streams back on the console whether or not the script threw.
				py.Runtime.IO.RedirectToConsole();
			}

			// The position is past zero only if the script wrote to standard error; its success
			// message goes to standard output, which is not captured, so valid metadata yields
			// null.
			if (ms.Position <= 0)
				return null;
			ms.Position = 0;

			using (TextReader tr = new StreamReader(ms, Encoding.UTF8))
				return tr.ReadToEnd();
		}

		private static string CreatePythonScript()
		{
			var sb = new StringBuilder();
			sb.AppendFormat(@"# coding=utf-8
import sys
import validate
import os.path
import io

input=sys.stdin
try:
    validate.validate(input)
    print(""No errors."")
except Exception as ex:
    sys.stderr.write(str(ex))
");
			return sb.ToString();
		}
	}
}
