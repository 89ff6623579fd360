namespace Paratext.Marble
{
	/// <summary>Part-of-speech codes of the dictionaries (SDBH, SDBG) as the enhanced resource window shows them</summary>
	internal static class PartOfSpeechTranslator
	{
		/// <summary>The code itself (short format) or its meaning from the research data's abbreviations</summary>
		public static string Translate(string dictionary, string partOfSpeechCode, bool shortFormat)
		{
			return shortFormat ? partOfSpeechCode : MarbleDataAccess.Default.GetDefinitionForAbbrev(partOfSpeechCode);
		}
	}
}
