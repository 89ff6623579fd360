using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;

namespace Paratext.Plugins.Legacy
{
	/// <summary>
	/// The older kind of plug-ins: add-ins installed in folders under "Plugins/AddIns" beside the program, run through
	/// the add-in pipeline (007_Pipeline, 027_Contracts, 028_AddInSideViews). The host side of that pipeline is not
	/// part of the program and Mono has no System.AddIn, so installed add-ins are listed, and each time the program
	/// would run them (start, main window shown, shutdown) that they were not run is written to the log.
	/// </summary>
	public class LegacyPluginManager : ILegacyPluginManager
	{
		public static LegacyPluginManager Default { get; set; }

		public LegacyPluginManager()
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "AddIns");
			if (Directory.Exists(folder))
			{
				List<string> addIns = Directory.GetDirectories(folder).Select(Path.GetFileName).ToList();
				if (addIns.Count > 0)
					InstalledPlugins = addIns;
			}
		}

		/// <summary>The names of the installed add-ins (null when there are none)</summary>
		public IReadOnlyList<string> InstalledPlugins { get; }

		/// <summary>Runs the add-ins that run at the given moment ("ProgramStart", "MainFormShown", "ProgramShutdown")</summary>
		public void RunPlugins(string when)
		{
			if (InstalledPlugins == null)
				return;
			foreach (string addIn in InstalledPlugins)
				Trace.TraceWarning("Add-in {0} not run at {1}: the add-in host is not available", addIn, when);
		}

		/// <summary>Adds the menu items of the add-ins to the menus (add-ins that can't run have none)</summary>
		public void InitializeMenuPlugins(MenuStrip menu, ToolStripMenuItem advancedMenu, bool addSeparator, bool mainWindow)
		{
		}
	}
}
