using SIL.Scripture;

namespace Linguistics
{
	/// <summary>
	/// A verse-item juncture with the highest score which means it is going to be used to annotate
	/// the verse.
	/// </summary>
	public sealed class VerseResult
	{
		/// <summary>
		/// The verse object.
		/// </summary>
		public readonly Verse Verse;

		/// <summary>
		/// The score determined by finding junctures and applying scoring criteria to designate
		/// a verse result, i.e. verse-item juncture.
		/// </summary>
		public readonly double Score;

		/// <summary>
		/// The instance object.
		/// </summary>
		public Instance Instance;

		/// <summary>
		/// Constructs and initializes a verse-item juncture and its score.
		/// </summary>
		public VerseResult(Verse verse, Instance instance, double score)
		{
			this.Verse = verse;
			this.Instance = instance;
			this.Score = score;
		}
	}
}
