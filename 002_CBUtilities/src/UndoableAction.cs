namespace CBUtilities
{
	/// <summary>
	/// An operation on an index that can be done and undone again (see ActionManager).
	/// </summary>
	public interface UndoableAction
	{
		void Do();
		void Undo();
	}
}
