namespace Paratext.InternalShared
{
	/// <summary>
	/// The escaping of USFM kept in HTML comments ("usfm:..."), as string extensions for the editors
	/// (see XsltExtensions.EscapeComment/UnescapeComment, which the view style sheets call).
	/// </summary>
	public static class CommentEscapingExtensions
	{
		public static string EscapeComment(this string data)
		{
			return XsltExtensions.EscapeComment(data);
		}

		public static string UnescapeComment(this string data)
		{
			return XsltExtensions.UnescapeComment(data);
		}
	}
}
