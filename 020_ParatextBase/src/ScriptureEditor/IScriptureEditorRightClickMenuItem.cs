using Paratext.Data.ProjectComments;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	///  An interface to Right Clickable Menu Items
	/// </summary>
	public interface IScriptureEditorRightClickMenuItem
	{
		/// <summary>
		/// Setup method called before menu is shown
		/// </summary>
		void Setup(RightClickMenuItemContext context);

		/// <summary>
		/// Shortcut key
		/// </summary>
		Keys Shortcut { get; }

		/// <summary>
		/// Text to use
		/// </summary>
		string Text { get; }

		/// <summary>
		/// Whether to enable
		/// </summary>
		bool Enabled { get; }

		/// <summary>
		/// Whether to show
		/// </summary>
		bool Visible { get; }

		/// <summary>
		/// Name of the menu item
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Menu icon
		/// </summary>
		Image Icon { get; }

		/// <summary>
		/// Event handler to be executed
		/// </summary>
		void Execute(object o, EventArgs ev);
	}

	/// <summary>
	/// A right-click menu item that also shows a submenu with the given item names.
	/// </summary>
	public interface IScriptureEditorRightClickMenuItemWithSubItems : IScriptureEditorRightClickMenuItem
	{
		/// <summary>
		/// Array of sub menu name strings
		/// </summary>
		string[] SubMenuItemNames { get; }
	}
}
