using System;
using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The main window's menus, for the title-bar search of menu commands.</summary>
	public interface IWindowMenuProvider
	{
		/// <summary>Every menu command of the main window and of the open windows</summary>
		IEnumerable<WindowMenuItem> GetWindowMenuItems();

		/// <summary>Tells the user that an on/off menu command is now on or off</summary>
		void MenuItemToggled(string menuText, bool isChecked);
	}

	/// <summary>What the search needs of a menu item.</summary>
	public interface IMenuItem
	{
		bool Available { get; }
		bool Enabled { get; }
		string Name { get; }
		string Text { get; }
		bool Checked { get; }
		bool IsBinaryOption { get; }
		void PerformClick();
	}

	/// <summary>A menu command, with the window (null for the main window) and project it belongs to.</summary>
	public sealed class WindowMenuItem : IComparable<WindowMenuItem>
	{
		public WindowMenuItem(IParatextWindow window, string projectName, HexId projectId, IMenuItem menuItem,
			string menuPrefix, bool isActive)
		{
			Window = window;
			ProjectName = projectName;
			ProjectId = projectId;
			MenuItem = menuItem;
			MenuPrefix = menuPrefix;
			IsActive = isActive;
		}

		public IParatextWindow Window { get; }
		public string ProjectName { get; }
		public HexId ProjectId { get; }
		public IMenuItem MenuItem { get; }
		/// <summary>The menus above the item, joined with " > "</summary>
		public string MenuPrefix { get; }
		/// <summary>Whether the item's window is the active one</summary>
		public bool IsActive { get; }
		public string MenuText => MenuItem.Text;
		/// <summary>The name the window is shown under: its project's name</summary>
		public string DisplayName => ProjectName;

		/// <summary>The search lists the active window's items first, then each window's items together.</summary>
		public int CompareTo(WindowMenuItem other)
		{
			return IsActive != other.IsActive ? (IsActive ? -1 : 1) : string.CompareOrdinal(DisplayName, other.DisplayName);
		}
	}
}
