namespace Paratext.FormattedEditor
{
	public interface IUndoRedo
	{
		/// <summary>Undo the last edit</summary>
		void Undo();

		/// <summary>Redo the last edit undone</summary>
		void Redo();

		/// <summary>true if editor can be undone</summary>
		bool CanUndo { get; }

		/// <summary>true if editor can be redone</summary>
		bool CanRedo { get; }
	}
}
