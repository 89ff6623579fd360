/*
 * Watches mouse events in an HTML editor: on mouse-up it reads a link from the clicked element,
 * parses it as one of four forms, finds the project it names and raises LinkClicked. On mouse-move
 * over a link it shows a hand cursor. Link text comes from an attribute named in LinkMaps when the
 * element's node name matches, otherwise from href. ScrText must be set before any verse reference
 * is parsed, since its versification is used. Only a handled mouse-up returns 0; every other path
 * returns 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Adaptor;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Data;
using Paratext.FormattedEditor;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.XmlResource 
{
  /// <summary>
  /// This class handles XML links (special HTML markup text) and handles when they are clicked.
  /// Clients can subscribe to the LinkClicked event to do something when the user has clicked a link in the HTML doc.
  /// </summary>
  public class XmlLinkClickedHandler : BasicEditHandler
  {
    public event EventHandler<XmlLinkClickedEventArgs> LinkClicked;

    /// <summary>
    /// Checked in list order; the first entry whose node-name prefix matches the element decides
    /// which attribute holds the link.
    /// </summary>
    public List<XmlLinkTag> LinkMaps;
    public ScrText ScrText;
    private const string prjLinkPrefixStr = "prj:";
    private const string verseRefLinkPrefixStr = "verseref:";
    private const string openWindowPrefixStr = "openwindow:";

    public XmlLinkClickedHandler(Control editor, IHtmlEditorAdaptor htmlEditor) : base(editor, htmlEditor)
    {
    }

    public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
    {
      bool isMouseUp = e.EventType.Equals("mouseup");
      bool isMouseMove = e.EventType.Equals("mousemove");

      string link = string.Empty;
      string dictionaryEntry = string.Empty;
      string fileName = string.Empty;
      VerseRef verseref = new VerseRef();

      if (isMouseUp)
      { // only do the action on the mouse button up, not the mouse down
        if (e.SrcElement == null)
        {
          return 1;
        }

        link = GetLink(e.SrcElement);

        if (link == null)
        {
          return 1; // couldn't get link from mouse down
        }

        ScrText prjRef = null;

        if (link.StartsWith(openWindowPrefixStr, StringComparison.OrdinalIgnoreCase))
        {
          // Example: "openwindow:x,prj=ABC,ref=GEN.1.1" finds project "ABC" and verse GEN 1:1.
          // Parts without a key, including the first, are parsed as verse references. A link
          // without a comma parses nothing and raises the event with no project.
          string[] openWindowParameters = link.Split(',');

          if (openWindowParameters.Length > 1)
          {
            foreach (string parm in openWindowParameters)
            {
              if (parm.IndexOf("prj=", StringComparison.OrdinalIgnoreCase) > -1)
              {
                prjRef = Paratext.Data.ScrTextCollection.Find(parm.Substring(parm.IndexOf("prj=", StringComparison.OrdinalIgnoreCase) + 4));
              }
              else if (parm.IndexOf("ref=", StringComparison.OrdinalIgnoreCase) > -1)
              {
                verseref = GetVerseRefFromUrl(parm.Substring(parm.IndexOf("ref=", StringComparison.OrdinalIgnoreCase) + 4));
              }
              else if (parm.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) > -1)
              {
                fileName = parm.Substring(parm.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) + 9);
              }
              else
              {
                verseref = GetVerseRefFromUrl(parm);
              }
            }
            // Only this form and the "verseref:prj:" form alert when the project is missing; the
            // plain "prj:" form raises the event with a null project instead.
            if (prjRef == null)
            {
              Alert.Show(string.Format(Localizer.Str("XmlLinkClickedHandler_1", "{0} not installed"), openWindowParameters[0]), Localizer.Str("XmlLinkClickedHandler_2", "Paratext"));
              return 1; // we couldn't find the project
            }
          }
        }
        else if (link.StartsWith(verseRefLinkPrefixStr + prjLinkPrefixStr, StringComparison.OrdinalIgnoreCase))
        {
          // Example: "verseref:prj:ABC.GEN.1.1" takes "ABC" from the part before the first dot,
          // rebuilds the link as "verseref:GEN.1.1", and parses "GEN.1.1". The rebuilt link is
          // what subscribers see as RawArg.
          string[] parsedLink = link.Split('.');
          if (parsedLink.Length > 1)
          {
            prjRef = Paratext.Data.ScrTextCollection.Find(parsedLink[0].Substring(prjLinkPrefixStr.Length + verseRefLinkPrefixStr.Length));
            link = verseRefLinkPrefixStr + link.Substring(link.IndexOf('.') + 1);
            verseref = GetVerseRefFromUrl(link.Substring(verseRefLinkPrefixStr.Length));
            if (prjRef == null)
            {
              Alert.Show(string.Format(Localizer.Str("XmlLinkClickedHandler_3", "{0} not installed"), parsedLink[0]), Localizer.Str("XmlLinkClickedHandler_4", "Paratext"));
              return 1; // we couldn't find the project
            }
          }
        }
        else if (link.StartsWith(prjLinkPrefixStr, StringComparison.OrdinalIgnoreCase))
        {
          string[] parsedLink = link.Split(',');
          if (parsedLink.Length > 1)
          {
            // There is a special function in Paratext for dictionaries.
            prjRef = ParatextBase.MainWindow.FindDictionary(parsedLink[0].Substring(prjLinkPrefixStr.Length));
            if (prjRef != null)
            {
              dictionaryEntry = parsedLink[1];
            }
            else
            {
              prjRef = Paratext.Data.ScrTextCollection.Find(parsedLink[0].Substring(prjLinkPrefixStr.Length));
              verseref = GetVerseRefFromUrl(parsedLink[1]);
            }
          }
        }
        else
        {
          // Any other link is read as a bare "BOOK.chapter.verse" reference.
          verseref = GetVerseRefFromUrl(link);
        }
        if (LinkClicked != null)
        {
          LinkClicked(this, new XmlLinkClickedEventArgs(prjRef, verseref, dictionaryEntry, link, e.SrcElement, fileName));
        }

        return 0; // it is just a link, so we still want to move the cursor and perform highlighting
      }
      else if (isMouseMove)
      {
        link = GetLink(e.SrcElement);
        if (link != null)
        {
          editorControl.Cursor = Cursors.Hand;
        }
      }

      return 1;
    }

    protected string GetLink(IHTMLElement elem)
    {
      IHTMLDOMNode node = elem as IHTMLDOMNode;
      // Non-DOM elements have no link. An attribute value of DBNull means the attribute is
      // missing, and that also gives null.
      if (node == null)
      {
        return null;
      }
      string nodeName = node.nodeName;
      if (LinkMaps != null)
      {
        foreach (XmlLinkTag linkObj in LinkMaps)
        {
          if (nodeName.StartsWith(linkObj.XmlNodeNameMap, StringComparison.OrdinalIgnoreCase))
          {
            return this.TryToCreateLinkFromNodeValue(node, linkObj);
          }
        }
      }
      object hrefValue = elem.GetAttribute("href", 0);
      if (hrefValue == DBNull.Value)
      {
        return null;
      }
      return (string)hrefValue;
    }

    private VerseRef GetVerseRefFromUrl(string tURL)
    {
      VerseRef retVerseRef = new VerseRef();
      retVerseRef.Versification = ScrText.Settings.Versification;
      string[] values = tURL.Split('.');
      // Only exactly three dot-separated parts with numeric chapter and verse are parsed. Anything
      // else returns a reference with just the project's versification set.
      if (values.Length == 3 && StringUtils.IsNumeric(values[1]) && StringUtils.IsNumeric(values[2]))
      {
        try
        {
          retVerseRef.BookNum = Canon.BookIdToNumber(values[0]);
          retVerseRef.ChapterNum = System.Convert.ToInt32(values[1]);
          retVerseRef.VerseNum = System.Convert.ToInt32(values[2]);
        }
        catch (Exception e)
        {
          Trace.TraceError(e.Message);
          return new VerseRef();
        }
      }
      return retVerseRef;
    }

    protected string TryToCreateLinkFromNodeValue(IHTMLDOMNode node, XmlLinkTag linkMap)
    {
      IHTMLElement element = node as IHTMLElement;
      // A node that is not an element gives a null value here, and the cast below then returns
      // null as well.
      object hrefValue = element?.GetAttribute(linkMap.XmlAttributeHrefMap, 0);
      if (hrefValue == DBNull.Value)
      {
        return null;
      }
      return (string)hrefValue;
    }

  }
}
