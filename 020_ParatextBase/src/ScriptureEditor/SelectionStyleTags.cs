using Paratext.Data;
using Paratext.Data.ProjectComments;
using System.Collections.Generic;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// This interface is used to check the compatibility of the current selection to a style tag
	/// in the style of a many-level if statement. 
	/// </summary>
	public interface SelectionStyleTags
	{
		/// <summary>
		///	If the selection is only within note text...
		/// </summary>
		ScrTag NoteStyle { get; }

		/// <summary>
		/// Gets a collection of tags that has styles compatible with the text in the current selection
		/// If the selection spans multiple verses, then no character tags will get returned.
		/// </summary>
		IEnumerable<ScrTag> CharacterStyles { get; }

		/// <summary>
		/// Gets the most specific ParaTag possible for the selection.
		/// </summary>
		ScrTag ParagraphStyle { get; }

		/// <summary>
		/// What are the tag types in the scope that comes before this selection
		/// </summary>
		IEnumerable<ScrTag> PreviousTags { get; }

		/// <summary>
		/// What, then, the tag types in the scope that comes after this selection
		/// </summary>
		IEnumerable<ScrTag> NextTags { get; }
	}
}
