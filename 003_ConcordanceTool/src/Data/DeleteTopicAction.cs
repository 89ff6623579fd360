/*
 * Undoable action that deletes a topic, first removing its id from every other topic's See list
 * and remembering those topics so Undo can restore the links.
 */
using System;
using System.Collections.Generic;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class DeleteTopicAction : UndoableAction
	{
		private ConcTopic topic;
		private Concordance conc;
		private List<int> sees;

		public DeleteTopicAction(Concordance conc, ConcTopic topic)
		{
			this.topic = topic;
			this.conc = conc;
		}

		#region IUndoableAction Members

		public void Do()
		{
			// Rebuilt on each Do; Undo reads this list, so it must follow a Do.
			sees = new List<int>();
			foreach (ConcTopic t in conc.Topics)
			{
				if (t.See.Contains(topic.Id))
				{
					sees.Add(t.Id);
					t.See.Remove(topic.Id);
				}
			}

			conc.RemoveTopic(topic.Id);
		}

		public void Undo()
		{
			conc.AddTopic(topic);
			foreach (int id in sees)
				conc[id].See.Add(topic.Id);
		}

		#endregion
	}
}
