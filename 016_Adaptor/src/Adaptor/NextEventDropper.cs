using Gecko;

namespace Adaptor
{
	/// <summary>
	/// This class helps us get rid of spurious events of the same type.
	/// </summary>
	public class NextEventDropper
	{
		private bool m_ignoreNextContentMenuEvent;
		private bool m_ignoreNextKeyPressEvent;
		private int _keyCode;

		public void AfterEvent(AdaptorHTMLEventObj htmlEventObj, DomEventArgs geckoEvent)
		{
			// If we handled the mouseup from a right-click, then we need to ignore the next contextmenu event.
			// Can't just look for a mouseup followed by a contextmenu event
			// because although that often happens (e.g. a default text editing context menu shows up in a text box)
			// there are times when the context menu comes up even though the app has handled the right mouse button.
			if (htmlEventObj.EventType == "mouseup" && ((DomMouseEventArgs)geckoEvent).Button == GeckoMouseButton.Right)
			{
				// The flag is set only if the right-button mouseup was handled, and it is cleared
				// when that mouseup was not handled.
				m_ignoreNextContentMenuEvent = geckoEvent.Handled; // now we'll be on the look-out for a contextmenu event.
			}
		}

		// Does the event get to be processed?
		public bool BeforeEvent(AdaptorHTMLEventObj htmlEventObj)
		{
			// Each flag suppresses at most one event and is cleared once it is used.
			if (m_ignoreNextContentMenuEvent && htmlEventObj.EventType == "contextmenu")
			{
				m_ignoreNextContentMenuEvent = false;
				return true; // TRUE to ignore, as opposed to firing the event
			}

			if (m_ignoreNextKeyPressEvent && htmlEventObj.EventType == "keypress")
			{
				m_ignoreNextKeyPressEvent = false;
				// The key-press flag is cleared even when the key code differs, so that mismatched
				// event still fires. A stored code of zero matches any key.
				if (_keyCode == 0 || _keyCode == htmlEventObj.keyCode)
					return true; // TRUE to ignore, as opposed to firing the event
			}

			return false;
		}

		public void KeyDownWasHandledByAccelerator(AdaptorHTMLEventObj htmlEventObj)
		{
			m_ignoreNextKeyPressEvent = true;
			_keyCode = htmlEventObj.keyCode;
		}
	}
}
