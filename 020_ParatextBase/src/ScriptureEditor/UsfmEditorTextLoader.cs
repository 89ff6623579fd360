using System;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Loads the text of a chapter (or book) into a <see cref="LoadableUsfmEditor"/>, holds the write lock on it while it
	/// can be edited, and saves the edits through the IPutText.
	/// </summary>
	internal class UsfmEditorTextLoader : IDisposable
	{
		public enum UsfmEditable
		{
			Editable,
			ReadOnly,
			Locked
		}

		private readonly LoadableUsfmEditor editor;
		private readonly IGetText getText;
		private readonly IPutText putText;
		private readonly ScrText scrText;
		private readonly bool obtainLock;
		private readonly Func<SaveRequestedServices.SaveRequestedResult> saveRequested;
		private readonly bool readOnly;
		private VerseRef loadedRef;
		private bool loadedByChapter;
		private string loadedUsfm;
		private WriteLock writeLock;

		public UsfmEditorTextLoader(LoadableUsfmEditor editor, IGetText getText, IPutText putText, ScrText scrText,
			bool obtainLock, Func<SaveRequestedServices.SaveRequestedResult> saveRequested, bool readOnly)
		{
			this.editor = editor;
			this.getText = getText;
			this.putText = putText;
			this.scrText = scrText;
			this.obtainLock = obtainLock;
			this.saveRequested = saveRequested;
			this.readOnly = readOnly;
		}

		public event EventHandler<EditBlockedEventArgs> EditBlocked = delegate { };

		public UsfmEditable EditableState { get; private set; } = UsfmEditable.ReadOnly;

		public bool Modified => loadedUsfm != null && editor.Usfm != null && editor.Usfm.ToString() != loadedUsfm;

		public static string GetSaveRequestedMessageSubject(ScrText scrText, VerseRef vref)
		{
			return string.Format(Localizer.Str("UsfmEditorTextLoader_1", "{0} {1} {2}"), scrText.Name, vref.Book, vref.Chapter);
		}

		/// <summary>Loads the text of the reference unless it is loaded; false when pending edits could not be saved.</summary>
		public bool EnsureLoaded(VerseRef vref, bool byChapter)
		{
			if (loadedUsfm != null && loadedByChapter == byChapter && loadedRef.BookNum == vref.BookNum &&
					(!byChapter || loadedRef.ChapterNum == vref.ChapterNum))
				return true;
			if (Save(true, true) != LockRequestResult.Success)
				return false;
			Load(vref, byChapter);
			return true;
		}

		/// <summary>Saves the edits (asking first when prompt is set); releaseLock lets go of the write lock after.</summary>
		public LockRequestResult Save(bool prompt, bool releaseLock)
		{
			if (Modified)
			{
				var answer = prompt ? saveRequested() : SaveRequestedServices.SaveRequestedResult.Save;
				if (answer == SaveRequestedServices.SaveRequestedResult.Cancel)
					return LockRequestResult.RequestForeLockHolders;
				if (answer == SaveRequestedServices.SaveRequestedResult.Save)
				{
					if (putText == null || writeLock == null)
						return LockRequestResult.Failed;
					string usfm = editor.Usfm.ToString();
					putText.PutText(loadedRef.BookNum, loadedByChapter ? loadedRef.ChapterNum : 0, true, usfm, writeLock);
					loadedUsfm = usfm;
				}
				else
					editor.Usfm = loadedUsfm;
			}
			if (releaseLock)
				ReleaseLock();
			return LockRequestResult.Success;
		}

		/// <summary>Reads the loaded text again, dropping edits.</summary>
		public void Revert()
		{
			if (loadedUsfm != null)
				Load(loadedRef, loadedByChapter);
		}

		private void Load(VerseRef vref, bool byChapter)
		{
			ReleaseLock();
			loadedRef = vref;
			loadedByChapter = byChapter;
			loadedUsfm = getText.GetText(vref, byChapter, true) ?? "";
			editor.LoadUsfm(vref, loadedUsfm);

			EditableState = UsfmEditable.ReadOnly;
			if (putText != null && !readOnly && obtainLock)
			{
				writeLock = scrText.ObtainLock(vref.BookNum, byChapter ? vref.ChapterNum : 0, ReleaseRequested, false);
				EditableState = writeLock != null ? UsfmEditable.Editable : UsfmEditable.Locked;
			}
			editor.UserCanEdit = EditableState == UsfmEditable.Editable;
			editor.LockHeld = writeLock != null;
			if (EditableState == UsfmEditable.Locked)
				EditBlocked(this, new EditBlockedEventArgs());
		}

		private void ReleaseRequested(object sender, LockRequestArgs e)
		{
			e.LockResult = Save(true, true);
			if (e.LockResult != LockRequestResult.Success)
				return;
			// Someone else edits the text now: this editor shows it without editing
			EditableState = UsfmEditable.Locked;
			editor.UserCanEdit = false;
			editor.LockHeld = false;
		}

		private void ReleaseLock()
		{
			writeLock?.Release();
			writeLock = null;
		}

		public void Dispose()
		{
			ReleaseLock();
		}
	}
}
