using Adaptor;
using quavitra;

namespace Paratext.FormattedEditor
{
	/// <summary>
	/// Blocks edit events unless lockHeld is true. BeforeLockingEnforced fires first so a handler
	/// can take the lock in time.
	/// </summary>
	public class LockingEditHandler : BasicEditHandler
	{
		private bool lockHeld;
		public delegate void LockingEnforcedDelegate(object sender, LockingEnforcedEventArgs args);

		public event LockingEnforcedDelegate BeforeLockingEnforced;

		public LockingEditHandler(IHtmlEditorAdaptor htmlEditor, bool lockHeld) : base(null, htmlEditor)
		{
			this.lockHeld = lockHeld;
		}

		public bool LockHeld
		{
			get { return lockHeld; }
			set { lockHeld = value; }
		}

		/// <summary>
		/// S_FALSE lets the control carry on with the event; S_OK marks it handled, which blocks
		/// it.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, quavitra.IHTMLEventObj e)
		{
			if (lockHeld)
				return HRESULT.S_FALSE;

			// before the event completes - editable checks should be in the prehandle so we get raised
			// before anything gets screwed up - doing it on active would often be too late
			if (ReadOnlyEditHandler.IsEditEvent(e))
			{
				var evtType = e.EventType;

				// Check events we get sure we generate are edit events

				if (evtType == "keypress")
				{
					if (BeforeLockingEnforced != null)
						BeforeLockingEnforced(this, new LockingEnforcedEventArgs());

					// lockHeld is read again because a BeforeLockingEnforced handler may have set
					// it.
					if (!lockHeld)
						return HRESULT.S_OK;	// this event is BLOCKED
				}
			}
			return HRESULT.S_FALSE;
		}

		public override int TranslateAccelerator(int inEvtDispId, quavitra.IHTMLEventObj e)
		{
			// the keydown event will break on IME input occasionally. But if a key actually makes it to
			// the document, then it's likely to mean something else.
			if (lockHeld || (e.EventType=="keydown")) 
				return HRESULT.S_FALSE;

			// This is the second earliest edit handle event (keydown is raised before it)
			if (ReadOnlyEditHandler.IsEditEvent(e))
			{
				if (BeforeLockingEnforced != null)
					BeforeLockingEnforced(this, new LockingEnforcedEventArgs());

				if (!lockHeld)
					return HRESULT.S_OK;	// this event is BLOCKED
			}
			return HRESULT.S_FALSE;
		}

		private void CopyPasteBehaviour_BeforePasteOrCut(object sender, System.ComponentModel.HandledEventArgs handledEventArgs)
		{
			// if the lock is not held, setting the event as handled blocks the event. The event isn't a DOM event though
			// so this is a bit 'softer' than blocking an edit.
			if (BeforeLockingEnforced != null)
				BeforeLockingEnforced(this, new LockingEnforcedEventArgs());

			// ORed in so that an earlier handler's Handled flag is never cleared.
			handledEventArgs.Handled |= !lockHeld;
		}

		/// <summary>
		/// Bind and Unbind must be paired so the cut and paste handlers are not attached twice.
		/// </summary>
		public override void Bind()
		{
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

	public class LockingEnforcedEventArgs
	{
		public bool EventBlocked;
	}
}
