namespace PtxUtils.Extensions.String
{
	/// <summary>
	/// Characters that stand in for ones that would break a link's parsing when a text is put into a link
	/// (e.g. the help's "Was this helpful?" links), so the text can be restored from the link.
	/// </summary>
	public static class Helpers
	{
		/// <summary>Stands for ':' (a full-width colon).</summary>
		public const char LEFT_ARROW_DELIMITER = '\uFF1A';
		/// <summary>Stands for '\'' (a full-width apostrophe).</summary>
		public const char RIGHT_SINGLE_QUOTE_DELIM = '\uFF07';
	}
}
