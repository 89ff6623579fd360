using System;
using System.Linq;
using quavitra;
using Paratext.Base.AutoCorrect;
using Paratext.Data.AutoReplace;

namespace Paratext.Base.AutoReplace
{
	/// <summary>
	/// Applies the user's AutoReplace sequences in an HTML editor: a sequence typed just before the caret is replaced
	/// by its (white space or invisible) character.
	/// </summary>
	public static class AutoReplaceAdapterUI
	{
		public static void Replace(AutoReplaceAdapter adapter, Func<IHTMLTxtRange> getSelection)
		{
			var sequences = adapter?.Entries.Values.Where(e => !string.IsNullOrEmpty(e.ReplaceVal)).ToList();
			if (sequences == null || sequences.Count == 0)
				return;
			int longest = sequences.Max(e => e.ReplaceVal.Length);
			AutoCorrectAdapterUI.ReplaceBeforeCaret(getSelection, longest, (string text, out string newText) =>
				adapter.AutoReplace(text, text.Length, out newText, out _));
		}
	}
}
