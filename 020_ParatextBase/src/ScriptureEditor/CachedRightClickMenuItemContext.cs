using Paratext.Data;
using quavitra;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// This class caches values about a right click event,
	/// to avoid requesting them through the expensive interface of quavitra.
	/// </summary>
	public class CachedRightClickMenuItemContext : RightClickMenuItemContext, UsfmSelectable
	{
		private readonly ScriptureEditorControl _scriptureEditorControl;
		/// <summary>
		/// Each cached value is read from the control once, on first use, and kept for the life of
		/// this context; later changes in the editor are not seen.
		/// </summary>
		private UsfmSelection _cacheUsfmSelection;
		private SIL.Scripture.VerseRef? _cacheReference;
		private ScriptureSelection _cachedSelection;

		public CachedRightClickMenuItemContext(ScriptureEditorControl scriptureEditorControl)
		{
			_scriptureEditorControl = scriptureEditorControl;
		}

		/// <summary>
		/// This property gets the UsfmSelection for the selected text.
		/// </summary>
		public UsfmSelection UsfmSelection
		{
			get
			{
				// A null from the control is not cached, so the control is asked again on the next
				// read.
				return _cacheUsfmSelection ?? (_cacheUsfmSelection = _scriptureEditorControl.UsfmSelection);
			}
			// Setting goes straight to the control and leaves the cached value as it was.
			set { _scriptureEditorControl.UsfmSelection = value; }
		}

		/// <summary>
		/// This property gets the ScriptureText for this Context.
		/// </summary>
		public ScrText ScriptureText
		{
			get { return _scriptureEditorControl.ScriptureText; }
		}

		/// <summary>
		/// This property gets the current Scripture Reference.
		/// </summary>
		public SIL.Scripture.VerseRef Reference
		{
			get
			{
				// VerseRef is a struct, so a nullable field marks whether it has been read yet.
				if (!_cacheReference.HasValue)
					_cacheReference = _scriptureEditorControl.Reference;

				return _cacheReference.Value;
			}
		}

		/// <summary>
		/// This property gets the current Scripture selection.
		/// </summary>
		public ScriptureSelection Selection
		{
			get { return _cachedSelection ?? (_cachedSelection = _scriptureEditorControl.Selection); }
		}

		/// <summary>
		/// This property gets the original html selection.
		/// </summary>
		public IHTMLTxtRange HtmlSelection
		{
			// Not cached: every read asks the control for a fresh range.
			get { return _scriptureEditorControl.GetTextRangeSelection(); }
		}

		/// <summary>
		/// 	This property gets the ScriptureEditorControl for this Context.
		/// </summary>
		public ScriptureEditorControl ScriptureEditorControl
		{
			get { return _scriptureEditorControl; }
		}
	}
}
