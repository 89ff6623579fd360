using System;
using System.Windows.Forms;
using quavitra;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;

namespace Paratext.FormattedEditor
{
	/// <summary>
	/// Implementations are also MSHTML edit designers, so they receive the browser's key and mouse
	/// events before it handles them.
	/// </summary>
	public interface EditHandler : IHTMLEditDesigner
	{
		void Bind();
		void Register();
		void Unbind();
	}

	/**
	 * Sets the HTML editor to read-only by blocking key events from the browser
	 */
	public class ReadOnlyEditHandler : BasicEditHandler
	{
		public delegate void ReadonlyEnforcedDelegate(object sender, ReadonlyEnforcedEventArgs args);
		public event ReadonlyEnforcedDelegate BeforeReadOnlyEnforced;

		private bool readOnly;

		/// <summary>
		/// No-op by default; the host can replace it to switch the IME off when a composition
		/// starts in read-only mode.
		/// </summary>
		public static Action DeactiveIMEKeyboard = () => { }; // Turns off the IME keyboard so composition cannot edit read-only text

		public ReadOnlyEditHandler(Adaptor.IHtmlEditorAdaptor htmlEditor, bool readOnly)
			: base(null, htmlEditor)
		{
			this.readOnly = readOnly;
		}

		public bool ReadOnly
		{
			get { return this.readOnly; }
			set { this.readOnly = value; }
		}

		/// <summary>
		/// Returns true only for keydown/keypress events whose key is not in the ignore list below.
		/// Every other event type, such as mouse events, counts as not an edit.
		/// </summary>
		public static bool IsEditEvent(IHTMLEventObj e)
		{
			if ((e.EventType != "keydown") && (e.EventType != "keypress"))
			{
				return false;
			}

			// Ignore the Windows key
			if (e.keyCode == 91)
			{
				return false;
			}

			// Ignore the CTRL key
			if (e.keyCode == 0x11)
			{
				return false;
			}

			// Ignore the ALT key
			if (e.keyCode == 0x12)
			{
				return false;
			}

			// Ignore arrow keys and PgUp/Dn
			if ((e.keyCode >= 37 && e.keyCode <= 40) || (e.keyCode == 33 || e.keyCode == 34))
			{
				return false;
			}

			// Ignore ctrl-A
			if (e.CtrlKey && !e.ShiftKey && !e.AltKey && e.keyCode == 65)
			{
				return false;
			}

			// Ctrl-C only copies, so it is not an edit.
			if (e.CtrlKey && !e.ShiftKey && !e.AltKey && e.keyCode == 67)
			{
				return false;
			}

			// Ignore ALT-X (Exit)
			if (e.AltKey && !e.ShiftKey && !e.CtrlKey && e.keyCode == 0x58)
			{
				return false;
			}

			// Ignore F4 (Close Window)
			if (e.AltKey && !e.ShiftKey && !e.CtrlKey && e.keyCode == 0x73)
			{
				return false;
			}

			// Ignore Home/End
			if (e.keyCode == 36 || e.keyCode == 35)
			{
				return false;
			}

			// Ctrl with a zoom key changes the view, not the text.
			if (e.CtrlKey && !e.AltKey && FormZoomer.ZoomAction.None != FormZoomer.InterpretKeyCode((Keys)e.keyCode))
			{ return false; }

			// Ignore function keys (F1-F12, also HELP)
			if (e.keyCode >= 112 && e.keyCode <= 135)
			{
				return false;
			}

			// Ignore Escape
			if (e.keyCode == 27)
			{
				return false;

			}

			// Ignore ctrl-F (Find) and ctrl-O
			if (e.CtrlKey && !e.AltKey && (e.keyCode == 70 || e.keyCode == 79))
			{
				return false;
			}

			// Ignore Ctrl-W
			if (e.CtrlKey && !e.AltKey && e.keyCode == 87)
			{
				return false;
			}

			// Ignore ALT-SPACE
			if (e.AltKey && e.keyCode == 0x20)
			{
				return false;
			}
			// Any key not ignored above counts as an edit, including letters, digits, Enter and
			// Backspace.
			return true;
		}

