using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace quavitra
{
	/// <summary>An HTML event (key, mouse, focus, ...) passed on to the editor's owner.</summary>
	public class HtmlEventArgs : EventArgs
	{
		public HtmlEventArgs(IHTMLEventObj e)
		{
			Event = e;
		}

		public IHTMLEventObj Event { get; }
	}

	/// <summary>A link or form is about to be followed; setting Cancel keeps the document where it is.</summary>
	public class BeforeNavigateEventArgs : CancelEventArgs
	{
		public BeforeNavigateEventArgs(string target, IHTMLElement srcElement)
		{
			Target = target;
			SrcElement = srcElement;
		}

		/// <summary>The address navigated to.</summary>
		public string Target { get; }

		/// <summary>The element followed, usually a link.</summary>
		public IHTMLElement SrcElement { get; }
	}

	public class ReadyStateChangedEventArgs : EventArgs
	{
		public ReadyStateChangedEventArgs(string readyState)
		{
			ReadyState = readyState;
		}

		/// <summary>"loading", "interactive" or "complete".</summary>
		public string ReadyState { get; }
	}

	public class BeforePasteArgs : EventArgs
	{
	}

	/// <summary>A shortcut key is about to be acted on; setting Cancel stops it.</summary>
	public class BeforeShortcutEventArgs : CancelEventArgs
	{
		public BeforeShortcutEventArgs(Keys key)
		{
			Key = key;
		}

		public Keys Key { get; }
	}
}
