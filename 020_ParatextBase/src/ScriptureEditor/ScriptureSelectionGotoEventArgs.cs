using System;
using Paratext.Data;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Class that wraps a ScriptureSelection object to be gone to.
	/// </summary>
	public class ScriptureSelectionGotoEventArgs : EventArgs
	{
		/// <summary>
		/// the selection that we are going to
		/// </summary>
		public readonly ScriptureSelection ScriptureSelection;

		/// <summary />
		public ScriptureSelectionGotoEventArgs(ScriptureSelection scriptureSelection)
		{
			// The selection is stored as given. A null value is not rejected.
			ScriptureSelection = scriptureSelection;
		}
	}
}
