using System.Collections.Generic;
namespace CBUtilities
{
	/// <summary>
	/// A class that ties together any arbitrary number of other operations.
	/// It can be used to undo a series of operations all with one undo command.
	/// </summary>
	public class CompoundAction : UndoableAction
	{
		private List<UndoableAction> actions;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompoundAction"/> class.
		/// </summary>
		public CompoundAction()
		{
			actions = new List<UndoableAction>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompoundAction"/> class.
		/// </summary>
		/// <param name="actions">The actions.</param>
		/// <exception cref="T:System.ArgumentNullException"><i>actions</i> is <see langword="null" />.</exception>
		public CompoundAction( List<UndoableAction> actions )
		{
			// The list is copied, so later changes to the caller's list do not change this
			// compound.
			this.actions = new List<UndoableAction>( actions );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompoundAction"/> class.
		/// </summary>
		/// <param name="actions">The actions.</param>
		public CompoundAction( params UndoableAction[] actions )
		{
			this.actions = new List<UndoableAction>();
			// Actions run in the order they appear in the array.
			AddActions( actions );
		}

		/// <summary>
		/// Adds an action.
		/// </summary>
		public void AddAction( UndoableAction action )
		{
			actions.Add( action );
		}

		/// <summary>
		/// Adds the given actions.
		/// </summary>
		public void AddActions( params UndoableAction[] actions )
		{
			foreach ( UndoableAction action in actions )
				this.actions.Add( action );
		}

		/// <summary>
		/// Gets the count of actions being tied together
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return actions.Count; }
		}

		/// <summary>
		/// Performs the do operation by calling Do() on all the individual actions,
		/// in the order that they were added.
		/// </summary>
		public void Do()
		{
			// Do runs the actions in the order they were added, so a later action may rely on the
			// result of an earlier one.
			for ( int i = 0; i < actions.Count; i++ )
				actions[i].Do();
		}

		/// <summary>
		/// Performs the undo operation by calling undo on all the individual actions.
		/// </summary>
		public void Undo()
		{
			// Undo walks backwards, so each action is undone while the state still matches what
			// its own Do left behind.
			for ( int i = actions.Count - 1; i >= 0; i-- )
				actions[i].Undo();
		}
	}
}
