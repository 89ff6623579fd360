using Paratext.Base.ParatextWindows;
using Paratext.SubsystemInterfaces;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Base class for saving ProgressViewsForms in DockPanes between sessions.
	/// </summary>
	public abstract class ProgressViewsFormMemento : ParatextWindowMemento
	{
        /// <summary>
        /// The type of progress view.
        /// </summary>
        public ProgressViewType ViewType;
	}
}
