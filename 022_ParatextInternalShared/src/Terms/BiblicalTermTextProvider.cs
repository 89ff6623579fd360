using Paratext.Data.Terms;
using System.Collections.Generic;

namespace Paratext.Data.Terms
{
	public interface BiblicalTermTextProvider
	{
		/// <summary>
		/// Supplies the display text searched for each field of a term; renderings can be several
		/// strings.
		/// </summary>
		string GetLemma(Term term);
		string GetStatus(Term term);
		string GetCategory(Term term);
		string GetGloss(Term term);
		IEnumerable<string> GetRenderings(Term term);
		string GetNotes(Term term);
		/// <summary>The term's glosses in another language (an additional gloss column)</summary>
		string GetAdditionalGlosses(Term term, Languages.LanguageId langId);
	}
}
