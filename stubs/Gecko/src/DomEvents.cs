// Stand-in for the Gecko HTML engine: the DOM event arguments the browser raises, and navigation event arguments.
using System;
using Gecko.Interop;
using Gecko.DOM;

namespace Gecko
{
	public enum GeckoMouseButton
	{
		Left = 0,
		Middle = 1,
		Right = 2
	}

	/// <summary>Key codes of the engine's key events.</summary>
	public static class XulRunnerVKs
	{
		public const uint KEY_VK_BACK_SPACE = 8;
		public const uint KEY_VK_ALT = 18;
		public const uint KEY_VK_LEFT = 37;
		public const uint KEY_VK_RIGHT = 39;
		public const uint KEY_VK_DELETE = 46;
		public const uint KEY_VK_F4 = 115;
	}

	/// <summary>The node a DOM event was aimed at.</summary>
	public class DomEventTarget
	{
		private readonly GeckoNode m_node;

		internal DomEventTarget(GeckoNode node)
		{
			m_node = node;
		}

		public GeckoElement CastToGeckoElement() => m_node as GeckoElement;
	}

	/// <summary>A DOM event as the engine hands it to listeners.</summary>
	public class DomEvent : nsIDOMEvent, nsIDOMUIEvent
	{
		internal DomEvent(string type, GeckoNode target)
		{
			Type = type;
			Target = target;
		}

		public string Type { get; }
		public GeckoNode Target { get; }
		public bool DefaultPrevented { get; private set; }
		internal bool Stopped { get; private set; }

		public void PreventDefault() => DefaultPrevented = true;
		public void StopPropagation() => Stopped = true;
	}

	public class DomEventArgs : EventArgs
	{
		private readonly DomEvent m_event;

		public DomEventArgs(GeckoNode target, string type)
		{
			m_event = new DomEvent(type, target);
			Target = target == null ? null : new DomEventTarget(target);
		}

		public DomEventTarget Target { get; }

		public object DomEvent => m_event;

		/// <summary>Set by a handler that dealt with the event.</summary>
		public bool Handled { get; set; }

		public bool DefaultPrevented => m_event.DefaultPrevented;

		public void PreventDefault() => m_event.PreventDefault();

		public void StopPropagation() => m_event.StopPropagation();
	}

	public class DomUIEventArgs : DomEventArgs
	{
		public DomUIEventArgs(GeckoNode target, string type) : base(target, type)
		{
		}

		public int Detail { get; set; }
	}

	public class DomKeyEventArgs : DomUIEventArgs
	{
		public DomKeyEventArgs(GeckoNode target, string type, uint keyCode, int keyChar = 0) : base(target, type)
		{
			KeyCode = keyCode;
			KeyChar = keyChar;
		}

		public uint KeyCode { get; }
		public int KeyChar { get; }
		public bool CtrlKey { get; set; }
		public bool AltKey { get; set; }
		public bool ShiftKey { get; set; }
	}

	public class DomMouseEventArgs : DomUIEventArgs
	{
		public DomMouseEventArgs(GeckoNode target, string type, GeckoMouseButton button) : base(target, type)
		{
			Button = button;
		}

		public GeckoMouseButton Button { get; }
		public int ClientX { get; set; }
		public int ClientY { get; set; }
		public int ScreenX { get; set; }
		public int ScreenY { get; set; }
		public bool CtrlKey { get; set; }
		public bool AltKey { get; set; }
		public bool ShiftKey { get; set; }
	}

	public class DomDragEventArgs : DomMouseEventArgs
	{
		private readonly object m_dataTransfer;

		public DomDragEventArgs(GeckoNode target, string type, string text) : base(target, type, GeckoMouseButton.Left)
		{
			m_dataTransfer = new StandInDataTransfer(text);
		}

		public object GetDataTransfer() => m_dataTransfer;
	}

	internal class StandInDataTransfer : nsISupports
	{
		internal StandInDataTransfer(string text)
		{
			Text = text;
		}

		internal string Text { get; }
	}

	public class GeckoException : Exception
	{
		public GeckoException(string message) : base(message)
		{
		}
	}
}

namespace Gecko.DOM
{
	/// <summary>The data carried by a drag.</summary>
	public class DataTransfer
	{
		private readonly StandInDataTransfer m_data;

		public DataTransfer(mozIDOMWindowProxy window, nsISupports dataTransfer)
		{
			m_data = dataTransfer as StandInDataTransfer;
		}

		/// <summary>
		/// Only plain text is carried in this stub: any format other than Text or text/plain gives
		/// an empty string, while a real drag can hold other formats such as text/html.
		/// </summary>
		public string GetData(string format) => format == "Text" || format == "text/plain" ? m_data?.Text ?? "" : "";
	}
}

namespace Gecko.Events
{
	public class GeckoNavigatingEventArgs : System.ComponentModel.CancelEventArgs
	{
		public GeckoNavigatingEventArgs(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; }
	}

	public class GeckoNavigatedEventArgs : EventArgs
	{
		public GeckoNavigatedEventArgs(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; }
	}

	public class GeckoDocumentCompletedEventArgs : EventArgs
	{
		public GeckoDocumentCompletedEventArgs(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; }
	}

	public class GeckoNavigationErrorEventArgs : EventArgs
	{
		public GeckoNavigationErrorEventArgs(Uri uri, int errorCode)
		{
			Uri = uri;
			ErrorCode = errorCode;
		}

		public Uri Uri { get; }
		public int ErrorCode { get; }
	}
}
