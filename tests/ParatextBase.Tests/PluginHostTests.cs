/*
 * Compiles a startup plug-in from source into a plug-in folder under a temp base folder, then
 * points a plug-in manager at that base. It checks that the plug-in runs, that it is listed with
 * its name, version and description, and that its folder is found. When it runs, the plug-in
 * writes a marker file that records whether the host gave it user settings.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using NUnit.Framework;
using Paratext.Base.Plugins;
using Paratext.PluginInterfaces;

namespace ParatextBase.Tests
{
	/// <summary>The plug-in host loads the plug-ins of a plug-in folder and runs the startup ones.</summary>
	[TestFixture]
	public class PluginHostTests
	{
		/// <summary>
		/// A plug-in manager whose install folder is the static Folder, which must be set before
		/// Initialize.
		/// </summary>
		private class FolderPluginManager : PluginManager
		{
			public static string Folder;
			public override string PluginsBaseInstallFolder => Folder;
		}

		[Test]
		public void StartupPluginOfAPluginFolderRuns()
		{
			string baseFolder = Path.Combine(Path.GetTempPath(), "Plugins" + Guid.NewGuid().ToString("N"));
			string pluginFolder = Path.Combine(baseFolder, "Sample");
			Directory.CreateDirectory(pluginFolder);
			string marker = Path.Combine(baseFolder, "ran.txt");
			const string source = @"using System; using Paratext.PluginInterfaces;
public class SamplePlugin : IParatextStartupAutomaticPlugin {
	public string Name => ""Sample""; public Version Version => new Version(1, 2); public string VersionString => null;
	public string Publisher => ""Test""; public string GetDescription(string locale) => ""A sample"";
	public IDataFileMerger GetMerger(IPluginHost host, string id) => null;
	public void Run(IPluginHost host) { System.IO.File.WriteAllText(MARKER, host.UserSettings == null ? ""no settings"" : ""?""); }
}";
			// The assembly is written with the .ptxplg extension inside the Sample folder and
			// references the plug-in interfaces assembly.
			var options = new CompilerParameters { OutputAssembly = Path.Combine(pluginFolder, "Sample.ptxplg") };
			options.ReferencedAssemblies.Add("System.dll");
			options.ReferencedAssemblies.Add(typeof(IParatextPlugin).Assembly.Location);
			CompilerResults result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
				source.Replace("MARKER", "@\"" + marker + "\""));
			Assert.That(result.Errors.HasErrors, Is.False, string.Join("\n", result.Errors.Cast<CompilerError>()));

			FolderPluginManager.Folder = baseFolder;
			// The host is created with null arguments before the manager is initialized, so the
			// plug-in finds no user settings and writes "no settings".
			PluginManager.CreateHost(null, null, null);
			PluginManager.Initialize(new FolderPluginManager());
			PluginManager.Default.RunStartupPlugins();

			Assert.That(File.ReadAllText(marker), Is.EqualTo("no settings"));
			IPluginInfo info = PluginManager.Default.InstalledPlugins.Single();
			// new Version(1, 2) is reported as the string "1.2".
			Assert.That(new[] { info.Name, info.Version, info.Description }, Is.EqualTo(new[] { "Sample", "1.2", "A sample" }));
			Assert.That(PluginManager.Default.FoldersWithPlugins, Is.EqualTo(new[] { pluginFolder }));
		}
	}
}
