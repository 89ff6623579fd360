/*
 * Wraps a Gecko form element so callers can use it through the quavitra form and enumeration
 * interfaces. The editor and element go to the HTMLElementAdaptor base constructor, and reset
 * later reads the element back as m_wrappedElement. Resetting a form goes straight to Gecko's
 * Reset on that element, with no state kept in this class.
 */
using System;
using System.Runtime.InteropServices;
using Gecko;
using Gecko.DOM;

namespace Adaptor 
{
	public class HTMLFormElementAdaptor : HTMLElementAdaptor, quavitra.IHTMLFormElement, System.Collections.IEnumerable
	{
		/// <summary>
		/// The constructor takes any GeckoHtmlElement, so the caller must pass an element that
		/// really is a form for reset to work.
		/// </summary>
		internal HTMLFormElementAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement) : base(adaptor, wrappedElement)
		{
		}

		#region quavitra.IHTMLFormElement Members

		public string action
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

		public string dir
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

		public string encoding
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

		public string method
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

		public object elements
		{
			get { throw new NotImplementedException(); }
		}

		public string target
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

		public object onsubmit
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

		public object onreset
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

		public int length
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

		public void submit()
		{
			throw new NotImplementedException();
		}

		public void reset()
		{
			// The cast throws InvalidCastException if the wrapped element is not a
			// GeckoFormElement. The cast runs on every call, so the adaptor holds no typed copy of
			// the element.
			GeckoFormElement geckoFormElement = (GeckoFormElement) m_wrappedElement;
			geckoFormElement.Reset();
		}
		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			throw new NotImplementedException();
		}

		#endregion

		#region quavitra.IHTMLFormElement Members


		public object item([Optional] object name, [Optional] object index)
		{
			throw new NotImplementedException();
		}

		public object tags(object tagName)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
}
