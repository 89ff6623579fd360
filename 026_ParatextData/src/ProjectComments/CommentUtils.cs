namespace Paratext.Data.ProjectComments
{
	/// <summary>Helpers for showing notes.</summary>
	public static partial class CommentUtils
	{
		/// <summary>Narrows a selection to start and end on whole words of the text (a note is attached to words).</summary>
		public static void AdjustNoteSelection(ScrText scrText, ScriptureSelection selection)
		{
			string text = selection.SelectedText ?? "";
			int start = 0;
			while (start < text.Length && char.IsWhiteSpace(text[start]))
				start++;
			int end = text.Length;
			while (end > start && char.IsWhiteSpace(text[end - 1]))
				end--;
			selection.ContextBefore += text.Substring(0, start);
			selection.ContextAfter = text.Substring(end) + selection.ContextAfter;
			selection.StartPosition += start;
			selection.SelectedText = text.Substring(start, end - start);
		}
	}
}
