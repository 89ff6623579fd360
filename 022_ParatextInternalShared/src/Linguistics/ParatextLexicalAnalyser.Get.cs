namespace Paratext.Data.Linguistics
{
	public partial class ParatextLexicalAnalyser
	{
		/// <summary>
		/// The analyser of the project. useIntegratedLexicon: the project's lexicon may be one a lexical plug-in
		/// (FieldWorks) keeps; no plug-in lexicon is joined here, so the project's own lexicon serves either way.
		/// </summary>
		public static ParatextLexicalAnalyser Get(ScrText scrText, bool useIntegratedLexicon)
		{
			return Get(scrText);
		}
	}
}
