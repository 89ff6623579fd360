/*
 * Merges topic B into topic A: topics that pointed to B now point to A, A takes over B's See ids
 * and entries, and B is removed from the concordance. Do saves copies of every See list it
 * changes, and also A's old entries, so Undo can put them back.
 */
using System;
using System.Collections.Generic;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class MergeTopicsAction : UndoableAction
	{
		private Concordance conc;
		private ConcTopic topicA;
		private ConcTopic topicB;
		private List<SavedSee> savedSees;
		private List<ConcEntry> aEntries;

		public MergeTopicsAction(Concordance conc, ConcTopic topicA, ConcTopic topicB)
		{
			this.conc = conc;
			this.topicA = topicA;
			this.topicB = topicB;
		}

		private struct SavedSee
		{
			public int TopicId;
			public List<int> See;
			public SavedSee(int topicId, List<int> see)
			{
				TopicId = topicId;
				// A copy, so later edits to the topic's list don't change the snapshot.
				See = new List<int>(see);
			}
		}

		#region IUndoableAction Members

		public void Do()
		{
			savedSees = new List<SavedSee>();
			foreach (ConcTopic topic in conc.Topics)
			{
				if (topic.Id != topicA.Id && topic.See.Contains(topicB.Id))
				{
					savedSees.Add(new SavedSee(topic.Id, topic.See));
					topic.See.Remove(topicB.Id);
					if (!topic.See.Contains(topicA.Id))
						topic.See.Add(topicA.Id);
				}
			}

			savedSees.Add(new SavedSee(topicA.Id, topicA.See));
			topicA.See.Remove(topicB.Id);
			foreach (int id in topicB.See)
			{
				if (!topicA.See.Contains(id) && topicA.Id != id)
					topicA.See.Add(id);
			}

			aEntries = new List<ConcEntry>(topicA.Entries);
			foreach (ConcEntry entry in topicB.Entries)
				topicA.Entries.Add(entry);
			conc.RemoveTopic(topicB.Id);
		}

		public void Undo()
		{
			// Do leaves B's own entries and See list unchanged, so re-adding B is enough to
			// restore it.
			conc.AddTopic(topicB);

			topicA.Entries = aEntries;
			foreach (SavedSee see in savedSees)
			{
				conc[see.TopicId].See = see.See;
			}
		}

		#endregion
	}
}
