using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SIL.Scripture;

namespace Paratext.Data.UsfmDiff
{
	/// <summary>
	/// What a difference did to a token
	/// </summary>
	public enum DiffTokenOps
	{
		Unchanged,
		Added,
		Deleted
	}

	/// <summary>
	/// A token of USFM text with what a comparison of two texts found for it
	/// </summary>
	public class DiffToken : UsfmToken
	{
		private static readonly Regex wordRegex = new Regex(@"\S+\s*|\s+", RegexOptions.Compiled);

		public DiffToken(UsfmToken token, DiffTokenOps op, string id)
			: base(token.Type, token.Marker, token.Text, token.EndMarker, token.Data)
		{
			Attributes = token.Attributes;
			Op = op;
			Id = id;
		}

		public DiffTokenOps Op { get; set; }

		/// <summary>Tells the token from the others of its comparison</summary>
		public string Id { get; }

		/// <summary>
		/// The tokens of both texts in order: those of both unchanged, those only in the older deleted and those only in the
		/// newer added (a deletion before the addition that replaces it).
		/// </summary>
		/// <param name="scrStylesheet">style sheet of the texts</param>
		/// <param name="scrText">project of the texts</param>
		/// <param name="reference">where the texts start</param>
		/// <param name="usfmOlder">the older text</param>
		/// <param name="usfmNewer">the newer text</param>
		/// <param name="onlyVerseText">compare only verse text (with its chapter and verse numbers)</param>
		/// <param name="splitWords">compare text word by word</param>
		public static List<DiffToken> DiffUsfm(ScrStylesheet scrStylesheet, ScrText scrText, VerseRef reference, string usfmOlder,
			string usfmNewer, bool onlyVerseText, bool splitWords)
		{
			List<UsfmToken> older = Prepare(scrStylesheet, reference, usfmOlder, onlyVerseText, splitWords);
			List<UsfmToken> newer = Prepare(scrStylesheet, reference, usfmNewer, onlyVerseText, splitWords);

			// Longest common subsequence, from the end
			int[,] common = new int[older.Count + 1, newer.Count + 1];
			for (int i = older.Count - 1; i >= 0; i--)
			{
				for (int j = newer.Count - 1; j >= 0; j--)
				{
					common[i, j] = Same(older[i], newer[j]) ? common[i + 1, j + 1] + 1 :
						System.Math.Max(common[i + 1, j], common[i, j + 1]);
				}
			}

			var result = new List<DiffToken>();
			int o = 0, n = 0;
			while (o < older.Count || n < newer.Count)
			{
				if (o < older.Count && n < newer.Count && Same(older[o], newer[n]))
				{
					result.Add(new DiffToken(newer[n], DiffTokenOps.Unchanged, result.Count.ToString()));
					o++;
					n++;
				}
				else if (n == newer.Count || o < older.Count && common[o + 1, n] >= common[o, n + 1])
					result.Add(new DiffToken(older[o++], DiffTokenOps.Deleted, result.Count.ToString()));
				else
					result.Add(new DiffToken(newer[n++], DiffTokenOps.Added, result.Count.ToString()));
			}
			return result;
		}

		private static bool Same(UsfmToken a, UsfmToken b)
		{
			return a.Type == b.Type && a.Marker == b.Marker && a.Text == b.Text && a.Data == b.Data &&
				a.ToAttributeString() == b.ToAttributeString();
		}

		private static List<UsfmToken> Prepare(ScrStylesheet scrStylesheet, VerseRef reference, string usfm, bool onlyVerseText,
			bool splitWords)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrStylesheet, usfm ?? "");
			var result = new List<UsfmToken>();
			var parser = new UsfmParser(scrStylesheet, tokens, reference);
			while (parser.ProcessToken())
			{
				UsfmToken token = parser.Token;
				if (onlyVerseText && token.Type != UsfmTokenType.Chapter && token.Type != UsfmTokenType.Verse &&
					!(token.Type == UsfmTokenType.Text && parser.State.IsVerseText))
					continue;
				if (splitWords && token.Type == UsfmTokenType.Text)
					result.AddRange(wordRegex.Matches(token.Text).Cast<Match>().Select(m => new UsfmToken(UsfmTokenType.Text, null, m.Value)));
				else
					result.Add(token);
			}
			return result;
		}
	}
}
