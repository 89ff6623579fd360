/*
 * Forwards the state of an option element to the quavitra option interface. Each accessor casts
 * the element stored by the HTMLElementAdaptor base to GeckoOptionElement and reads or writes the
 * matching Gecko property directly. Nothing is cached, so every read reflects the live DOM.
 */
using System;
using Gecko;
using Gecko.DOM;

namespace Adaptor 
{
	public class HTMLOptionElement : HTMLElementAdaptor, quavitra.IHTMLOptionElement
	{
		internal HTMLOptionElement(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement) : base(adaptor, wrappedElement)
		{
		}

		#region IHTMLOptionElement Members

		public bool selected
		{
			get
			{
				// The cast throws InvalidCastException if the wrapped element is not an option.
				// Every accessor below repeats this cast.
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				return geckoOptionElement.Selected;
			}
			set
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				geckoOptionElement.Selected = value;
			}
		}

		public string value
		{
			get
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				return geckoOptionElement.Value;
			}
			set
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				geckoOptionElement.Value = value;
			}
		}

		public bool defaultSelected
		{
			get
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				return geckoOptionElement.DefaultSelected;
			}
			set
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				// Per the DOM, defaultSelected mirrors the option's selected attribute and is
				// distinct from the live selected state set above.
				geckoOptionElement.DefaultSelected = value;
			}
		}

		public int index
		{
			get
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				// Per the DOM, this is the option's position within its list of options, as Gecko
				// reports it.
				return geckoOptionElement.Index;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string text
		{
			get
			{
				GeckoOptionElement geckoOptionElement = (GeckoOptionElement) m_wrappedElement;
				return geckoOptionElement.Text;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public quavitra.IHTMLFormElement form
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		#endregion
	}
}
