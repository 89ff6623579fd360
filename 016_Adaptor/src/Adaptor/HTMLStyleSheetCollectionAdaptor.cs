/*
 * Presents the editor document's style sheets as a collection. length reports how many there are,
 * and Item wraps the sheet at an integer index in an HTMLStyleSheetAdaptor.
 */
using System;
using System.Collections;
using Gecko;
using quavitra;

namespace Adaptor
{
	public class HTMLStyleSheetCollectionAdaptor : IHTMLStyleSheetsCollection, IEnumerable
	{
		readonly FirefoxHtmlEditor m_geckoWebBrowser;

		public HTMLStyleSheetCollectionAdaptor(FirefoxHtmlEditor adaptor)
		{
			m_geckoWebBrowser = adaptor;
		}

		#region IHTMLStyleSheetsCollection Members

		public int length
		{
			// The document's count is unsigned and is cast to int here.
			get { return (int)m_geckoWebBrowser.Document.StyleSheets.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			throw new NotImplementedException();
		}

		public object Item(ref object pvarIndex)
		{
			// Only a boxed int is accepted as the index. A long, short or string index throws
			// ArgumentException, even if its value is in range.
			if (!(pvarIndex is int))
				throw new ArgumentException("pvarIndex");
#pragma warning disable CS0618 // Type or member is obsolete
			// The style sheet at the given index is returned.
			return new HTMLStyleSheetAdaptor(m_geckoWebBrowser.Document.StyleSheets[(uint)(int)pvarIndex]);
#pragma warning restore CS0618 // Type or member is obsolete
		}

		#endregion

	}
}
