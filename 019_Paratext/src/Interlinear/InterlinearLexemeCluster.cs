using Paratext.Data.Linguistics;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Tracks clusters as well as information about the lexemes in them and how they relate to any already existing data
	/// </summary>
	public class InterlinearLexemeCluster
	{
		public LexemeCluster Cluster;
		public InterlinearLexeme[] Lexemes;
		public bool Selected;

		/// <summary>
		/// A cluster counts as approved only when it is selected and every lexeme has a specific or
		/// excluded gloss; any guessed lexeme blocks approval.
		/// </summary>
		public bool IsApproved
		{
			get
			{
				if (!Selected)
					return false;
				foreach (var lex in Lexemes)
				{
					// An empty Lexemes array passes this loop, so a selected cluster with no
					// lexemes is approved.
					if (lex.GlossState != GlossStates.Specific && lex.GlossState != GlossStates.Excluded)
						return false;
				}
				return true;
			}
		}
	}
}
