using System.Linq;
using Paratext.Data;
using Paratext.SubsystemInterfaces;

namespace Paratext.Repository
{
	/// <summary>
	/// Provides a new central way to check if updates exist. Used by the main
	/// form to show/hide an Updates Available image
	/// </summary>
	public class SendReceiveStatus : ISendReceiveStatus
	{
		/// <summary>
		/// Takes a copy of the list under its lock on every read.
		/// </summary>
		public bool ProjectUpdatesAvailable =>
			SendReceiveScheduleManager.GetProjectsWithRemoteChanges().Any();

		public bool UpdateForProjectAvailable(HexId projectId)
		{
			// A null id cannot have remote changes.
			if (projectId == null)
				return false;

			return SendReceiveScheduleManager.ProjectHasRemoteChanges(projectId);
		}
	}
}
