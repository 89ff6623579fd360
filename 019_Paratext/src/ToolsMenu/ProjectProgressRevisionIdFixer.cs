/*
 * Replaces progress chapter statuses that name a revision missing from the project's revision
 * collection with either the newest or the oldest revision id. It then saves the progress data and
 * returns how many entries changed.
 */
using System;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;

namespace Paratext.ToolsMenu
{
	public static class ProjectProgressRevisionIdFixer
	{
		public enum ResetType
		{
			ToLatestRevision,
			ToFirstRevision
		}

		public static int Fix(ScrText scrText, ResetType resetType)
		{
			var hgRevisionCollection = HgRevisionCollection.Get(scrText);
			// With no revisions there is nothing to compare against, so zero is returned and
			// nothing is saved.
			if (hgRevisionCollection == null || hgRevisionCollection.Count == 0)
				return 0;

			string revisionToSetId;
			// ToLatestRevision takes index 0, and ToFirstRevision takes the last entry.
			if (resetType == ResetType.ToLatestRevision)
				revisionToSetId = hgRevisionCollection[0].Id;
			else
				revisionToSetId = hgRevisionCollection[hgRevisionCollection.Count - 1].Id;

			var ppInfo = scrText.Progress;
			var count = 0;
			using (ppInfo.UpdateLock())
			{
				foreach (var stageBookStatus in ppInfo.Stages.SelectMany(s => s.StageBookStatus))
				{
					for (int i = 0; i < stageBookStatus.ChapterStatus.Count; i++)
					{
						var projectStatus = stageBookStatus.ChapterStatus[i];
						// Empty statuses are kept; only non-empty ids for which the collection's
						// indexer returns null are rewritten.
						if (!String.IsNullOrEmpty(projectStatus) && hgRevisionCollection[projectStatus] == null)
						{
							stageBookStatus.ChapterStatus[i] = revisionToSetId;
							count++;
						}
					}
				}
			}

			// Save runs even when no entry changed.
			ppInfo.Save();
			return count;
		}
	}
}
