/*
 * Presents the document shown by a FirefoxHtmlEditor through IHTMLDocument2 and IHTMLDocument3.
 * The adaptor keeps the editor and nothing of the page itself. Members that touch the DOM cast the
 * editor to GeckoWebBrowser and its Document to GeckoDomDocument on each call, so they see the
 * document loaded at that moment. Elements found there are wrapped through
 * HTMLElementAdaptor.CreateElementAdaptor, or HTMLElementCollectionAdaptor for sets. The only
 * other state is a cached selection wrapper, which GetSelection reuses while the Gecko selection
 * stays the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gecko;
using quavitra;

namespace Adaptor
{
    public class HtmlDocumentAdaptor : IHTMLDocument2, IHTMLDocument3
    {
        /// <summary>
        /// Set only by the constructor; it is the single link to the browser for all the DOM
        /// lookups below.
        /// </summary>
        public FirefoxHtmlEditor FirefoxHtmlEditor { get; private set; }
        public HtmlDocumentAdaptor(FirefoxHtmlEditor adaptor)
        {
            FirefoxHtmlEditor = adaptor;
        }

        #region IHTMLDocument2 Members

        /// <summary>
        /// Reads the ready state from the editor on each call; nothing is cached here.
        /// </summary>
        public string GetReadyState()
        {
            return FirefoxHtmlEditor.ReadyState;
        }

        public bool ExecCommand(string cmdID, bool showUI, object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A new HTMLWindowAdaptor is created on each call, so two calls return distinct objects
        /// over the same editor.
        /// </summary>
        public IHTMLWindow2 GetParentWindow()
        {
            return new HTMLWindowAdaptor(FirefoxHtmlEditor);
        }

        public void SetDesignMode(string p)
        {
            throw new NotImplementedException();
        }

        public object QueryCommandValue(string cmdID)
        {
            throw new NotImplementedException();
        }

        public void SetOnkeypress(object p)
        {
            throw new NotImplementedException();
        }

        public void SetOnclick(object p)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both arguments are ignored and the returned adaptor is built with null; this method does
        /// not touch the document itself.
        /// </summary>
        public IHTMLStyleSheet CreateStyleSheet(string bstrHref, int lIndex)
        {
            return new HTMLStyleSheetAdaptor(null);
        }

        /// <summary>
        /// Returns null when the editor has no Window or the Window has no Selection. Otherwise the
        /// cached wrapper is rebuilt only when it is missing or does not compare equal to the
        /// current Gecko selection. For example, the first call builds a CachedSelection, and a
        /// later call with the same selection returns the HTMLSelectionObject of that same cached
        /// wrapper.
        /// </summary>
        public IHTMLSelectionObject GetSelection()
        {
            if (FirefoxHtmlEditor.Window == null)
                return null;
            if (FirefoxHtmlEditor.Window.Selection == null)
                return null;

            GeckoSelection geckoSelection = FirefoxHtmlEditor.Window.Selection;
            if (m_cachedSelection == null || !m_cachedSelection.Equals(geckoSelection))
                m_cachedSelection = new CachedSelection(FirefoxHtmlEditor, geckoSelection);
            return m_cachedSelection.HTMLSelectionObject;
        }

        /// <summary>
        /// x and y are passed as given to Gecko's ElementFromPoint. When no element is at the point
        /// the result is null. The direct cast requires a hit element to be a GeckoHtmlElement, so
        /// a non-HTML element raises InvalidCastException.
        /// </summary>
        public IHTMLElement ElementFromPoint(int x, int y)
        {
            GeckoHtmlElement element = (GeckoHtmlElement)((GeckoDomDocument)((GeckoWebBrowser)FirefoxHtmlEditor).Document).ElementFromPoint(x, y);
            if (element == null)
                return null;
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, element);
        }

        public string GetCharset()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Kept across GetSelection calls; it is null until the first call that finds a selection,
        /// then replaced whenever the Gecko selection no longer compares equal.
        /// </summary>
        private CachedSelection m_cachedSelection = null;

        /// <summary>
        /// Returns null when no document is loaded or it has no body yet. HTMLBodyAdaptor reads
        /// Document.Body again in its constructor, and these checks keep that lookup from
        /// dereferencing null.
        /// </summary>
        public IHTMLElement GetBody()
        {
        	if(((GeckoWebBrowser)FirefoxHtmlEditor).Document == null)
        		return null;
        	if(((GeckoWebBrowser)FirefoxHtmlEditor).Document.Body == null)
				return null;
            return new HTMLBodyAdaptor(FirefoxHtmlEditor);
        }

        /// <summary>
        /// Builds a new collection adaptor from the editor on each call.
        /// </summary>
        public IHTMLStyleSheetsCollection GetStyleSheets()
        {
            return new HTMLStyleSheetCollectionAdaptor(FirefoxHtmlEditor);
        }

        /// <summary>
        /// Has no effect on the document.
        /// </summary>
        public void Clear()
        {
        }

        public object GetScript()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetAll(string xpath = "//*")
        {
            var geckoElementCollection = ((GeckoNode) ((GeckoWebBrowser)FirefoxHtmlEditor).Document).EvaluateXPath(xpath);
            return new HTMLElementCollectionAdaptor(FirefoxHtmlEditor, geckoElementCollection.GetNodes().Cast<GeckoHtmlElement>(), geckoElementCollection);
        }

        /// <summary>
        /// Whatever ActiveElement returns goes to CreateElementAdaptor without the null check that
        /// ElementFromPoint and getElementById make.
        /// </summary>
        public IHTMLElement GetActiveElement()
        {
            GeckoHtmlElement activeElement = ((GeckoDomDocument)((GeckoWebBrowser)FirefoxHtmlEditor).Document).ActiveElement;
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, activeElement);
        }

        public IHTMLElementCollection GetImages()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetApplets()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetLinks()
        {
            // Selects every element with tag name a, whether or not it has an href. The node list
            // is cast directly to IEnumerable<GeckoHtmlElement>, so it must implement that
            // interface, and the same object is passed both as the sequence and as the underlying
            // collection.
            var elements = ((GeckoDomDocument)((GeckoWebBrowser)FirefoxHtmlEditor).Document).GetElementsByTagName("a");
            return new HTMLElementCollectionAdaptor(FirefoxHtmlEditor, (IEnumerable<GeckoHtmlElement>)elements, elements);
        }

        public IHTMLElementCollection GetForms()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetAnchors()
        {
            throw new NotImplementedException();
        }

        public void SetTitle(string p)
        {
            throw new NotImplementedException();
        }

        public string GetTitle()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetScripts()
        {
            throw new NotImplementedException();
        }

        public string GetDesignMode()
        {
            throw new NotImplementedException();
        }

        public object GetFrames()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetEmbeds()
        {
            throw new NotImplementedException();
        }

        public IHTMLElementCollection GetPlugins()
        {
            throw new NotImplementedException();
        }

        public void SetAlinkColor(object p)
        {
            throw new NotImplementedException();
        }

        public object GetAlinkColor()
        {
            throw new NotImplementedException();
        }

        public void SetBgColor(object p)
        {
            throw new NotImplementedException();
        }

        public object GetBgColor()
        {
            throw new NotImplementedException();
        }

        public void SetFgColor(object p)
        {
            throw new NotImplementedException();
        }

        public object GetFgColor()
        {
            throw new NotImplementedException();
        }

        public void SetLinkColor(object p)
        {
            throw new NotImplementedException();
        }

        public object GetLinkColor()
        {
            throw new NotImplementedException();
        }

        public void SetVlinkColor(object p)
        {
            throw new NotImplementedException();
        }

        public object GetVlinkColor()
        {
            throw new NotImplementedException();
        }

        public string GetReferrer()
        {
            throw new NotImplementedException();
        }

        public object GetLocation()
        {
            throw new NotImplementedException();
        }

        public string GetLastModified()
        {
            throw new NotImplementedException();
        }

        public void SetURL(string p)
        {
            throw new NotImplementedException();
        }

        public string GetURL()
        {
            throw new NotImplementedException();
        }

        public void SetDomain(string p)
        {
            throw new NotImplementedException();
        }

        public string GetDomain()
        {
            throw new NotImplementedException();
        }

        public void SetCookie(string p)
        {
            throw new NotImplementedException();
        }

        public string GetCookie()
        {
            throw new NotImplementedException();
        }

        public void SetExpando(bool p)
        {
            throw new NotImplementedException();
        }

        public bool GetExpando()
        {
            throw new NotImplementedException();
        }

        public void SetCharset(string p)
        {
            throw new NotImplementedException();
        }

        public void SetDefaultCharset(string p)
        {
            throw new NotImplementedException();
        }

        public string GetDefaultCharset()
        {
            throw new NotImplementedException();
        }

        public string GetMimeType()
        {
            throw new NotImplementedException();
        }

        public string GetFileSize()
        {
            throw new NotImplementedException();
        }

        public string GetFileCreatedDate()
        {
            throw new NotImplementedException();
        }

        public string GetFileModifiedDate()
        {
            throw new NotImplementedException();
        }

        public string GetFileUpdatedDate()
        {
            throw new NotImplementedException();
        }

        public string GetSecurity()
        {
            throw new NotImplementedException();
        }

        public string GetProtocol()
        {
            throw new NotImplementedException();
        }

        public string GetNameProp()
        {
            throw new NotImplementedException();
        }

        public void DummyWrite(int psarray)
        {
            throw new NotImplementedException();
        }

        public void DummyWriteln(int psarray)
        {
            throw new NotImplementedException();
        }

        public object Open(string URL, object name, object features, object replace)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Like Clear, it has no effect.
        /// </summary>
        public void Close()
        {
        }

        public bool QueryCommandSupported(string cmdID)
        {
            throw new NotImplementedException();
        }

        public bool QueryCommandEnabled(string cmdID)
        {
            throw new NotImplementedException();
        }

        public bool QueryCommandState(string cmdID)
        {
            throw new NotImplementedException();
        }

        public bool QueryCommandIndeterm(string cmdID)
        {
            throw new NotImplementedException();
        }

        public string QueryCommandText(string cmdID)
        {
            throw new NotImplementedException();
        }

        public bool ExecCommandShowHelp(string cmdID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gecko creates the element from eTag in the current document, and the direct cast
        /// requires the result to be a GeckoHtmlElement. The new element is not inserted into the
        /// tree by this method.
        /// </summary>
        public IHTMLElement CreateElement(string eTag)
        {
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, (GeckoHtmlElement)((GeckoDomDocument)((GeckoWebBrowser)FirefoxHtmlEditor).Document).CreateElement(eTag));
        }

        public void SetOnhelp(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnhelp()
        {
            throw new NotImplementedException();
        }

        public object GetOnclick()
        {
            throw new NotImplementedException();
        }

        public void SetOndblclick(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOndblclick()
        {
            throw new NotImplementedException();
        }

        public void SetOnkeyup(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnkeyup()
        {
            throw new NotImplementedException();
        }

        public void SetOnkeydown(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnkeydown()
        {
            throw new NotImplementedException();
        }

        public object GetOnkeypress()
        {
            throw new NotImplementedException();
        }

        public void SetOnmouseup(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnmouseup()
        {
            throw new NotImplementedException();
        }

        public void SetOnmousedown(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnmousedown()
        {
            throw new NotImplementedException();
        }

        public void SetOnmousemove(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnmousemove()
        {
            throw new NotImplementedException();
        }

        public void SetOnmouseout(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnmouseout()
        {
            throw new NotImplementedException();
        }

        public void SetOnmouseover(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnmouseover()
        {
            throw new NotImplementedException();
        }

        public void SetOnreadystatechange(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnreadystatechange()
        {
            throw new NotImplementedException();
        }

        public void SetOnafterupdate(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnafterupdate()
        {
            throw new NotImplementedException();
        }

        public void SetOnrowexit(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnrowexit()
        {
            throw new NotImplementedException();
        }

        public void SetOnrowenter(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnrowenter()
        {
            throw new NotImplementedException();
        }

        public int SetOndragstart(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOndragstart()
        {
            throw new NotImplementedException();
        }

        public void SetOnselectstart(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnselectstart()
        {
            throw new NotImplementedException();
        }

        public void SetOnbeforeupdate(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnbeforeupdate()
        {
            throw new NotImplementedException();
        }

        public void SetOnerrorupdate(object p)
        {
            throw new NotImplementedException();
        }

        public object GetOnerrorupdate()
        {
            throw new NotImplementedException();
        }

        public string toString()
        {
            throw new NotImplementedException();
        }

        public void releaseCapture()
        {
            throw new NotImplementedException();
        }

        public void recalc(bool fForce)
        {
            throw new NotImplementedException();
        }

        public IHTMLDOMNode createTextNode(string text)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The root is converted with as, so a root that is not a GeckoHtmlElement reaches
        /// CreateElementAdaptor as null instead of raising a cast error.
        /// </summary>
        public IHTMLElement documentElement()
        {
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, ((GeckoDomDocument)((GeckoWebBrowser)FirefoxHtmlEditor).Document).DocumentElement as GeckoHtmlElement);
        }

        /// <summary>
        /// Returns the Name of the editor's Window as it is; nothing here generates a value or
        /// checks that it is unique.
        /// </summary>
        public string uniqueID()
        {
            return FirefoxHtmlEditor.Window.Name;
        }

        public bool attachEvent(string sEvent, object pDisp)
        {
            throw new NotImplementedException();
        }

        public void detachEvent(string sEvent, object pDisp)
        {
            throw new NotImplementedException();
        }

        public object onrowsdelete
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object onrowsinserted
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object oncellchange
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object ondatasetchanged
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object ondataavailable
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object ondatasetcomplete
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object onpropertychange
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object dir
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object oncontextmenu
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object onstop
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IHTMLDocument2 createDocumentFragment()
        {
            throw new NotImplementedException();
        }

        public IHTMLDocument2 parentDocument()
        {
            throw new NotImplementedException();
        }

        public bool enableDownload
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public string baseUrl
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object childNodes()
        {
            throw new NotImplementedException();
        }

        public bool inheritStyleSheets
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public object onbeforeeditfocus
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IHTMLElementCollection getElementsByName(string v)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// An unknown id yields null rather than an adaptor. GetHtmlElementById already returns a
        /// GeckoHtmlElement, so no cast is needed before wrapping it.
        /// </summary>
        public IHTMLElement getElementById(string v)
        {
            GeckoHtmlElement gheReference = ((GeckoDomDocument) ((GeckoWebBrowser) FirefoxHtmlEditor).Document).GetHtmlElementById(v);
            if (gheReference == null)
                return null;
            return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, gheReference);
        }

        public IHTMLElementCollection getElementsByTagName(string v)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
