using System.Drawing;
using System.Windows.Forms;
using Paratext.Data;

namespace Paratext.Base.ScriptureEditor
{

	/// <summary>
	/// Handles commands issued by an MultipaneForm (formerly InsertFormattingForm), including commands related to the sidebar that call into the main form (Pt6.Views.ScriptureEditorWindow)
	/// </summary>
	public interface MultipaneForm
	{
		/// <summary>
		/// Set sidebar closed status
		/// </summary>
		bool SidebarClosed { set; }

		/// <summary>
		/// Set sidebar closed status
		/// </summary>
		bool PreviewSidebarClosed { set; }

		/// <summary>
		/// Set preview footnote widget closed status
		/// </summary>
		bool PreviewFootnotesClosed { set; }

		/// <summary>
		/// Expose the (probably) current project (though we use it often concurrently with something else without resetting it for GetMarkerChars)
		/// </summary>
		ScrText ScriptureText { get; }

		/// <summary>
		/// Try to create and show a footnote widget above the split container, given the split container and the rectangle containing the relevant preview footnote button.
		/// </summary>
		void UpdateFootnoteWidget(Rectangle buttonRect, SplitContainer splitContainer, bool toggleOpen);

		/// <summary>
		/// See if it's possible to close the footnote widget. This can happen in a variety of situations that aren't caught with a simple event, such when changing dropdown choices.
		/// </summary>
		void TryCloseFootnoteWidget();

		/// <summary>
		/// Just call it closed, when everything closes down
		/// </summary>
		void CloseFootnotes();
	}
}
