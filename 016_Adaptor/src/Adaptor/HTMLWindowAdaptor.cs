/*
 * Presents the editor's Gecko window through the quavitra IHTMLWindow2 interface. The only working
 * members are scroll, scrollTo and scrollBy, which forward their coordinates unchanged to the
 * Window of the held FirefoxHtmlEditor; scroll and scrollTo make the same call. Every other
 * member, including document, timers, dialogs, window relations and event-handler properties,
 * throws NotImplementedException, so this adaptor supports scrolling only.
 */
using System;
using Gecko;

namespace Adaptor
{
	public class HTMLWindowAdaptor : quavitra.IHTMLWindow2
	{
		#region Constructor
		/// <summary>
		/// Internal rather than private, so other classes in the assembly can read or replace it.
		/// The scroll members read its Window at call time, so a replaced editor applies from the
		/// next call.
		/// </summary>
		internal FirefoxHtmlEditor  m_firefoxHtmlEditor;
		public HTMLWindowAdaptor(FirefoxHtmlEditor  adaptor)
		{
			m_firefoxHtmlEditor = adaptor;
		}

		#endregion Constructor

		#region IHTMLWindow2 Members

		/// <summary>
		/// item and length throw, so the window cannot be indexed as a frame collection.
		/// </summary>
		public object item(object pvarIndex)
		{
			throw new NotImplementedException();
		}

		public int length
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public quavitra.IHTMLFramesCollection2 frames
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string defaultStatus
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string status
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// setTimeout and clearTimeout, like setInterval and clearInterval below, throw, and
		/// nothing is ever scheduled.
		/// </summary>
		public int setTimeout(string expression, int msec, object language)
		{
			throw new NotImplementedException();
		}

		public void clearTimeout(int timerID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// alert, confirm and prompt throw instead of showing UI or returning a default answer.
		/// </summary>
		public void alert(string message)
		{
			throw new NotImplementedException();
		}

		public bool confirm(string message)
		{
			throw new NotImplementedException();
		}

		public object prompt(string message, string defstr)
		{
			throw new NotImplementedException();
		}

		public object Image
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object location
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object history
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public void close()
		{
			throw new NotImplementedException();
		}

		public object opener
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object navigator
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string name
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// parent, self, top and window throw, so walking from this window to related windows fails
		/// at the first step.
		/// </summary>
		public quavitra.IHTMLWindow2 parent
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public quavitra.IHTMLWindow2 open(string url, string name, string features, bool replace)
		{
			throw new NotImplementedException();
		}

		public quavitra.IHTMLWindow2 self
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public quavitra.IHTMLWindow2 top
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public quavitra.IHTMLWindow2 window
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public void navigate(string url)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The window event-handler properties from onfocus through onscroll throw on both get and
		/// set.
		/// </summary>
		public object onfocus
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onblur
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onload
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onbeforeunload
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onunload
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onhelp
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onerror
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onresize
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onscroll
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// document throws, so the window cannot be used to reach the page's document.
		/// </summary>
		public quavitra.IHTMLDocument2 document
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public quavitra.IHTMLEventObj eventobj
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object _newEnum
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object showModalDialog(string dialog, object varArgIn, object varOptions)
		{
			throw new NotImplementedException();
		}

		public void showHelp(string helpURL, object helpArg, string features)
		{
			throw new NotImplementedException();
		}

		public object screen
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object Option
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public void focus()
		{
			throw new NotImplementedException();
		}

		public bool closed
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public void blur()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Behaves exactly as scrollTo with absolute coordinates: scroll(0, 200) moves the view to
		/// x 0, y 200 whatever its current position.
		/// </summary>
		public void scroll(int x, int y)
		{
			m_firefoxHtmlEditor.Window.ScrollTo(x, y);
		}

		public object clientInformation
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public int setInterval(string expression, int msec, object language)
		{
			throw new NotImplementedException();
		}

		public void clearInterval(int timerID)
		{
			throw new NotImplementedException();
		}

		public object offscreenBuffering
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object execScript(string code, string language)
		{
			throw new NotImplementedException();
		}

		public string toString()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Relative move: starting at y 200, scrollBy(0, 50) ends at y 250 and scrollBy(0, -50) at
		/// y 150.
		/// </summary>
		public void scrollBy(int x, int y)
		{
			m_firefoxHtmlEditor.Window.ScrollBy(x, y);
		}

		/// <summary>
		/// Absolute move: calling scrollTo(0, 0) twice leaves the view at the top both times.
		/// </summary>
		public void scrollTo(int x, int y)
		{
			m_firefoxHtmlEditor.Window.ScrollTo(x, y);
		}

		/// <summary>
		/// moveTo, moveBy, resizeTo and resizeBy throw, so the host window cannot be moved or sized
		/// through this adaptor.
		/// </summary>
		public void moveTo(int x, int y)
		{
			throw new NotImplementedException();
		}

		public void moveBy(int x, int y)
		{
			throw new NotImplementedException();
		}

		public void resizeTo(int x, int y)
		{
			throw new NotImplementedException();
		}

		public void resizeBy(int x, int y)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// external throws like every other non-scroll member.
		/// </summary>
		public object external
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		#endregion IHTMLWindow2 Members
	}
}
