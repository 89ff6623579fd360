/*
 * Finds book and chapter nodes in an XML resource with XPath and returns their markup. Each
 * VerseRef overload uses GEN chapter 1 for a default reference and passes the work to the overload
 * that takes a book and chapter. USX documents are searched with fixed queries, and other
 * documents with a format string and namespace manager supplied by the caller.
 */
using System.Xml.XPath;
using System.Xml;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.XmlResource
{
    /// <summary>
    /// Utility class to retrieve XML from ScrTexts such as TNTDef, ManualInt, SynonymList, and such.
    /// </summary>
    public static class XmlScrTextUtility
    {
        public static string GetChapterText(XPathNavigator navigator, XmlNamespaceManager nsmgr, VerseRef reference, bool isUsx, string bcvChapterQuery)
        {
            return GetChapterText(navigator, nsmgr, (reference.IsDefault ? "GEN" : reference.Book), (reference.IsDefault ? 1 : reference.ChapterNum), isUsx, bcvChapterQuery);
        }

        public static string GetChapterText(XPathNavigator navigator, XmlNamespaceManager nsmgr, string bookName, int chapter, bool isUsx, string bcvChapterQuery)
        {
            string bookChapter = bookName + " " + chapter.ToString();
            string retVal = "";
            XPathNavigator chapterNodeset = GetChapterNodeset(navigator, nsmgr, bookName, chapter, isUsx, bcvChapterQuery);
            // A USX chapter is not a single element, so the markup is collected from the start
            // node and each following sibling, up to and including the first one starting with
            // <chapter eid, or to the last sibling if none does.
            if (isUsx && chapterNodeset != null)
            {
                retVal = chapterNodeset?.OuterXml;
                while (chapterNodeset.MoveToNext())
                {
                    retVal += chapterNodeset?.OuterXml;
                    if (chapterNodeset.OuterXml.StartsWith("<chapter eid", System.StringComparison.OrdinalIgnoreCase))
                        break;
                }
            }
            else
            {
                // A non-USX chapter is a single node, and a missing node leaves the empty string
                // because appending null adds nothing.
                retVal += chapterNodeset?.OuterXml;
            }
            return retVal;
        }


        public static XPathNavigator GetChapterNodeset(XPathNavigator navigator, XmlNamespaceManager nsmgr, VerseRef reference, bool isUsx, string bcvChapterQuery)
        {
            return GetChapterNodeset(navigator, nsmgr, (reference.IsDefault ? "GEN" : reference.Book), (reference.IsDefault ? 1 : reference.ChapterNum), isUsx, bcvChapterQuery);
        }

        public static XPathNavigator GetChapterNodeset(XPathNavigator navigator, XmlNamespaceManager nsmgr, string bookName, int chapter, bool isUsx, string bcvChapterQuery)
        {
            string bookChapter = bookName + " " + chapter.ToString();
            if (isUsx)
            {
                // Chapter 1 starts at the book element, so its text includes the book header.
                // Later chapters start at the chapter element whose sid is the book and number,
                // such as "MAT 5".
                if(chapter == 1)
                {
                    return navigator.SelectSingleNode(string.Format("//book[@code='{0}']", bookName));
                }
                return navigator.SelectSingleNode(string.Format("//chapter[@sid='{0}']", bookName + " " + chapter.ToString()));
            }
            // The query takes the book and chapter either as {0} and {1}, or as one {0} filled
            // with the combined "MAT 5" form.
            if (bcvChapterQuery.Contains("{1}"))
                return navigator.SelectSingleNode(string.Format(bcvChapterQuery, bookName, chapter), nsmgr);

            return navigator.SelectSingleNode(string.Format(bcvChapterQuery, bookChapter), nsmgr);
        }

        public static XPathNavigator GetBookNodeset(XPathNavigator navigator, XmlNamespaceManager nsmgr, VerseRef reference, bool isUsx, string bcvChapterQuery)
        {
            return GetBookNodeset(navigator, nsmgr, (reference.IsDefault ? "GEN" : reference.Book), isUsx, bcvChapterQuery);
        }

        public static XPathNavigator GetBookNodeset(XPathNavigator navigator, XmlNamespaceManager nsmgr, string bookName, bool isUsx, string bcvBookQuery)
        {
            if (isUsx)
                return navigator.SelectSingleNode(string.Format("//book[@code='{0}']", bookName));
            return navigator.SelectSingleNode(string.Format(bcvBookQuery, bookName), nsmgr);
        }
    }
}
