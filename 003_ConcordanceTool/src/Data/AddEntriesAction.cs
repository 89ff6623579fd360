/*
 * Undoable action that appends one or more entries to a topic's Entries list in Do and removes
 * them again in Undo.
 */
using System.Collections.Generic;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class AddEntriesAction : UndoableAction
	{
		private ConcTopic topic;
		private List<ConcEntry> entries;

		public AddEntriesAction(ConcTopic topic, List<ConcEntry> entries)
		{
			this.topic = topic;
			this.entries = new List<ConcEntry>(entries);
		}

		public AddEntriesAction(ConcTopic topic, ConcEntry entry)
		{
			this.topic = topic;
			this.entries = new List<ConcEntry>();
			entries.Add(entry);
		}

		#region IUndoableAction Members

		public void Do()
		{
			foreach (ConcEntry entry in entries)
				topic.Entries.Add(entry);
		}

		public void Undo()
		{
			// ConcEntry does not override Equals, so Remove finds each entry by reference, taking
			// the first match.
			foreach (ConcEntry entry in entries)
				topic.Entries.Remove(entry);
		}

		#endregion
	}
}
