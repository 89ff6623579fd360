/*
 * Wraps one Gecko node so callers can use it through IHTMLDOMNode. Supported calls are forwarded
 * to the node, and any node they return is turned back into an interface object through the
 * editor's ConvertGeckoNodeToIHTMLDomNode. Each wrapper registers with the editor when it is
 * built, so that a reset sets its _stale flag. The node and editor are held in internal fields,
 * which is what lets removeChild unwrap the child it is given.
 */
using System;
using Gecko;
using quavitra;

namespace Adaptor
{
    /// <summary>
    /// This class wraps a Gecko Node and presents it so that it can be accessed
    /// as if it were a DOM Node
    /// </summary>
    public class HTMLDOMNodeAdaptor : IHTMLDOMNode
    {
        internal FirefoxHtmlEditor m_firefoxHtmlEditor;
        internal GeckoNode m_wrappedNode;
        /// <summary>
        /// Set to true by the reset callback registered in the constructor; nothing in this class
        /// sets it back to false.
        /// </summary>
        protected bool _stale;

        /// <summary>
        /// A null node is refused with ArgumentException (its message is the parameter name), so
        /// every wrapper holds a node and the members below use m_wrappedNode without null checks.
        /// The adaptor argument is not checked; a null one throws at the registration call.
        /// </summary>
        public HTMLDOMNodeAdaptor(FirefoxHtmlEditor adaptor, GeckoNode wrappedNode)
        {
            if (wrappedNode == null)
                throw new ArgumentException("wrappedNode");
            m_firefoxHtmlEditor = adaptor;
            m_wrappedNode = wrappedNode;

            // The lambda captures this instance, so a reset marks only this wrapper stale. Both
            // callback arguments are ignored.
            adaptor.WeaklyRegisterForReset(this, (editor, o) => _stale = true);
        }

        #region IHTMLDOMNode Members

        /// <summary>
        /// The Gecko node type enumeration is passed through as its numeric value.
        /// </summary>
        public int nodeType { get { return (int) m_wrappedNode.NodeType; } }

        public IHTMLDOMNode parentNode
        {
            get { return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.ParentNode); }
        }

        public bool hasChildNodes()
        {
            return m_wrappedNode.HasChildNodes;
        }

        public IHTMLDOMChildrenCollection childNodes
        {
            // A new collection object is built on each read, over the node's ChildNodes sequence.
            get { return new HTMLDOMChildrenCollectionAdaptor(m_firefoxHtmlEditor, m_wrappedNode.ChildNodes); }
        }

        public IHTMLAttributeCollection attributes { get { throw new NotImplementedException(); } }

        public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only HTMLDOMNodeAdaptor instances, including subclasses, can be unwrapped; any other
        /// IHTMLDOMNode raises NotImplementedException. The result is a new HTMLDOMNodeAdaptor
        /// around the node Gecko returns, not the oldChild object passed in. Because it is built
        /// directly rather than through ConvertGeckoNodeToIHTMLDomNode, a removed element comes
        /// back as a plain node wrapper.
        /// </summary>
        public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
        {
            if (!(oldChild is HTMLDOMNodeAdaptor))
                throw new NotImplementedException();
            GeckoNode originalOldChild = ((HTMLDOMNodeAdaptor) oldChild).m_wrappedNode;
            return new HTMLDOMNodeAdaptor(m_firefoxHtmlEditor, m_wrappedNode.RemoveChild(originalOldChild));

        }

        public IHTMLDOMNode replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild)
        {
            throw new NotImplementedException();
        }

        public IHTMLDOMNode cloneNode(bool fDeep)
        {
            throw new NotImplementedException();
        }

        public IHTMLDOMNode removeNode(bool fDeep)
        {
            throw new NotImplementedException();
        }

        public IHTMLDOMNode swapNode(IHTMLDOMNode otherNode)
        {
            throw new NotImplementedException();
        }

        public IHTMLDOMNode replaceNode(IHTMLDOMNode replacement)
        {
            throw new NotImplementedException();
        }

        public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only HTML elements and comments are told apart. Every other node type, including
        /// documents and non-HTML elements, reports #text.
        /// </summary>
        public string nodeName
        {
            get
            {
                if (m_wrappedNode is GeckoHtmlElement)
                    return ((GeckoHtmlElement) m_wrappedNode).TagName;
                else if (m_wrappedNode is GeckoComment)
                    return "#comment";
                else
                    return "#text";
            }
        }


        /// <summary>
        /// Elements yield DBNull.Value rather than null. Every other node yields its TextContent,
        /// with an empty string turned into null, so a comment or text node with no characters
        /// reads as null.
        /// </summary>
        public object nodeValue
        {
            get
            {
                if (m_wrappedNode is GeckoHtmlElement)
                    return DBNull.Value;
                var textContent = m_wrappedNode.TextContent;
                return textContent == string.Empty ? null : textContent;
            }
            // Writes to HTML elements are dropped without error. For other nodes the value is cast
            // to string, so a non-string value throws InvalidCastException while null passes the
            // cast.
            set
            {
                if (!(m_wrappedNode is GeckoHtmlElement))
                    m_wrappedNode.TextContent = (string) value;
            }
        }

        public IHTMLDOMNode firstChild
        {
            get
            {
                return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.FirstChild);
            }
        }

        public IHTMLDOMNode lastChild
        {
            get
            {
                return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.LastChild);
            }
        }

        public IHTMLDOMNode previousSibling
        {
            get
            {
                return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.PreviousSibling);
            }
        }

        public IHTMLDOMNode nextSibling
        {
            get
            {
                return m_firefoxHtmlEditor.ConvertGeckoNodeToIHTMLDomNode(m_wrappedNode.NextSibling);
            }
        }

        /// <summary>
        /// Starts as null; this class stores the value but never reads it.
        /// </summary>
        public int? CachedCharacterPosition { get; set; }
        #endregion
    }
}
