using System.Collections.Generic;

namespace Paratext.Data.StudyBible
{
	public partial class StudyBibleOperations
	{
		/// <summary>
		/// Drops the disconnect entries kept for the given additions (null: for all), so whether they still attach to the
		/// base text is checked again when next asked.
		/// </summary>
		public void RefreshCachedGlobalDisconnects(List<UsfmModify> additions)
		{
			if (additions == null)
			{
				disconnects.Clear();
				return;
			}
			foreach (UsfmModify addition in additions)
				disconnects.Remove(addition.Guid);
		}
	}
}
