/*
 * Declares a callback that reports a project task status change with a completed flag.
 */
using Paratext.Data;

namespace Paratext.ProjectProgress
{
    public delegate void ProjectTaskStatusChangeHandler(bool completed);
}
