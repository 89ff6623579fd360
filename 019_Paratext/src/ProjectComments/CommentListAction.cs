namespace Paratext.ProjectComments
{
    /// <summary>
    /// Verse is 0, so an unset sort orders by verse.
    /// </summary>
    public enum SortType
    {
        Verse,
        Date,
        Assigned,
        Title,
        OCM,
    }

    /// <summary>
    /// Actions that can be performed when we are processing hot actions from the comment list.
    /// </summary>
    public enum CommentListAction
    {
        Resolve,
        Unresolve,
        AddContent,
        CancelChange,
        GoToPrevNote,
        GoToNextNote,
        ToggleExpansion,
        GoToTextReference,
        RequestVerseHistory,
        Open,
        Edit,
        Delete,
        Accept,
        Replace,
        Merge,
        GoToFirstNote,
        GoToLastNote,
        ExpandAll,
        CollapseAll,
        LinkClick,
        NoAction,
    }
}
