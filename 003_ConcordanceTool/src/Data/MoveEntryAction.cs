/*
 * Undoable action that moves one entry from a source topic to a destination topic.
 */
using System;
using System.Collections.Generic;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class MoveEntryAction : UndoableAction
	{
		private ConcTopic srcTopic;
		private ConcTopic destTopic;
		private ConcEntry entry;

		public MoveEntryAction(ConcTopic srcTopic, ConcTopic destTopic, ConcEntry entry)
		{
			this.srcTopic = srcTopic;
			this.destTopic = destTopic;
			this.entry = entry;
		}

		#region IUndoableAction Members

		public void Do()
		{
			srcTopic.Entries.Remove(entry);
			// See if the entry already exists.
			bool isEqual = false;
			// If the destination already has an entry with the same VerseRef, SelStart and SelLen,
			// the moved entry is only removed from the source.
			foreach (ConcEntry dupEntry in destTopic.Entries)
			{
				if (dupEntry.VerseRef.Equals(entry.VerseRef) &&
					dupEntry.SelStart == entry.SelStart &&
					dupEntry.SelLen == entry.SelLen)
				{
					isEqual = true;
					break;
				}
			}
			if (!isEqual)
				destTopic.Entries.Add(entry);
		}

		public void Undo()
		{
			srcTopic.Entries.Add(entry);
			// Removes by reference, so nothing changes in the destination if a duplicate kept the
			// entry out.
			destTopic.Entries.Remove(entry);
		}

		#endregion
	}
}
