/*
 * Window memento that names AssignmentsAndProgressViewsForm by its assembly-qualified type for
 * restoring, under a localized display name.
 */
using NetLoc;
using Paratext.SubsystemInterfaces;
using System;

namespace Paratext.ProjectProgress
{
    public class AssignmentsAndProgressViewsFormMemento : ProgressViewsFormMemento
    {
        public override string WindowType => typeof(AssignmentsAndProgressViewsForm).AssemblyQualifiedName;

        public override string LocalizedName => Localizer.Str("AssignmentsAndProgressViewsForm_6", "Assignments and Progress");
    }
}
