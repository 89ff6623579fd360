/*
 * Holds an export's target folder and whether to open that location afterward.
 */
using System.Windows.Forms;
using Paratext.Data;


namespace Paratext.ToolsMenu
{
	public class ExportFormMemento
	{
		public string LastFolder;
		public bool OpenFileLocationAfterExport;
	}
}
