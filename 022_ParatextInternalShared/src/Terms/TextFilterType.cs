
namespace Paratext.Data.Terms
{
	// === enum
	public enum TextFilterType
	{
		/// <summary>
		/// Chooses which term field a text filter searches. Greek, Hebrew and other terms are kept
		/// apart.
		/// </summary>
		TermGreek,
		TermHebrew,
		TermOther,
		Gloss,
		Renderings,
		Notes,
		Glossary,
		/// <summary>The gloss in another language (an additional gloss column)</summary>
		GlossWords,
		/// <summary>Terms occurring at the reference (or in the chapter) typed</summary>
		ScriptureReference,
		/// <summary>Terms whose gloss is among the words of the sentence typed</summary>
		GlossSentence,
		/// <summary>Terms with a rendering among the words of the project sentence typed</summary>
		ProjectSentence,
		/// <summary>Lemmas matching "regex:" and a list of alternatives</summary>
		OrListOfRegex,
		/// <summary>No text to search: clears the text filter</summary>
		SearchWord,
		/// <summary>Chosen by the Biblical Terms window when its search box is empty</summary>
		BookAbbrevsFromTerms,
		/// <summary>The names the Biblical Terms window gives the lemma and renderings searches</summary>
		Greek = TermGreek,
		Hebrew = TermHebrew,
		Project = Renderings,
		/// <summary>The lemma searches of the lexical data window: an Old Testament (Hebrew) lemma, a New Testament (Greek) one</summary>
		FirstVerse = TermHebrew,
		OccurrenceOnPage = TermGreek
	}
}
