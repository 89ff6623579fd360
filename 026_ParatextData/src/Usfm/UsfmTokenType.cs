namespace Paratext.Data
{
	/// <summary>
	/// Kind of a token of USFM text
	/// </summary>
	public enum UsfmTokenType
	{
		Book,
		Chapter,
		Verse,
		Text,
		Paragraph,
		Character,
		Note,
		End,
		Milestone,
		MilestoneEnd,
		Attribute,
		Unknown
	}
}
