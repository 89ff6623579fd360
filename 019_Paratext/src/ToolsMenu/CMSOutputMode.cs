namespace Paratext.ToolsMenu
{
    /// <summary>
    /// Item for drop down list
    /// </summary>
    public enum CMSOutputMode
    {
        /// <summary>List Window</summary>
        Display,

        /// <summary>HTML Browser</summary>
        HTMLViewer,

        /// <summary>Text File</summary>
        TextFile
    }
}
