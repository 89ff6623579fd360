using System;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Languages;
using SIL.Keyboarding;

namespace Paratext.Base.Keyboarding
{
	/// <summary>
	/// Chooses the keyboard for typing a project's text: the first keyboard known to the writing system of the
	/// project's language (notes are typed with the default keyboard). A helper created for a control switches to
	/// the project's keyboard whenever that control gets the focus.
	/// </summary>
	public sealed class KeyboardHelper : IDisposable
	{
		private readonly Control control;
		private readonly ScrText scrText;

		/// <summary>Raised with the project and whether its notes keyboard changed.</summary>
		public static event Action<ScrText, bool> KeyboardAssociationChanged = delegate { };

		/// <summary>The keyboard switched to last (null for the default keyboard).</summary>
		public static IKeyboardDefinition ActiveKeyboard { get; private set; }

		private KeyboardHelper(Control control, ScrText scrText)
		{
			this.control = control;
			this.scrText = scrText;
			control.Enter += Control_Enter;
		}

		public static void Initialize()
		{
			ActiveKeyboard = null;
		}

		public static void Shutdown()
		{
			ActivateKeyboard(null);
		}

		public static KeyboardHelper Create(Control control, ScrText scrText)
		{
			return new KeyboardHelper(control, scrText);
		}

		public static IKeyboardDefinition GetKeyboard(ScrText scrText, bool useNotesKeyboard)
		{
			if (scrText == null || useNotesKeyboard ||
				!WritingSystemRepository.TryGet(scrText.Settings.LanguageID?.Id, out var writingSystem))
				return null;
			return writingSystem.KnownKeyboards.FirstOrDefault();
		}

		public static void ActivateKeyboard(IKeyboardDefinition keyboard)
		{
			ActiveKeyboard = keyboard;
		}

		public static void ActivateDefaultKeyboard(ScrText scrText)
		{
			ActivateKeyboard(null);
		}

		/// <summary>Switches to the keyboard of this helper's project.</summary>
		public void ActivateKeyboard()
		{
			ActivateKeyboard(GetKeyboard(scrText, false));
		}

		private void Control_Enter(object sender, EventArgs e)
		{
			ActivateKeyboard();
		}

		public void Dispose()
		{
			control.Enter -= Control_Enter;
		}
	}
}
