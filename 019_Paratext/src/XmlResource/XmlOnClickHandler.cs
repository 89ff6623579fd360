/*
 * Shows a hand cursor when the mouse moves over an element that has an onclick attribute; it
 * handles no clicks itself and returns 1 for every event.
 */
using System.Windows.Forms;
using Adaptor;
using quavitra;
using Paratext.Data;
using Paratext.FormattedEditor;

namespace Paratext.XmlResource 
{
  public class XmlOnClickHandler : BasicEditHandler
  {
    public ScrText ScrText;
    public XmlOnClickHandler(Control editor, IHtmlEditorAdaptor htmlEditor) : base(editor, htmlEditor)
    {
    }

    public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
    {
      bool isMouseMove = e.EventType.Equals("mousemove");

      if (isMouseMove && e.SrcElement != null && e.SrcElement.GetAttribute("onclick", 0) != System.DBNull.Value)
      {
        editorControl.Cursor = Cursors.Hand;
      }

      return 1;
    }
  }
}
