namespace Paratext.LexicalContracts
{
	/// <summary>
	/// The kinds of lexemes: morphemes (prefix, suffix, infix, stem, root), whole words and
	/// phrases, and the groups the interlinearizer gathers forms under.
	/// </summary>
	public enum LexemeType
	{
		Word,
		Prefix,
		Suffix,
		Infix,
		Stem,
		Root,
		Phrase,
		Lemma,
		HomographGroup,
		StemGroup,
		PhraseGroup,
	}
}
