namespace PtxUtils.UndoRedo
{
	/// <summary>A change that can be undone and redone on an <see cref="UndoRedoStack"/>.</summary>
	public interface UndoRedoChange
	{
		void Undo();

		void Redo();

		/// <summary>Text shown for the change (e.g. in the Undo menu item).</summary>
		string Description { get; }
	}

	/// <summary>Compares two objects by their whole content, not their identity.</summary>
	public interface IDeepEquatable<in T>
	{
		bool DeepEquals(T other);
	}
}
