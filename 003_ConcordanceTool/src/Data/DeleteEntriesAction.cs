/*
 * Undoable action that removes the given entries from a topic in Do and appends them back to the
 * end of its Entries list in Undo.
 */
using System.Collections.Generic;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class DeleteEntriesAction : UndoableAction
	{
		private ConcTopic topic;
		private List<ConcEntry> entries;

		public DeleteEntriesAction(ConcTopic topic, List<ConcEntry> entries)
		{
			this.topic = topic;
			// Copied so later changes to the caller's list leave the action unchanged.
			this.entries = new List<ConcEntry>(entries);
		}

		public DeleteEntriesAction(ConcTopic topic, params ConcEntry[] entries)
		{
			this.topic = topic;
			this.entries = new List<ConcEntry>(entries);
		}

		#region IUndoableAction Members

		public void Do()
		{
			foreach (ConcEntry entry in entries)
				topic.Entries.Remove(entry);
		}

		public void Undo()
		{
			foreach (ConcEntry entry in entries)
				topic.Entries.Add(entry);
		}

		#endregion
	}
}
