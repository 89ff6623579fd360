namespace Paratext.Data.Plugins
{
	/// <summary>What the heading of a note on a biblical term shows besides the term (e.g. its rendering in the base
	/// text); kept with the first comment of the note (ExtraHeadingInfo).</summary>
	public class TermNoteHeadingInfo
	{
		public TermNoteHeadingInfo(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}
}
