/*
 * Holds the saved state of a PluginWindow: the window type to recreate, the plugin control's type
 * key and state string, and the title used as its name.
 */
using Paratext.Base.ParatextWindows;
using Paratext.Data.Plugins;
using Paratext.PluginInterfaces;
using SIL.Scripture;

namespace Paratext.Base.Plugins
{
	public class PluginWindowMemento : ParatextWindowMemento
	{
		public override string WindowType
		{
			get => typeof(PluginWindow).AssemblyQualifiedName;
		}

		public string NameInCaseOfError { get; set; }

		public override string LocalizedName
		{
			get => NameInCaseOfError;
		}

		public string ControlType;
		public string State;
	}
}
