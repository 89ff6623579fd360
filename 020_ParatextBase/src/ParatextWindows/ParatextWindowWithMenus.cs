using System;
using System.Windows.Forms;
using Paratext.Base.Plugins;
using Paratext.Data;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// A window with its own menus: once loaded, the menu items of the plug-ins for its kind of menu
	/// (<see cref="MenuType"/>) are added to them. Its project menu holds the project commands windows share
	/// (save as RTF, export a draft as PDF, print), which a window hides when it has no use for them.
	/// </summary>
	public abstract class ParatextWindowWithMenus : ParatextWindow
	{
		protected readonly ToolStripMenuItem uiFileSaveRTF = new ToolStripMenuItem("Save as &RTF...") { Name = "uiFileSaveRTF" };
		protected readonly ToolStripMenuItem exportDraftPdfToolStripMenuItem = new ToolStripMenuItem("Export draft as PDF...") { Name = "exportDraftPdfToolStripMenuItem" };
		protected readonly ToolStripMenuItem printToolStripMenuItem = new ToolStripMenuItem("&Print...") { Name = "printToolStripMenuItem" };
		private readonly ToolStripMenuItem projectMenu = new ToolStripMenuItem("Pro&ject") { Name = "projectMenu" };

		protected ParatextWindowWithMenus() : this(false)
		{
		}

		protected ParatextWindowWithMenus(bool useDarkMode) : base(useDarkMode)
		{
			projectMenu.DropDownItems.AddRange(new ToolStripItem[] { uiFileSaveRTF, exportDraftPdfToolStripMenuItem, printToolStripMenuItem });
		}

		/// <summary>Names the window's project menu (after the window's kind)</summary>
		protected void SetProjectMenuText(string text)
		{
			projectMenu.Text = text;
		}

		/// <summary>The project the project menu's commands act on (none by default)</summary>
		protected virtual ScrText BaseProject => null;

		/// <summary>The name of the project the project menu's commands act on</summary>
		protected virtual string BaseProjectName => BaseProject?.Name;

		/// <summary>Which plug-in menu items the window's menus take</summary>
		protected virtual MenuType MenuType => MenuType.Other;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			PluginManager.Default?.InitializeMenuPlugins(Menus, MenuType);
		}
	}
}
