using Paratext.Data;

namespace Paratext.EditMenu
{
    /// <summary>
    /// This interface is to be implemented by views that need to recieve updates to the selection based on the user
    /// selecting an item within a list.</summary>
    public interface IHandleListSelection
    {
        /// <summary>
        /// Set the selection to match the selection in the list.</summary>
        ScriptureSelection Selection { set; }
    }
}
