/*
 * Declares the delegate types used by the editor events. Most follow a sender-and-arguments shape.
 * The drag delegates instead take a DataObject and a screen Point and return DragDropEffects.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace quavitra
{
    public delegate void BeforeNavigateEventHandler(object s, BeforeNavigateEventArgs e);
    public delegate void BeforePasteHandler(object s, BeforePasteArgs e);
    /// <summary>
    /// The sender is typed as the adaptor interface itself rather than object.
    /// </summary>
    public delegate void BeforeShortcutEventHandler(Adaptor.IHtmlEditorAdaptor h, BeforeShortcutEventArgs e);
    public delegate System.Windows.Forms.DragDropEffects GetDropTypeHandler(DataObject dataObject, Point screenPoint);
    public delegate System.Windows.Forms.DragDropEffects DragEnteredHandler(DataObject dataObject, Point screenPoint);
    public delegate void DragLeavedHandler();
    public delegate System.Windows.Forms.DragDropEffects DragDroppedHandler(DataObject dataObject, Point screenPoint);
    /// <summary>
    /// Returns bool, the same type as IHtmlEditorAdaptor.OnDragStarted.
    /// </summary>
    public delegate bool DragDropStartedHandler();
    public delegate void HtmlEventHandler(object sender, HtmlEventArgs e);
    public delegate void HtmlNavigateEventHandler(object sender, BeforeNavigateEventArgs e);
    public delegate void ReadyStateChangedHandler(object sender, ReadyStateChangedEventArgs e);
    public delegate void UpdateUIHandler(object sender, HtmlEventArgs e);
}
