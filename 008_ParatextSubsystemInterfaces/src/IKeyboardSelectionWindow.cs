using SIL.Keyboarding;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The window that chooses the keyboards for typing a project's text and its notes</summary>
	public interface IKeyboardSelectionWindow : IModalWindow
	{
		/// <summary>Keyboard chosen for the text (null: the default keyboard)</summary>
		IKeyboardDefinition SelectedKeyboard { get; }

		/// <summary>Keyboard chosen for the notes (null: the default keyboard)</summary>
		IKeyboardDefinition SelectedNotesKeyboard { get; }
	}
}
