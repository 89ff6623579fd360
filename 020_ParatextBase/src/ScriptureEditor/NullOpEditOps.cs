namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// An EditOps whose operations do nothing and whose Can properties are all false, for views
	/// that allow no editing.
	/// </summary>
	public class NullOpEditOps : EditOps
	{
		
		/// <summary>
		/// Not undoable
		/// </summary>
		public void Undo()
		{
		}
		
		/// <summary>
		/// Not undoable
		/// </summary>
		public bool CanUndo => false;

		/// <summary>
		/// Not redoable
		/// </summary>
		public void Redo()
		{
		}

		/// <summary>
		/// Not redoable
		/// </summary>
		public bool CanRedo => false;

		/// <summary>
		/// Not cuttable
		/// </summary>
		public void Cut()
		{
		}

		/// <summary>
		/// Not cuttable
		/// </summary>
		public bool CanCut => false;

		/// <summary>
		/// Not copyable
		/// </summary>
		public void Copy()
		{
		}

		/// <summary>
		/// Not copyable
		/// </summary>
		public bool CanCopy => false;

		/// <summary>
		/// Not pastable
		/// </summary>
		public void Paste()
		{
		}

		/// <summary>
		/// Not pastable
		/// </summary>
		public bool CanPaste => false;

		/// <summary>
		/// Does nothing, like the other operations here.
		/// </summary>
		public void ToggleHexValue()
		{
		}
	}
}
