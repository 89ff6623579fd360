using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HostViews;
using Paratext.Base.Plugins;
using Paratext.SubsystemInterfaces;

namespace Paratext.Plugins.Legacy
{
	/// <summary>
	/// The older kind of plug-ins: add-ins installed in folders under "Plugins/AddIns" beside the program, found through
	/// the add-in pipeline whose other segments stand in the other folders of "Plugins" (007_Pipeline, 027_Contracts,
	/// 028_AddInSideViews, 031_HostSideAdapters). Each add-in runs in a process of its own, with the program as its host
	/// (LegacyAddInHost) and the active project: from its menu item, and at the moment it names in its
	/// QualificationData "RunAt" (ProgramStart, MainFormShown or ProgramShutdown). Its QualificationData "Menu" names the
	/// main window's menu its item goes in (the Advanced menu when it names none). At shutdown every add-in run is asked
	/// to shut down, and the program waits for their processes to end.
	/// </summary>
	public class LegacyPluginManager : PluginManagerBase, ILegacyPluginManager
	{
		private List<AddInInfo> addIns;
		private LegacyAddInHost host;

		public static LegacyPluginManager Default { get; set; }

		private static string PipelineFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");

		public override string PluginsBaseInstallFolder => Path.Combine(PipelineFolder, "AddIns");

		protected override string PluginExtension => "dll";

		/// <summary>The installed add-ins (null when there are none)</summary>
		public IReadOnlyList<IPluginInfo> InstalledPlugins => addIns.Count > 0 ? addIns : null;

		protected override void Load()
		{
			host = new LegacyAddInHost(this);
			foreach (string warning in AddInStore.Update(PipelineFolder))
				Trace.TraceWarning(warning);
			addIns = AddInStore.FindAddIns(typeof(IParatextAddIn), PipelineFolder).Select(token => new AddInInfo(this, token)).ToList();
		}

		protected override void ProblemReporter_ExtraDetailsNeeded(Paratext.Data.ProblemReporter.ExtraDetailsEventArgs args)
		{
			foreach (AddInInfo addIn in addIns)
				args.AddDetails("Installed add-in: " + addIn.Key + ", version: " + addIn.Version);
		}

		/// <summary>Runs the enabled add-ins that run at the given moment ("ProgramStart", "MainFormShown",
		/// "ProgramShutdown"); at "ProgramShutdown" the add-ins run are then shut down</summary>
		public void RunPlugins(string when)
		{
			foreach (AddInInfo addIn in addIns.Where(a => a.Enabled && a.Qualification("RunAt") == when))
				Run(addIn);
			if (when == "ProgramShutdown")
				ShutDown();
		}

		/// <summary>Adds the menu items of the enabled add-ins to the menus (each after a separator when addSeparator)</summary>
		public void InitializeMenuPlugins(MenuStrip menu, ToolStripMenuItem advancedMenu, bool addSeparator, bool mainWindow)
		{
			var separated = new HashSet<ToolStripMenuItem>();
			foreach (AddInInfo addIn in addIns.Where(a => a.Enabled))
			{
				ToolStripMenuItem parent = menu.Items.OfType<ToolStripMenuItem>()
					.FirstOrDefault(item => item.Text.Replace("&", "") == addIn.Qualification("Menu")) ?? advancedMenu;
				if (addSeparator && separated.Add(parent))
					parent.DropDownItems.Add(new ToolStripSeparator());
				parent.DropDownItems.Add(new ToolStripMenuItem(addIn.Name, null, (sender, e) => Run(addIn)) { ToolTipText = addIn.Description });
			}
		}

		/// <summary>Runs the add-in with the active project: activated in a process of its own the first time; brought
		/// forward again when it can be (IParatextAddIn2), run again otherwise</summary>
		private void Run(AddInInfo addIn)
		{
			string activeProject = MainForm.Current?.ActiveScriptureText?.Name;
			try
			{
				if (addIn.View == null)
				{
					addIn.Process = new AddInProcess();
					addIn.View = addIn.Token.Activate<IParatextAddIn>(addIn.Process, AddInSecurityLevel.FullTrust);
				}
				else if (addIn.View is IParatextAddIn2 again)
				{
					again.Activate(activeProject);
					return;
				}
				addIn.View.Run(host, activeProject);
			}
			catch (Exception ex)
			{
				ReportLoadFailure(addIn.Name, ex);
			}
		}

		/// <summary>Asks each add-in run to shut down and gives it up; while their processes still run, the program waits
		/// for them (the user can force them to end)</summary>
		private void ShutDown()
		{
			var processes = new Dictionary<int, string>();
			foreach (AddInInfo addIn in addIns.Where(a => a.View != null))
			{
				PtxUtils.ErrorUtils.IgnoreErrors("The add-in's process may have ended", () =>
				{
					addIn.View.RequestShutdown();
					AddInController.GetAddInController(addIn.View).Shutdown();
				});
				processes[addIn.Process.ProcessId] = addIn.Name;
				addIn.View = null;
			}
			if (processes.Count == 0)
				return;
			using (var form = new WaitForPluginsToShutDownTopForm(processes))
			{
				if (form.ShowDialog() != DialogResult.Abort)
					return;
			}
			foreach (AddInInfo addIn in addIns.Where(a => a.Process != null))
				addIn.Process.Shutdown();
		}

		/// <summary>The file an add-in keeps a piece of its data in: in the project's folder for a project's data,
		/// otherwise in the program's settings folder</summary>
		internal string DataFilePath(string pluginLocation, string projectName, string dataIdentifier)
		{
			if (string.IsNullOrEmpty(projectName))
				return GetPluginDataFilePath(pluginLocation, dataIdentifier);
			return Path.Combine(Paratext.Data.ScrTextCollection.Get(projectName).Directory, GetPluginDataRelativeFilePath(pluginLocation, dataIdentifier));
		}

		/// <summary>An installed add-in, the view of it once it is activated and the process it runs in</summary>
		private sealed class AddInInfo : IPluginInfo
		{
			private readonly LegacyPluginManager manager;

			public AddInInfo(LegacyPluginManager manager, AddInToken token)
			{
				this.manager = manager;
				Token = token;
			}

			public AddInToken Token { get; }
			public IParatextAddIn View { get; set; }
			public AddInProcess Process { get; set; }

			public string Name => Token.Name;
			public string Description => Token.Description;
			public string Version => Token.Version;
			public string Key => Token.AddInFullName;
			public bool Enabled => manager.GetIsPluginEnabled(this);

			public void SetEnabledState(bool enabled, Form owner)
			{
				manager.SetPluginEnabledState(this, enabled);
			}

			/// <summary>A value the add-in names in its QualificationData (null when it names none)</summary>
			public string Qualification(string name)
			{
				return Token.QualificationData[AddInSegmentType.AddIn].TryGetValue(name, out string value) ? value : null;
			}
		}
	}
}
