using System;

namespace Paratext.Base.ScriptureEditor.CallerHighlighting
{
	/// <summary>
	/// Lets two panes keep footnote caller highlighting in step through their selection and focus
	/// events.
	/// </summary>
	internal interface CallerHighlightSynchronizable
	{
		/// <summary>
		/// Highlights the caller with this id in this pane.
		/// </summary>
		void HighlightCaller(string callerId);
		string SelectionCallerId { get; }

		event EventHandler SelectionChanged;
		event EventHandler<FocusNotifyEventArgs> FocusNotify;
	}
}

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	// A place where edit handlers interact with the rest of the world. As of Paratext 7.1, for normal scripture
	// edit operations it is an object. But it is defined as an interface to facilitate testing.
	public interface EditHandlerContext
	{
		// If asked for stylesheet info or usfm, we need the editor to be up to date
		Paratext.Data.ScrStylesheet ScrStylesheet { get; }
		/// <summary>
		/// The text whose stylesheet and usfm the handlers work with.
		/// </summary>
		Paratext.Data.ScrText ScriptureText { get; }
		object Usfm { get; set; }
		SIL.Scripture.VerseRef BaseReference { get; }
		SIL.Scripture.VerseRef Reference { get; }
		void GotoScriptureSelection(Paratext.Data.ScriptureSelection scriptureSelection);
		/// <summary>
		/// Reformats the editor straight away so later reads of Usfm and selection match its
		/// content.
		/// </summary>
		void ReformatNow();
		SelectionStyleTags SelectionStyleTags { get; }
		UsfmSelectable UsfmSelectable { get; }

		// Performs any post-processing of Usfm done by the control host, e.g. StudyBibleControl performs
		// remapping of additions.
		string PostProcessUsfm(string htmlUsfm);
	}
}

namespace Paratext.Base.StudyBible
{
	public interface IDisconnectScriptureViewSource
	{
		SIL.Scripture.VerseRef Reference { get; set; }
		int PaneCode { get; }
		Paratext.Data.ScrText ScriptureText { get; }
		/// <summary>
		/// Reloads the annotations shown in the view from the current text.
		/// </summary>
		void RefreshAnnotations();
		void SelectItemByGuid(Guid guid, bool atStart = true);
	}
}

namespace Paratext.Base.UsfmDiff
{
	using Adaptor = global::Adaptor;
	using Paratext.Data.StudyBible;

	public interface IGetAdditions
	{
		/// <summary>
		/// Gives the usfm modifications that apply to the given verse.
		/// </summary>
		System.Collections.Generic.IEnumerable<UsfmModify> Get(SIL.Scripture.VerseRef verseRef);
	}

	public enum PaneSide
	{
		Left,
		Right
	}

	internal enum Direction
	{
		Forward,
		Backward
	}

	public interface IDiffControl
	{
		/// <summary>
		/// Only a setter, so callers can turn the option on or off but cannot read it back.
		/// </summary>
		bool AutoSaveChanges { set; }
		bool DoubleSpaced { get; set; }
		bool HideRemovedText { set; }
		bool HideUnchangedPara { get; set; }
		Adaptor.IHtmlEditorAdaptor HtmlEditor { get; }
		bool IsReady { get; }
		SIL.Scripture.VerseRef Reference { get; set; }
		Paratext.Data.ScriptureSelection Selection { get; }
		bool ShowOnlyVerseText { get; set; }
		/// <summary>
		/// The share of the width given to the left pane.
		/// </summary>
		double SplitterProportion { set; }
		Paratext.InternalShared.ScriptureEditor.ScriptureView View { get; }
		double Zoom { get; set; }
		event System.EventHandler<Paratext.FormattedEditor.CreateContextMenuEventArgs> CreateContextMenu;
		event System.EventHandler EditBlocked;
		/// <summary>
		/// Returns the selected text of the chosen pane.
		/// </summary>
		string GetSelectedText(PaneSide side);
		void GotoFirstDiff();
		/// <summary>
		/// Returns false when no further difference is found; currentBookOnly stops the search at
		/// the end of the book.
		/// </summary>
		bool NextDiff(bool currentBookOnly);
		bool PrevDiff();
		/// <summary>
		/// Asks the user before saving; the returned bool gives the outcome of the prompt.
		/// </summary>
		bool PromptAndSave();
		void Save();
		void SetRevealCharacters(Paratext.Base.AutoReplace.ThreeWayState value);
		/// <summary>
		/// lastFindPane tells which pane the selection belongs to.
		/// </summary>
		void SetSelection(Paratext.Data.ScriptureSelection newSelection, PaneSide lastFindPane);
	}

	public enum DiffChangeStyle
	{
		BlueGray,
		RedGreen,
		UnderlineStrikeThrough,
		Underlinesuperscript
	}

	/// <summary>
	/// Looks up the marker's occurrence given by duplicateIndex and returns the range it covers
	/// through first and count.
	/// </summary>
	delegate bool Replace(System.Collections.Generic.List<Paratext.Data.UsfmToken> usfmTokens, string usfmMarker, uint duplicateIndex, bool markTokenAsTemporary, out int first, out int count);
}
