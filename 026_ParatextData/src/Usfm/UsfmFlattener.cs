using System.Collections.Generic;
using System.Linq;
using System.Text;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Rewrites nested character styles as flat ones for programs that can not nest them: "\xt a \+nd b\+nd* c\xt*" becomes
	/// "\xt a \xt*\xt+nd b\xt+nd*\xt  c\xt*", where "xt+nd" stands for the two styles together.
	/// </summary>
	public class UsfmFlattener
	{
		private readonly ScrStylesheet scrStylesheet;

		public UsfmFlattener(ScrStylesheet scrStylesheet)
		{
			this.scrStylesheet = scrStylesheet;
		}

		/// <summary>
		/// The text of the verse or chapter with its nested character styles flattened
		/// </summary>
		public string Flatten(VerseRef verseRef, string usfm)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrStylesheet, usfm, true);
			var result = new List<UsfmToken>();
			var open = new List<string>();
			foreach (UsfmToken token in tokens)
			{
				bool nested = token.Marker != null && token.Marker.StartsWith("+");
				if (token.Type == UsfmTokenType.Character && nested && open.Count > 0)
				{
					result.Add(new UsfmToken(UsfmTokenType.End, string.Join("+", open) + "*", null));
					open.Add(token.NestlessMarker);
					result.Add(new UsfmToken(UsfmTokenType.Character, string.Join("+", open), null) { Attributes = token.Attributes });
				}
				else if (token.Type == UsfmTokenType.End && nested && open.Count > 1 && open.Last() + "*" == token.NestlessMarker)
				{
					result.Add(new UsfmToken(UsfmTokenType.End, string.Join("+", open) + "*", null));
					open.RemoveAt(open.Count - 1);
					result.Add(new UsfmToken(UsfmTokenType.Character, string.Join("+", open), null));
				}
				else
				{
					if (token.Type == UsfmTokenType.Character)
						open = new List<string> { token.Marker };
					else if (token.Type == UsfmTokenType.End && open.Count > 0 && token.Marker == open[0] + "*" ||
						token.Type == UsfmTokenType.Paragraph || token.Type == UsfmTokenType.Verse || token.Type == UsfmTokenType.Chapter ||
						token.Type == UsfmTokenType.Note)
						open.Clear();
					result.Add(token);
				}
			}
			return UsfmToken.Join(result, false);
		}
	}
}
