using System.Collections.Generic;
using Paratext.Data.Terms;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The lexical (Marble) data the Biblical Terms tool reads other languages' glosses from</summary>
	public interface IMarbleDataAccess
	{
		/// <summary>True when the lexical data is installed</summary>
		bool HaveMarbleData { get; }

		/// <summary>The codes of the languages the lexical data holds glosses in</summary>
		List<string> AvailableGlossLanguages { get; }

		/// <summary>The glosses of the term in the language (code)</summary>
		IEnumerable<string> FindLocalizedGlossesForTerm(Term term, string languageId);
	}
}
