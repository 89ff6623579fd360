using System;
using Paratext.Base.Plugins;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// A window with its own menus: once loaded, the menu items of the plug-ins for its kind of menu
	/// (<see cref="MenuType"/>) are added to them.
	/// </summary>
	public abstract class ParatextWindowWithMenus : ParatextWindow
	{
		protected ParatextWindowWithMenus() : this(false)
		{
		}

		protected ParatextWindowWithMenus(bool useDarkMode) : base(useDarkMode)
		{
		}

		/// <summary>Which plug-in menu items the window's menus take</summary>
		protected virtual MenuType MenuType => MenuType.Other;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			PluginManager.Default?.InitializeMenuPlugins(Menus, MenuType);
		}
	}
}
