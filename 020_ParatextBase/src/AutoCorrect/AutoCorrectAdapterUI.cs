using System;
using System.Linq;
using quavitra;
using Paratext.Data.AutoCorrect;

namespace Paratext.Base.AutoCorrect
{
	/// <summary>
	/// Applies a project's AutoCorrect rules in an HTML editor: the text typed just before the caret is replaced when
	/// a rule is typed for it, and the caret is put after the replacement.
	/// </summary>
	public static class AutoCorrectAdapterUI
	{
		public static void Correct(AutoCorrectAdapter adapter, Func<IHTMLTxtRange> getSelection)
		{
			if (adapter == null || !adapter.Entries.Any())
				return;
			int longest = adapter.Entries.Max(e => e.Typed.Length);
			ReplaceBeforeCaret(getSelection, longest, (string text, out string newText) =>
				adapter.AutoCorrect(text, text.Length, out newText, out _));
		}

		/// <summary>Applies the rules to the text typed at the end of an input box</summary>
		public static void Correct(AutoCorrectAdapter adapter, IHTMLInputElement input)
		{
			if (adapter == null || input == null)
				return;
			string text = input.value ?? "";
			if (adapter.AutoCorrect(text, text.Length, out string newText, out _))
				input.value = newText;
		}

		internal delegate bool Replacer(string textBeforeCaret, out string newText);

		/// <summary>
		/// Gives up to maxLength characters before the (collapsed) selection to replace; when it changes them, they are
		/// replaced in the document and the caret is put after them.
		/// </summary>
		internal static void ReplaceBeforeCaret(Func<IHTMLTxtRange> getSelection, int maxLength, Replacer replace)
		{
			IHTMLTxtRange selection = getSelection();
			if (selection == null || maxLength <= 0 || !string.IsNullOrEmpty(selection.text))
				return;
			IHTMLTxtRange before = selection.duplicate();
			before.moveStart("character", -maxLength);
			string text = before.text ?? "";
			if (!replace(text, out string newText) || newText == text)
				return;
			before.text = newText;
			before.collapse(false);
			before.select();
		}
	}
}
