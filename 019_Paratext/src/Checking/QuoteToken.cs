/*
 * Defines the tokens the quotation check walks through: each wraps a TextTokenSubstring, and
 * quotation marks also carry the opener and closer levels their text can play.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checking
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Base class for tokens which affect the state of quotation level tracking.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	internal abstract class QuotationRelatedToken
	{
		public readonly TextTokenSubstring Tts;

		/// ------------------------------------------------------------------------------------
		protected QuotationRelatedToken(TextTokenSubstring tts)
		{
			Tts = tts;
		}

		/// ------------------------------------------------------------------------------------
		public override string ToString()
		{
			return Tts.Text;
		}
	}

	/// ----------------------------------------------------------------------------------------
	internal class QuotationMarkToken : QuotationRelatedToken
	{
		/// <summary>
		/// A positive n opens level n and a negative n closes it, as CheckQuote tests with
		/// Contains; one mark may hold several levels.
		/// </summary>
		private readonly List<int> levels;

		public QuotationMarkToken(TextTokenSubstring tts, QuotationMarkInfo categorizer) : base(tts)
		{
			levels = categorizer.Level(Tts.Text);
		}

		/// <summary>
		/// Set on an open level-1 mark when that quote may end with the paragraph instead of a
		/// closing mark.
		/// </summary>
		public bool EndedByParagraph { get; set; }
		public List<int> Level { get { return levels; } }

		public override string ToString()
		{
			// With levels [1, -1], s becomes " 1 -1", so the result has two spaces between the
			// text and the first level.
			string s = Level.Aggregate("", (current, level) => current + " " + level);
			return Tts.Text + " " + s;
		}
	}
}
