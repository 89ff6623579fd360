using Paratext.Data;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>A project to open a window for (see the main window's OpenNewWindows)</summary>
	public class ItemToOpen
	{
		public ScrText Project { get; set; }

		/// <summary>True to open the project as a resource (source language texts)</summary>
		public bool AsResource { get; set; }
	}
}
