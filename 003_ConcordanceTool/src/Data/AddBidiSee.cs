/*
 * Two undoable actions that link or unlink a pair of topics in both directions through their See
 * lists of topic ids: AddBidiSee's Do links and its Undo unlinks, and RemoveBidiSee does the
 * reverse.
 */
using System;
using System.Collections.Generic;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class AddBidiSee : UndoableAction
	{
		private ConcTopic topicA;
		private ConcTopic topicB;

		public AddBidiSee(ConcTopic topicA, ConcTopic topicB)
		{
			this.topicA = topicA;
			this.topicB = topicB;
		}

		#region IUndoableAction Members

		public void Do()
		{
			// Adding only when absent keeps each See list free of duplicate ids if the link
			// already exists in one direction.
			if (!topicA.See.Contains(topicB.Id))
				topicA.See.Add(topicB.Id);
			if (!topicB.See.Contains(topicA.Id))
				topicB.See.Add(topicA.Id);
		}

		public void Undo()
		{
			topicA.See.Remove(topicB.Id);
			topicB.See.Remove(topicA.Id);
		}

		#endregion
	}

	public class RemoveBidiSee : UndoableAction
	{
		private ConcTopic topicA;
		private ConcTopic topicB;

		public RemoveBidiSee(ConcTopic topicA, ConcTopic topicB)
		{
			this.topicA = topicA;
			this.topicB = topicB;
		}

		#region IUndoableAction Members

		public void Do()
		{
			topicA.See.Remove(topicB.Id);
			topicB.See.Remove(topicA.Id);
		}

		public void Undo()
		{
			if (!topicA.See.Contains(topicB.Id))
				topicA.See.Add(topicB.Id);
			if (!topicB.See.Contains(topicA.Id))
				topicB.See.Add(topicA.Id);
		}

		#endregion
	}

}
