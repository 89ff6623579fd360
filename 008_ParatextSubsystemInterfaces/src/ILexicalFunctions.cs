using System.Collections.Generic;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The main program's lexicon dialogs, as the parts below it open them</summary>
	public interface ILexicalFunctions
	{
		/// <summary>Shows the lexemes related to the query entry; the lexical form of the one the user chose, or null when cancelled</summary>
		string SelectRelatedLexeme(LexiconV2 lexicon, string queryEntry, IEnumerable<RelatedLexeme> relatedLexemes, string queryEntryLanguage,
			string vernacularLanguage, bool showLookupBtn, string title, string helpText, bool editable);
	}
}
