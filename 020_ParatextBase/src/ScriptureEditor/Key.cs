/*
 * Declares the contracts of a USFM editor pane: its verse references, USFM content, loaded USX,
 * annotation map and selection, with events when the reference, USFM or selection changes, and a
 * smaller interface that only reads and writes a USFM selection.
 */
using System;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	public interface UsfmPane
	{
		VerseRef BaseReference { get; }
		VerseRef Reference { get; set; }
		event EventHandler ReferenceChanged;
		bool ReformattingInProgress { get; }
		object Usfm { get; set; }
		System.Xml.XmlDocument LoadedUsx { get; set; }
		System.Collections.Generic.Dictionary<string, Paratext.InternalShared.ScriptureEditor.Annotation> LastAnnotationsMap { get; set; }
		/// <summary>
		/// The converted USX and annotation map default to null, so callers may pass only the
		/// source and its properties.
		/// </summary>
		void SetSource(object source, Paratext.FormattedEditor.FormattedEditorControl.SetSourceProperties properties, System.Xml.XmlDocument convertedUsx = null, System.Collections.Generic.Dictionary<string, Paratext.InternalShared.ScriptureEditor.Annotation> annotationsMap = null);
		event EventHandler UsfmChanged;
		Paratext.Data.ScriptureSelection Selection { get; }
		/// <summary>
		/// Both flags default to true; pass false to select without taking focus or scrolling.
		/// </summary>
		bool SetSelection(VerseRef verseRef, int offset, int length, bool allowPaneFocus = true, bool scrollIntoView = true);
		void ScrollSelectionIntoView();
		bool SelectItemByGuid(Guid guid, bool atStart = true);
		event EventHandler SelectionChanged;
		void SetFocus();
		event EventHandler<FocusNotifyEventArgs> FocusNotify;
	}
	public interface UsfmSelectable
	{
		//Read to get UsfmSelection, and post a write to set UsfmSelection.
		UsfmSelection UsfmSelection { get; set; }
	}
}
