using System;
using System.Collections.Generic;
using System.Linq;
using CBUtilities;

namespace NamesIndexTool.Data
{
	public class MergeEntryAction : UndoableAction
	{
		#region Private fields

		NamesIndex ni;
		NIEntry entryA;
		NIEntry entryB;
		List<SavedSee> savedSees;
		List<string> aVerses;
		#endregion

		#region Constructor
		public MergeEntryAction(NamesIndex ni, NIEntry entryA, NIEntry entryB)
		{
			this.ni = ni;
			this.entryA = entryA;
			this.entryB = entryB;
		}
		#endregion

		#region UndoableAction members
		/// <summary>
		/// Moves every See link from entryB onto entryA, joins entryB's See and Verses into entryA,
		/// then drops entryB. Each See list is copied before it changes.
		/// </summary>
		public void Do()
		{
			savedSees = new List<SavedSee>();
			// Act on all entries so that references to entryB are changed to entryA
			foreach (NIEntry e in ni.Entries)
			{
				// entryA is skipped here because its own See list is saved and handled separately
				// below.
				if (e.Id != entryA.Id && e.See.Contains(entryB.Id))
				{
					savedSees.Add(new SavedSee(e.Id, e.See));
					e.See.Remove(entryB.Id);
					if (!e.See.Contains(entryA.Id))
						e.See.Add(entryA.Id);
				}
			}
			// Save the See references for entryA so that we can undo later.
			savedSees.Add(new SavedSee(entryA.Id, entryA.See));
			// We don't want entryB in entryA's See list or We'll get confused
			entryA.See.Remove(entryB.Id);
			// Add any references from See entry B to entry A's See list.
			foreach (int x in entryB.See)
				if (x != entryA.Id && !entryA.See.Contains(x))
					entryA.See.Add(x);

			// Save entryA's verses for later.
			aVerses = new List<string>(entryA.Verses);
			// Add references from entry B to entry A
			foreach (string vs in entryB.Verses)
				entryA.Verses.Add(vs);

			// Final task to do is remove it from the list.
			ni.RemoveEntry(entryB.Id);
		}

		/// <summary>
		/// entryB must be in the index again before the saved See lists are put back, because some
		/// of those lists point to it again.
		/// </summary>
		public void Undo()
		{
			// Put entryB back before we do the rest of this..
			ni.AddEntry(entryB);
			// A. Undo "entryA.Verses"
			entryA.Verses = aVerses;
			// B. Undo each saved "SeeEntries"
			foreach (SavedSee s in savedSees)
				ni[s.TopicId].See = s.See;

		}
		#endregion

		private struct SavedSee
		{
			public int TopicId;
			public List<int> See;

			public SavedSee(int topicId, List<int> see)
			{
				this.TopicId = topicId;
				// Copies the list so that later changes to the live See list do not alter the
				// saved state.
				this.See = new List<int>(see);
			}
		}
	}
}
