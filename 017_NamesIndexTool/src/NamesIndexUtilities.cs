using NamesIndexTool.Data;
using Paratext.Data;

namespace NamesIndexTool
{
	#region NamesIndexUtilities - static class with utility functions for using NamesIndex
	/// <summary>
	/// NamesIndexUtilities - static class with utility functions for using NamesIndex
	/// </summary>
	/// ------------------------------------------------------------------------------------
	public static class NamesIndexUtilities
	{
		/// <summary>
		/// Given a model NamesIndex and project, create a NamesIndex for the project. The
		/// created NamesIndex will initially be empty of any entries with occurrences,
		/// but will have the list of entries and their properties.
		/// </summary>
		public static NamesIndex CreateNamesIndex(HexId prjTextId, string prjTextName,
			CustomCanon canon, NamesIndex mdlNI, int prjPhraseLen)
		{
			// The project is looked up by id and name, so both must refer to an existing text.
			NIGlosser glosser = new NIGlosser(mdlNI, prjTextId, prjTextName, canon, prjPhraseLen);
			// Entries with no usable verse in the model or project are left out, and
			// cross-references to them are dropped.
			return glosser.GlossNamesIndex();
		}
	}
	#endregion
}
