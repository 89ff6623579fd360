using System.Linq;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using quavitra;

namespace Paratext.Checking
{
	/// <summary>How the quotation marks the user enters relate to the project's language</summary>
	public static class QuotationMarkAnalyzer
	{
		/// <summary>
		/// True when the quotation mark (or one of its alternates, separated by '|') is also word medial punctuation
		/// of the language of the combo's project, so the text uses it inside words too (e.g. ’ as an apostrophe).
		/// </summary>
		public static bool IsQuoteCharacterUsedInText(string quote, HtmlEditableComboBox combo)
		{
			ScrText scrText = (combo as HtmlScrComboBox)?.ScrText;
			if (scrText == null || string.IsNullOrEmpty(quote))
				return false;
			ScrLanguage language = scrText.Settings.DelegatedText && scrText.Settings.TranslationInfo.BaseScrText != null
				? scrText.Settings.TranslationInfo.BaseScrText.Language : scrText.GetJoinedText(1).Language;
			var medial = (language.MedialPunctuation ?? "").Split(' ');
			return quote.Split('|').Any(mark => mark.Length > 0 && medial.Any(m => m.Length > 0 && mark.Contains(m)));
		}
	}
}
