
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
		Glossary
	}
}
