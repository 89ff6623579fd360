using System.Collections.Generic;

namespace Paratext.Data.StudyBible
{
	public partial class StudyBibleOperations
	{
		/// <summary>
		/// Keeps the disconnect entries of the given additions (as a pane now holds them) in step with them: an entry
		/// kept for an addition is made for the addition as given, with the same reason and displayed location.
		/// </summary>
		public void SyncCachedGlobalDisconnects(List<UsfmModify> additions)
		{
			if (additions == null)
				return;
			foreach (UsfmModify addition in additions)
			{
				if (disconnects.TryGetValue(addition.Guid, out DisconnectEntry entry) && entry.DisconnectedAddition != addition)
					disconnects[addition.Guid] = new DisconnectEntry(addition, entry.Reason, entry.ReasonData)
						{ DisplayedLocation = entry.DisplayedLocation };
			}
		}

		/// <summary>
		/// Whether the disconnected addition is the one current in the pane (paneCode). Nothing in the program
		/// marks a disconnect current in a pane, so none is.
		/// </summary>
		public bool IsCurrentDisconnect(int paneCode, UsfmModify modify)
		{
			return false;
		}
	}
}