		/// <summary>
		/// Returning 0 (S_OK) consumes the event; returning 1 (S_FALSE) lets the browser handle it
		/// normally.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (!readOnly)
			{
				return HRESULT.S_FALSE;
			}

			// Make sure IME does not allow user to edit text directly
			if (e.EventType == "startComposition" || e.EventType == "endComposition")
			{
				DeactiveIMEKeyboard();
				/* If we're on OS X, undo must be pressed twice to revert
				 * the IME text. ProgressUtils.InvokeLaterOnUIThread is used to essentially
				 * push it onto the event queue to run the second time. In addition,
				 * try/catch is used because if we have not actually performed an IME action,
				 * there will be nothing to undo, which would result in a severe error otherwise.
				 */
				ProgressUtils.InvokeLaterOnUIThread(() => { try { htmlEditor.Undo(1); } catch { } });
				// Composition events are consumed. The undo runs later on the UI thread, and its
				// exception is swallowed when there is nothing to undo.
				return HRESULT.S_OK;
			}

			if (IsEditEvent(e) && e.EventType == "keypress")
			{
				// readOnly is checked again after the event because a subscriber may clear
				// ReadOnly to let this keypress through.
				BeforeReadOnlyEnforced?.Invoke(this, new ReadonlyEnforcedEventArgs(true));
				if (readOnly)
				{
					return HRESULT.S_OK;
				}
			}
			return HRESULT.S_FALSE;
		}

		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			// We don't want to block the keydown event because that's how we pick up if the CTRL key
			// has been pushed prematurely in order to open up an extractor navigation shortcut. Experience shows
			// that blocking only the keypress, mouse_event events does what we want, so just let it through all 
			// the other cases.
			if (!readOnly || e.EventType == "keydown")
			{
				return HRESULT.S_FALSE;
			}
			if (IsEditEvent(e))
			{
				// false marks an event blocked from TranslateAccelerator rather than a keypress.
				// Unlike PreHandleEvent, a subscriber cannot unblock it.
				BeforeReadOnlyEnforced?.Invoke(this, new ReadonlyEnforcedEventArgs(false));
				return HRESULT.S_OK;
			}

			return HRESULT.S_FALSE;
		}

		/// <summary>
		/// Prevents pasting and cutting in the editor, if the editor is read-only
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="handledEventArgs"></param>
		private void CopyPasteBehaviour_BeforePasteOrCut(object sender, System.ComponentModel.HandledEventArgs handledEventArgs)
		{
			// Make sure user cannot modify text with the mouse context menu
			BeforeReadOnlyEnforced?.Invoke(this, new ReadonlyEnforcedEventArgs(true));
			// |= keeps Handled true if another handler already set it; this handler never clears
			// it.
			handledEventArgs.Handled |= readOnly;
		}

		public override void Bind()
		{
			// When the editor has no copy/paste behaviour, paste and cut are not intercepted in
			// read-only mode.
			if (htmlEditor.CopyPasteBehaviour != null)
			{
				htmlEditor.CopyPasteBehaviour.BeforePaste += CopyPasteBehaviour_BeforePasteOrCut;
				htmlEditor.CopyPasteBehaviour.BeforeCut += CopyPasteBehaviour_BeforePasteOrCut;
			}
			base.Bind();
		}

		public override void Unbind()
		{
			if (htmlEditor.CopyPasteBehaviour != null)
			{
				htmlEditor.CopyPasteBehaviour.BeforePaste -= CopyPasteBehaviour_BeforePasteOrCut;
				htmlEditor.CopyPasteBehaviour.BeforeCut -= CopyPasteBehaviour_BeforePasteOrCut;
			}

			base.Unbind();
		}
	}

	public class ReadonlyEnforcedEventArgs
	{
		public readonly bool ForKeyPressed;
		public bool EventBlocked;

		public ReadonlyEnforcedEventArgs(bool forKeyPress)
		{
			ForKeyPressed = forKeyPress;
		}
	}
}
