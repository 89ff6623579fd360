using System.Collections.Generic;
using Paratext.Checks.CMS;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// One custom tool: a Python script in the CMS folder with how it is run and where its
	/// results go.
	/// </summary>
	public class CMSItem
	{
		/// <summary>Name shown for the tool and its results.</summary>
		public string CheckName;
		/// <summary>File name of the script in the CMS folder.</summary>
		public string ScriptFileName;
		public CMSOutputMode OutputMode;
		/// <summary>The script reads a word list from InputFile.</summary>
		public bool WordlistCheck;
		/// <summary>The script writes into the output project.</summary>
		public bool OutputToProject;
		public bool EncodeFilesAsUtf8;
		/// <summary>An empty caption means the parameter is unused.</summary>
		public string Parameter1Caption = "";
		public string Parameter2Caption = "";
		public List<CMSOption> OptionsList = new List<CMSOption>();
	}
}
