using System;

namespace Paratext.Base.ScriptureEditor
{
	using SIL.Scripture;

	/// <summary>
	/// Interface to present a usfm editor we can delegate reference loading to
	/// "cleanly" rather than with an abominable hack.
	/// </summary>
	internal interface LoadableUsfmEditor
	{			
		/// <summary>
		/// Assign the indicated baseVerseRef as the new baseVerseRef for the editor,
		/// however that's stashed inside the control
		/// </summary>
		void LoadUsfm(VerseRef baseVerseRef, object usfm);

		/// <summary>
		/// Set UserCanEdit on the control
		/// </summary>
		bool UserCanEdit { set; }

		/// <summary>
		/// Set LockHeld on the control, which may or may not be used
		/// </summary>
		bool LockHeld { set; }

		/// <summary>
		/// The usfm held by the editor
		/// </summary>
		object Usfm { get; set; }

		/// <summary>
		/// Signal something happened to the focus
		/// </summary>
		event EventHandler<FocusNotifyEventArgs> FocusNotify;
	}
}
