namespace Paratext.Terms.Internal
{
    /// <summary>
    /// Protocol for when the biblical terms list is reloaded.
    /// </summary>
    /// <param name="significantChange">If <c>true</c>, and there is a note shown, autoscroll the grid if necessary.</param>
    internal delegate void ListChangedDelegate(bool significantChange);
}
