/*
 * Colours the current verse, from its verse marker up to the next one, in a Scripture pane whose
 * pane or form lacks focus. The colour is cleared when the pane gets a focus notification. It
 * reacts to HTML loading, to focus notifications and to the hosting form deactivating. A
 * containsHighlight flag stops a second highlight from being laid over the first and lets removal
 * be skipped when nothing is coloured. Removal records the user's selection and reapplies it
 * afterwards.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using SIL.Scripture;
using PtxUtils.UI;
using Paratext.Base.ParatextWindows;
using Adaptor;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.VerseHighlighting
{
	/// <summary>
	/// Handles highlighting of the current verse in a Scripture pane that does not have focus.
	/// </summary>
	public class VerseHighlighter
	{
		readonly UsfmSinglePaneControl control;
		readonly IHtmlEditorAdaptor editor;
		bool containsHighlight;

		/// <summary>
		/// If true, verse highlighting is enabled.
		/// </summary>
		public static bool Enabled { get; set; }

		/// <summary>
		/// The colour to highlight the verse in.
		/// </summary>
		public static Color HighlightColor { get; set; }

		static VerseHighlighter()
		{
			// Falls back to yellow when no colour sets are defined.
			HighlightColor = Colors.ColorSets?[0].LightHighlight ?? Color.Yellow;
		}

		internal VerseHighlighter(UsfmSinglePaneControl control, IHtmlEditorAdaptor editor)
		{
			this.control = control;
			this.editor = editor;

			control.FocusNotify += VerseHighlighter_FocusNotify;
			control.HtmlLoaded += Control_HtmlLoaded;

			editor.Perform(() =>
			{
				var form = editor.Control.FindForm();
				if (form != null)
				{
					form.Deactivate += FindAndHighlightVerse;
					// Unhooks the Deactivate handler once the form is disposed.
					form.Disposed += (sender, args) => { form.Deactivate -= FindAndHighlightVerse; };
				}
			});
		}

		void Control_HtmlLoaded(object sender, System.EventArgs e)
		{
			Update();
		}

		internal void Update()
		{
			// Always clears first, so an earlier highlight is not left behind when one of the
			// checks below returns.
			RemoveHighlighting();
			if (!IsEnabled())
				return;

			// Either the pane itself counts as focused or, otherwise, its form or its being the
			// dock panel's active document does. A focused view gets no highlight.
			if (control.CheckFocusOnPane)
			{
				if (control.ContainsFocus)
					return;
			}
			else
			{
				var form = control.FindForm();
				if (form != null && form.ContainsFocus)
					return;

				var window = form as ParatextWindow;
				if (window != null)
				{
					if (window.DockPanel?.ActiveDocument == window)
						return;
				}
			}

			FindAndHighlightVerse(null, System.EventArgs.Empty);
		}

		void VerseHighlighter_FocusNotify(object sender, FocusNotifyEventArgs focusNotifyEventArgs)
		{
			RemoveHighlighting();
		}

		bool IsEnabled()
		{
			return Enabled
				&& !control.IsDisposed
				&& !control.VerseHighlightingDisabled
				&& !control.VerseHistoryView;
		}

		void FindAndHighlightVerse(object sender, System.EventArgs args)
		{
			if (!IsEnabled() || control.Reference.IsDefault || editor.HtmlDocument2?.GetBody() == null)
				return;

			// Books that Canon counts as extra material get no verse highlight.
			if (Canon.IsExtraMaterial(control.Reference.BookNum))
				return;

			if (containsHighlight)
				return;

			var startVerseRefElement = VerseRefHtmlUtilities.FindPreviousClosestVerseRefElement(editor, control.Reference);
			if (startVerseRefElement == null)
				return;

			HighlightVerse(startVerseRefElement);
		}

		void RemoveHighlighting()
		{
			if (!containsHighlight || !IsEnabled())
				return;

			containsHighlight = false;

			// Recording and reapplying the selection around the removal keeps the user's selection
			// as it was.
			var selectionDetails = HtmlHighlightUtils.RecordSelection(editor);
			HtmlHighlightUtils.RemoveHighlighting(editor?.HtmlDocument2?.GetBody());
			HtmlHighlightUtils.ApplySelection(editor, selectionDetails);
		}

		void HighlightVerse(IHTMLElement verseRefElement)
		{
			containsHighlight = true;

			var startVerseRefPointer = HtmlUtilities.GetStartPointer(verseRefElement);
			// The highlight ends at the first verse reference element after the start one, so it
			// covers only that verse's text.
			var endVerseRefElement = HtmlUtilities.NextElements(startVerseRefPointer)
				.FirstOrDefault(x => !x.Equals(verseRefElement) && VerseRefHtmlUtilities.IsVerseRefElement(x));

			HtmlHighlightUtils.Highlight(verseRefElement, endVerseRefElement, HighlightColor);
		}
	}
}
