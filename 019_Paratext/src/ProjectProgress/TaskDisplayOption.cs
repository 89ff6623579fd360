using Paratext.Data.ProjectProgress;
using PtxUtils;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Decides how project progress tasks should be grouped when displaying the progress report.
    /// </summary>
    public enum TaskDisplayOption
    {
        /// <summary>Display tasks in the same order that project administrator defined</summary>
        AsDefined,

        /// <summary>Display tasks grouped by book</summary>
        ByBook
    }
}
