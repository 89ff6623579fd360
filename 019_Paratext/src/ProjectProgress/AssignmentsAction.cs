using System;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Action to take when deleting a project assignment.
    /// </summary>
    public enum AssignmentsAction
    {
        /// <summary>User chose to cancel</summary>
        Cancel = 0,

        /// <summary>Delete only unassigned roles</summary>
        UnassignedOnly,

        /// <summary>Delete even assigned roles</summary>
        Overwrite
    }
}
