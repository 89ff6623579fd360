using Paratext.Data;
using Paratext.Data.ProjectComments;
using SIL.Scripture;
using quavitra;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Right click dropdown items' Setup() method takes one of these as its parameter. If more information is
	/// needed, usually create a higher level interface from multiple lower level interfaces. Ideally, the
	/// interfaces should be fairly small to prevent future change if possible, like most Paratext programming.
	/// </summary>
	public interface RightClickMenuItemContext : UsfmSelectable
	{
		/// <summary>
		/// Get a project associated with the right-click
		/// </summary>
		ScrText ScriptureText { get; }

		/// <summary>
		/// The reference at the selection's first location.
		/// </summary>
		VerseRef Reference { get; }

		/// <summary>
		/// The selection (not guaranteed to be internal to a single ScgVerse)
		/// </summary>
		ScriptureSelection Selection { get; }

		/// <summary>
		/// The html selection (only guaranteed valid if called for a single ScgVerse)
		/// </summary>
		IHTMLTxtRange HtmlSelection { get; }

		/// <summary>
		/// So those certain select few can access controls not covered by the interfaces
		/// </summary>
		ScriptureEditorControl ScriptureEditorControl { get; }
	}
}
