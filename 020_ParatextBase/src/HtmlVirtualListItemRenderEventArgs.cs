/*
 * Carries the render request for one virtual list row. Index is fixed at construction, while Html,
 * the subheading flag, row classes and tooltip stay writable.
 */
using System;
using static PtxUtils.StringUtils;

namespace Paratext.Base;

public class HtmlVirtualListItemRenderEventArgs : EventArgs
{
    public readonly int Index;
    public string Html;
    public bool IsSubheading;
    public string? ExtraRowClasses;
    public string? RowTooltip;

    public HtmlVirtualListItemRenderEventArgs(int index)
    {
        Index = index;
    }

    public string EscapeHtml(string html)
    {
        return html.EscapeHtml();
    }
}
