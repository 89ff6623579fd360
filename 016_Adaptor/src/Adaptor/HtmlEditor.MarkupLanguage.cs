/*
 * Exposes a wrapped Gecko input element through the IHTMLInputElement interface, so callers
 * written against that interface can read and change form inputs in the Firefox-based editor. Some
 * members read or write raw attributes on the wrapped element. Others cast it to GeckoInputElement
 * and use its live properties. Text ranges over the input come from a separate range adaptor that
 * receives both the editor and this adaptor.
 */
using System;
using System.Runtime.InteropServices;
using quavitra;
using Gecko;
using Gecko.DOM;

namespace Adaptor
{
	public class HTMLInputAdaptor : HTMLElementAdaptor, IHTMLInputElement
	{
		internal HTMLInputAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
			: base(adaptor, wrappedElement)
		{

		}

		/// <summary>
		/// The cast assumes the wrapped element really is an input element; any other Gecko element
		/// makes this throw InvalidCastException at the first call, not at construction.
		/// </summary>
		private GeckoInputElement GetInputElement()
		{
			return (GeckoInputElement)m_wrappedElement;
		}

		#region IHTMLInputElement Members

		/// <summary>
		/// The getter reads the markup attribute, so it returns whatever the page declared. Setting
		/// the type always throws a COMException.
		/// </summary>
		public string type
		{
			get
			{
				return m_wrappedElement.GetAttribute("type");
			}
			set
			{
				throw new COMException("Command Not Supported");
			}
		}

		/// <summary>
		/// This uses the live Value property rather than the "value" attribute, so it reflects what
		/// the user has typed and not the markup's initial value.
		/// </summary>
		public string value
		{
			get
			{
				return GetInputElement().Value;
			}
			set
			{
				GetInputElement().Value = value;
			}
		}

		/// <summary>
		/// Name goes straight through the attribute, unlike value.
		/// </summary>
		public string name
		{
			get
			{
				return m_wrappedElement.GetAttribute("name");
			}
			set
			{
				m_wrappedElement.SetAttribute("name", value);
			}
		}

		public bool status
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

		public bool disabled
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

		public object form
		{
			get { throw new NotImplementedException(); }
		}

		public int size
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
		/// The copy-paste code treats a negative result as "no limit". For example, with maxLength
		/// 10, current text of 7 characters and a 5-character clipboard, its form Paste truncates
		/// the insert to 3 characters.
		/// </summary>
		public int maxLength
		{
			get
			{
				var data = m_wrappedElement.GetAttribute("maxlength");
				// A null from GetAttribute maps to -1. Non-null text goes to int.Parse, so "10"
				// gives 10, and an empty or non-numeric attribute throws FormatException.
				if (null == data) return -1;
				return int.Parse(data);
			}
			set
			{
				// The number is stored as attribute text, so a negative value written here reads
				// back as that negative number.
				m_wrappedElement.SetAttribute("maxlength", value.ToString());
			}
		}

		public void select()
		{
			((GeckoInputElement)m_wrappedElement).Select();
		}

		public object onchange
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

		public object onselect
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

		public string defaultValue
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

		public object readOnly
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
		/// Each call builds a new range adaptor bound to this input, so ranges are not shared
		/// between callers. The form copy-paste code catches a failure here and falls back to
		/// assigning value directly.
		/// </summary>
		public IHTMLTxtRange createTextRange()
		{
			return new HtmlInputRangeObjectAdaptor(m_firefoxHtmlEditor, this);
		}

		public bool indeterminate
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

		public bool defaultChecked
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
		/// The @ prefix lets the C# keyword be used as the interface member name. Reads and writes
		/// go through the live Checked property of the Gecko element.
		/// </summary>
		public bool @checked
		{
			get
			{
				return ((GeckoInputElement)m_wrappedElement).Checked;
			}
			set
			{
				((GeckoInputElement)m_wrappedElement).Checked = value;
			}
		}

		public object border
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

		public int vspace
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

		public int hspace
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

		public string alt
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

		public string src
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

		public string lowsrc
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

		public string vrml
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

		public string dynsrc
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

		public string readyState
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public bool complete
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object loop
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

		public string align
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

		public object onabort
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

		public int width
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

		public int height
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

		public string start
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

		#endregion
	}
}
