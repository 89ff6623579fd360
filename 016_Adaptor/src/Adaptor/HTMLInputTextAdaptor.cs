/*
 * Exposes the caret and selection offsets of a Gecko input element as ints for the quavitra
 * text-input interface. Each accessor casts the wrapped element to GeckoInputElement and converts
 * between Gecko's unsigned offsets and signed ints.
 */
using System;
using Gecko;
using Gecko.DOM;

namespace Adaptor 
{
	public class HTMLInputTextAdaptor : HTMLInputAdaptor, quavitra.IHTMLInputTextElement2
	{
		internal HTMLInputTextAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement) : base(adaptor, wrappedElement)
		{
		}

		#region quavitra.IHTMLInputTextElement2 Members

		public int selectionStart
		{
			get
			{
				GeckoInputElement geckoInputElement = (GeckoInputElement) m_wrappedElement;
				return (int) geckoInputElement.SelectionStart;
			}
			set
			{
				// Negative values are clamped to 0 before the unsigned conversion. For example, -3
				// becomes 0 rather than wrapping to a very large uint.
				uint theStart = (uint)(value < 0 ? 0 : value);
				
				GeckoInputElement geckoInputElement = (GeckoInputElement) m_wrappedElement;
				geckoInputElement.SelectionStart = theStart;
			}
		}

		public int selectionEnd
		{
			get
			{
				GeckoInputElement geckoInputElement = (GeckoInputElement) m_wrappedElement;
				return (int) geckoInputElement.SelectionEnd;
			}
			set
			{
				// The same clamping applies here, so any negative end becomes 0.
				uint theEnd = (uint)(value < 0 ? 0 : value);
				
				GeckoInputElement geckoInputElement = (GeckoInputElement) m_wrappedElement;
				geckoInputElement.SelectionEnd = theEnd;
			}
		}

		public void setSelectionRange(int start, int end)
		{
			throw new NotImplementedException();
		}

		#endregion

	}
}
