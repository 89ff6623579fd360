/*
 * Presents the document's body element through IHTMLBodyElement by handing that element to the
 * HTMLElementAdaptor base together with the editor. The body is read once, when the adaptor is
 * built, from the editor viewed as a GeckoWebBrowser. createTextRange builds a range object over
 * the same editor and calls SelectAll on it before handing it back.
 */
using System;
using Gecko;
using quavitra;

namespace Adaptor
{
    public class HTMLBodyAdaptor : HTMLElementAdaptor, IHTMLBodyElement
    {
        /// <summary>
        /// The editor must be a GeckoWebBrowser with a loaded Document, because the cast and the
        /// Document.Body lookup run as part of the base constructor call.
        /// HtmlDocumentAdaptor.GetBody checks Document and Body for null before it creates this
        /// adaptor.
        /// </summary>
        public HTMLBodyAdaptor(FirefoxHtmlEditor adaptor)
            : base(adaptor, ((GeckoWebBrowser)adaptor).Document.Body)
        {
        }


        #region IHTMLBodyElement Members

        public void temp1()
        {
            throw new NotImplementedException();
        }

        public void temp2()
        {
            throw new NotImplementedException();
        }

        public void temp3()
        {
            throw new NotImplementedException();
        }

        public void temp4()
        {
            throw new NotImplementedException();
        }

        public void temp5()
        {
            throw new NotImplementedException();
        }

        public void temp6()
        {
            throw new NotImplementedException();
        }

        public void temp7()
        {
            throw new NotImplementedException();
        }

        public void temp8()
        {
            throw new NotImplementedException();
        }

        public void temp9()
        {
            throw new NotImplementedException();
        }

        public void temp10()
        {
            throw new NotImplementedException();
        }

        public void temp11()
        {
            throw new NotImplementedException();
        }

        public void temp12()
        {
            throw new NotImplementedException();
        }

        public void temp13()
        {
            throw new NotImplementedException();
        }

        public void temp14()
        {
            throw new NotImplementedException();
        }

        public void temp15()
        {
            throw new NotImplementedException();
        }

        public void temp16()
        {
            throw new NotImplementedException();
        }

        public void temp17()
        {
            throw new NotImplementedException();
        }

        public void temp18()
        {
            throw new NotImplementedException();
        }

        public void temp19()
        {
            throw new NotImplementedException();
        }

        public void temp20()
        {
            throw new NotImplementedException();
        }

        public void temp21()
        {
            throw new NotImplementedException();
        }

        public void temp22()
        {
            throw new NotImplementedException();
        }

        public void temp23()
        {
            throw new NotImplementedException();
        }

        public void temp24()
        {
            throw new NotImplementedException();
        }

        public void temp25()
        {
            throw new NotImplementedException();
        }

        public void temp26()
        {
            throw new NotImplementedException();
        }

        public void temp27()
        {
            throw new NotImplementedException();
        }

        public void temp28()
        {
            throw new NotImplementedException();
        }

        public void temp29()
        {
            throw new NotImplementedException();
        }

        public void temp30()
        {
            throw new NotImplementedException();
        }

        public void temp31()
        {
            throw new NotImplementedException();
        }

        public void temp32()
        {
            throw new NotImplementedException();
        }

        public void temp33()
        {
            throw new NotImplementedException();
        }

        public void temp34()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each call builds a new range from the HtmlRangeObjectAdaptor constructor with false and
        /// null. SelectAll runs before the range is returned, so callers receive a range already
        /// expanded by SelectAll rather than in whatever state the constructor leaves it.
        /// </summary>
        public IHTMLTxtRange createTextRange()
        {
            var textRange = new HtmlRangeObjectAdaptor(m_firefoxHtmlEditor, false, null);
            textRange.SelectAll();
            return textRange;
        }
        #endregion
    }
}
