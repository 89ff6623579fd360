/*
 * Carries the strip that CreateContextMenu subscribers fill in and the HTML event that triggered
 * the menu. The event is null when the menu is built without one.
 */
namespace Paratext.FormattedEditor
{
    using System;
    using System.Windows.Forms;
    using quavitra;

    public class CreateContextMenuEventArgs : EventArgs
    {
        public readonly ContextMenuStrip ContextMenuStrip;
        public readonly IHTMLEventObj HtmlEvent;
        /// <summary>
        /// Subscribers can store anything here; ContextMenuEditHandler neither sets nor reads it.
        /// </summary>
        public object CachedData { get; set; }
        public CreateContextMenuEventArgs (ContextMenuStrip contextMenuStrip, IHTMLEventObj htmlEvent)
        {
            ContextMenuStrip = contextMenuStrip;
            HtmlEvent = htmlEvent;
        }
    }
}
