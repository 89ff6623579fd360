using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Inventory of paired punctuation (brackets and the like, from the project's punctuation pairs setting)
	/// that is not closed, not opened, or closed across another pair, within a paragraph.
	/// </summary>
	public class MatchedPairsCheck : ScriptureInventoryBase
	{
		public const string validItemsParameter = "ValidMatchedPairs";
		public const string invalidItemsParameter = "InvalidMatchedPairs";

		/// <summary>
		/// The opening and closing punctuation of the project's punctuation pairs.
		/// </summary>
		public sealed class MatchedPairCategorizer
		{
			public readonly List<char> OpeningPuncts;
			public readonly List<char> ClosingPuncts;

			public MatchedPairCategorizer(ChecksDataSource source)
			{
				ParsePunctPairs(source.ScrText.Settings.GetSetting(Setting.punctuationPairs, ""),
					out OpeningPuncts, out ClosingPuncts, out _);
			}

			/// <summary>
			/// The opening punctuation that the given closing punctuation closes, or '\0'.
			/// </summary>
			public char OpenerOf(char closer)
			{
				int i = ClosingPuncts.IndexOf(closer);
				return i >= 0 ? OpeningPuncts[i] : '\0';
			}
		}

		/// <summary>
		/// Parse a punctuation pairs setting: items separated by spaces, each an opening and a closing
		/// character written together, e.g. "() [] {}". Items that are not two characters go to strayPunct.
		/// </summary>
		public static void ParsePunctPairs(string pairs, out List<char> openingPuncts, out List<char> closingPuncts,
			out List<string> strayPunct)
		{
			openingPuncts = new List<char>();
			closingPuncts = new List<char>();
			strayPunct = new List<string>();
			foreach (string item in (pairs ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				if (item.Length == 2)
				{
					openingPuncts.Add(item[0]);
					closingPuncts.Add(item[1]);
				}
				else
					strayPunct.Add(item);
			}
		}

		public override PtxUtils.Enum<CheckType> Type => CheckType.MatchedPairs;

		public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

		public override string CheckMarkSettingsKey => "Check_MatchedPairs";

		public override string LocalizedSetupCommand =>
			Localizer.Str("MatchedPairsCheck_1", "'Tools > Checking inventories > Matched pairs inventory'");

		public override string CheckName => "Matched Pairs";

		public override string InventoryColumnHeader => Localizer.Str("MatchedPairsCheck_2", "Matched Pairs");

		public override List<CMSOption> InventoryOptions => null;

		protected override string ValidItemsParameterName => validItemsParameter;

		protected override string InvalidItemsParameterName => invalidItemsParameter;

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			foreach (TextTokenSubstring tts in GetReferences(source.TextTokens, "").Where(tts => !IsValid(tts)))
			{
				recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type, tts.Message.FormatText("||" + tts.InventoryText + "||"),
					tts.Message.Id, VerseListItemType.Context);
			}
		}

		/// <summary>
		/// Pairs are matched within a paragraph (a note is matched on its own). The inventory text is the
		/// unmatched character, or the two characters of overlapping pairs.
		/// </summary>
		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			var categorizer = new MatchedPairCategorizer(checksDataSource);
			var unmatched = new InventoryMessage(Localizer.Str("MatchedPairsCheck_3", "Unmatched punctuation: {0}"), MessageId.Pair_PuncUnmatched);
			var overlapping = new InventoryMessage(Localizer.Str("MatchedPairsCheck_4", "Overlapping pair: {0}"), MessageId.Pair_Overlapping);

			var result = new List<TextTokenSubstring>();
			var mainOpen = new List<TextTokenSubstring>();
			var noteOpen = new List<TextTokenSubstring>();
			bool inNote = false;

			void Add(TextTokenSubstring tts, string item, InventoryMessage message)
			{
				if (!string.IsNullOrEmpty(desiredKey) && desiredKey != item)
					return;
				tts.InventoryText = item;
				tts.Message = message;
				result.Add(tts);
			}

			void Unclosed(List<TextTokenSubstring> open)
			{
				foreach (TextTokenSubstring tts in open)
					Add(tts, tts.Text, unmatched);
				open.Clear();
			}

			foreach (ITextToken tok in tokens)
			{
				if (tok.IsNoteStart)
				{
					Unclosed(noteOpen);
					inNote = true;
				}
				else if (tok.IsParagraphStart)
				{
					Unclosed(noteOpen);
					Unclosed(mainOpen);
					inNote = false;
				}
				else if (inNote && tok.TextType != TextType.Note)
				{
					Unclosed(noteOpen);
					inNote = false;
				}

				List<TextTokenSubstring> open = inNote ? noteOpen : mainOpen;
				string text = tok.Text ?? "";
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (categorizer.OpeningPuncts.Contains(c))
						open.Add(new TextTokenSubstring(tok, i, 1));
					else if (categorizer.ClosingPuncts.Contains(c))
					{
						char opener = categorizer.OpenerOf(c);
						int match = open.FindLastIndex(t => t.Text[0] == opener);
						if (match < 0)
							Add(new TextTokenSubstring(tok, i, 1), c.ToString(), unmatched);
						else
						{
							// Pairs opened after the match and still open cross this pair.
							if (match < open.Count - 1)
								Add(new TextTokenSubstring(tok, i, 1), open[open.Count - 1].Text + c, overlapping);
							open.RemoveAt(match);
						}
					}
				}
			}
			Unclosed(noteOpen);
			Unclosed(mainOpen);
			return result;
		}
	}
}
