/*
 * Wraps a Gecko HTML element that has child elements, such as select or tbody, so callers can
 * enumerate its children through an element collection adaptor and, for a select element only,
 * read or set the selected index.
 */
using System.Collections;
using System.Linq;
using Gecko;
using Gecko.DOM;

namespace Adaptor
{
	/// <summary>
	/// Common functionality for a HTMLElement that can enumerate through child elements like select and tbody.
	/// </summary>
	public class HTMLEnumerableHTMLElementAdaptor : HTMLElementAdaptor, IEnumerable
	{
		private readonly HTMLElementCollectionAdaptor _childElements;

		protected internal HTMLEnumerableHTMLElementAdaptor(FirefoxHtmlEditor adaptor,
															GeckoHtmlElement wrappedElement)
			: base(adaptor, wrappedElement)
		{
			// Keeps only the child nodes that are elements, so text and comment nodes are never
			// enumerated.
			_childElements = new HTMLElementCollectionAdaptor(m_firefoxHtmlEditor,
				m_wrappedElement.ChildNodes.Where(x => x is GeckoElement).Cast<GeckoHtmlElement>());
		}

		/// <summary>
		/// Both the getter and the setter pass through to the select element; any other wrapped
		/// element type throws NotImplementedException.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				if (m_wrappedElement is GeckoSelectElement)
					return (m_wrappedElement as GeckoSelectElement).SelectedIndex;
				else
					throw new System.NotImplementedException();
			}
			set
			{
				if (m_wrappedElement is GeckoSelectElement)
					(m_wrappedElement as GeckoSelectElement).SelectedIndex = value;
				else
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Yields the filtered element children held by the collection adaptor.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _childElements.GetEnumerator();
		}
	}
}
