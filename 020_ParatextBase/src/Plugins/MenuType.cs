using System.Windows.Forms;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// Plugin menu types
	/// </summary>
	public enum MenuType
	{
		/// <summary>Plugin menu in main window</summary>
		Main,
		/// <summary>Plugin menu in project window</summary>
		ScrText,
		/// <summary>Plugin menu in project window that applies to context menu item</summary>
		ScrTextContext,
		/// <summary>Plugin menu in notes window</summary>
		Notes,
		/// <summary>Plugin menu in list window</summary>
		List,
		/// <summary>Plugin menu in the biblical terms tool</summary>
		BiblicalTermsTool,
		/// <summary>Plugin menu in the biblical terms in list view tool</summary>
		BiblicalTermsList,
        /// <summary>Plugin menu in other windows</summary>
        Other
	}


}
