/*
 * Exposes a sequence of Gecko nodes as an IHTMLDOMChildrenCollection that can also be walked with
 * foreach. The collection stores a reference to the sequence itself, so length, item and
 * enumeration each read it again on every use. Enumeration goes through the nested
 * HTMLElementCollectionEnumerator, which steps the Gecko enumerator and converts each node through
 * the editor's ConvertGeckoNodeToIHTMLDomNode. item, by contrast, chooses an adaptor type itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gecko;
using quavitra;

namespace Adaptor
{
    internal class HTMLDOMChildrenCollectionAdaptor : IHTMLDOMChildrenCollection, IEnumerable
    {
        public HTMLDOMChildrenCollectionAdaptor(FirefoxHtmlEditor adaptor, IEnumerable<GeckoNode> elements)
        {
            m_geckoWebBrowser = adaptor;
            m_wrappedElements = elements;
        }

        /// <summary>
        /// This class wraps an enumerator of GeckoNodes and presents each node
        /// as an IHTMLDOMNode.
        /// </summary>
        protected class HTMLElementCollectionEnumerator : IEnumerator
        {
            public HTMLElementCollectionEnumerator(FirefoxHtmlEditor adaptor, IEnumerator geckoEnumerator)
            {
                m_geckoWebBrowser = adaptor;
                m_geckoEnumerator = geckoEnumerator;
            }

            #region IEnumerator Members

            /// <summary>
            /// Conversion happens on each read of Current rather than in MoveNext, so no wrapper is
            /// built for positions that are skipped. The cast requires every item of the wrapped
            /// sequence to be a GeckoNode.
            /// </summary>
            public object Current
            {
                get
                {
                    GeckoNode geckoEl = (GeckoNode)m_geckoEnumerator.Current;
                    return m_geckoWebBrowser.ConvertGeckoNodeToIHTMLDomNode(geckoEl);
                }
            }

            public bool MoveNext()
            {
                return m_geckoEnumerator.MoveNext();
            }

            public void Reset()
            {
                m_geckoEnumerator.Reset();
            }

            #endregion

            private readonly FirefoxHtmlEditor m_geckoWebBrowser;
            private readonly IEnumerator m_geckoEnumerator;
        }

        #region IHTMLDOMChildrenCollection Members

        /// <summary>
        /// Count() is evaluated again on every read and may walk the whole sequence, so reading
        /// length inside a loop costs one pass per read.
        /// </summary>
        public int length
        {
            get { return m_wrappedElements.Count(); }
        }

        public IEnumerator GetEnumerator()
        {
            // A fresh enumerator on every call, so each foreach loop starts at the first child.
            return new HTMLElementCollectionEnumerator(m_geckoWebBrowser, m_wrappedElements.GetEnumerator());
        }

        /// <summary>
        /// ElementAt locates the node at lIndex, and an index below zero or at or past the end
        /// throws ArgumentOutOfRangeException. HTML elements are tested first and get the
        /// specialised adaptor from CreateElementAdaptor. Comments get HTMLCommentAdaptor, and any
        /// other node, such as text, gets a plain HTMLDOMNodeAdaptor.
        /// </summary>
        public object item(int lIndex)
        {
            var childAtIndex = m_wrappedElements.ElementAt(lIndex);
            if (childAtIndex is GeckoHtmlElement)
                return HTMLElementAdaptor.CreateElementAdaptor(m_geckoWebBrowser, (GeckoHtmlElement)childAtIndex);
            if (childAtIndex is GeckoComment)
                return new HTMLCommentAdaptor(m_geckoWebBrowser, (GeckoComment)childAtIndex);
            return new HTMLDOMNodeAdaptor(m_geckoWebBrowser, childAtIndex);
        }

        #endregion

        private readonly FirefoxHtmlEditor m_geckoWebBrowser;
        private readonly IEnumerable<GeckoNode> m_wrappedElements;
    }
}
