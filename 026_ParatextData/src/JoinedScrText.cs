namespace Paratext.Data
{
	/// <summary>A project joined from others: each book's text is in the project GetJoinedText gives</summary>
	public class JoinedScrText : ScrText
	{
	}
}
