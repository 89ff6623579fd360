/*
 * Declares a callback that receives the start and end indexes of a reorder.
 */
using Paratext.Data.ProjectFileAccess;

namespace Paratext.ProjectMenu
{
    public delegate void ReorderedHandler(int startIndex, int endIndex);
}
