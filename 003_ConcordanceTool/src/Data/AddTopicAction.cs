/*
 * Undoable action that adds a topic to a concordance in Do and, in Undo, removes it again by its
 * Id.
 */
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class AddTopicAction : UndoableAction
	{
		private Concordance conc;
		private ConcTopic topic;

		public AddTopicAction(Concordance conc, ConcTopic topic)
		{
			this.conc = conc;
			this.topic = topic;
		}

		#region IUndoableAction Members

		public void Do()
		{
			conc.AddTopic(topic);
		}

		public void Undo()
		{
			conc.RemoveTopic(topic.Id);
		}

		#endregion
	}
}
