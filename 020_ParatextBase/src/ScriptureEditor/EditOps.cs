namespace Paratext.Base.ScriptureEditor
{

	/// <summary>
	/// Encapsulate the basic clipboard operations
	/// </summary>
	public interface EditOps
	{

		/// <summary>
		/// Pass thru for the CanUndo property
		/// </summary>
		bool CanUndo { get; }

		/// <summary>
		/// Pass thru for the CanRedo property
		/// </summary>
		bool CanRedo { get; }

		/// <summary>
		/// Pass thru for the CanCut property
		/// </summary>
		bool CanCut { get; }

		/// <summary>
		/// Pass thru for the CanCopy property
		/// </summary>
		bool CanCopy { get; }

		/// <summary>
		/// Pass thru for the CanPaste property
		/// </summary>
		bool CanPaste { get; }

		/// <summary>
		/// Pass thru to Undo method
		/// </summary>
		void Undo();

		/// <summary>
		/// Pass thru to Redo method
		/// </summary>
		void Redo();

		/// <summary>
		/// Pass thru to Cut method
		/// </summary>
		void Cut();

		/// <summary>
		/// Pass thru to Copy method
		/// </summary>
		void Copy();

		/// <summary>
		/// Pass thru to Paste method
		/// </summary>
		void Paste();

		/// <summary>
		/// Pass thru to ToggleHexValue method
		/// </summary>
		void ToggleHexValue();
	}
}
