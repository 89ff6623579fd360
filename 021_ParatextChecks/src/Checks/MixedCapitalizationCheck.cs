/*
 * Runs an inventory check that reports words with mixed capitalization, except those marked valid.
 * GetReferencesInternal splits each text token into words with the data source's character
 * categorizer, keeps words of two or more characters whose AWord has a non-empty Prefix, and can
 * narrow them to one inventory key. Run takes the base class's references, drops the valid ones
 * and records one error per occurrence.
 */
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Inventory of words with a capital letter after a lower case one (e.g. "IsraeliteThe"), found with
	/// <see cref="AWord"/>; names and the like that are written so can be marked valid.
	/// </summary>
	public class MixedCapitalizationCheck : ScriptureInventoryBase
	{
		/// <summary>
		/// Names of the check parameters that hold the valid and invalid lists; the two
		/// parameter-name overrides below return them.
		/// </summary>
		public const string validItemsParameter = "ValidMixedCapitalization";
		public const string invalidItemsParameter = "InvalidMixedCapitalization";

		public override PtxUtils.Enum<CheckType> Type => CheckType.Capitalization;

		public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

		public override string CheckMarkSettingsKey => "";

		public override string GetLocalizedCheckName(ChecksDataSource source)
		{
			return Localizer.Str("MixedCapitalizationCheck_1", "Mixed capitalization");
		}

		public override string LocalizedSetupCommand =>
			Localizer.Str("MixedCapitalizationCheck_2", "'Tools > Checking inventories > Mixed capitalization'");

		public override string CheckName => "Mixed Capitalization";

		public override string InventoryColumnHeader => Localizer.Str("MixedCapitalizationCheck_3", "Mixed Capitalization");

		public override List<CMSOption> InventoryOptions => null;

		protected override string ValidItemsParameterName => validItemsParameter;

		protected override string InvalidItemsParameterName => invalidItemsParameter;

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			string errorMsg = Localizer.Str("MixedCapitalizationCheck_4", "Word has mixed capitalization: {0}");
			// An empty key asks for every occurrence; only those IsValid rejects are reported.
			foreach (TextTokenSubstring tts in GetReferences(source.TextTokens, "").Where(tts => !IsValid(tts)))
			{
				// The word is wrapped in double bars inside the message, and the error is tied to
				// its exact offset and length in the token.
				recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type, string.Format(errorMsg, "||" + tts.InventoryText + "||"),
					MessageId.MixedCapitalization, VerseListItemType.Context);
			}
		}

		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			CharacterCategorizer categorizer = checksDataSource.CharacterCategorizer;
			var characters = checksDataSource.LanguageCharacters;
			var result = new List<TextTokenSubstring>();
			foreach (ITextToken tok in tokens)
			{
				// Empty tokens have no words to split.
				if (string.IsNullOrEmpty(tok.Text))
					continue;
				// Single-character words are skipped, since one letter cannot mix capitals.
				foreach (WordAndPunct wap in categorizer.WordAndPuncts(tok.Text, true, false).Where(w => w.Word.Length > 1))
				{
					var word = new AWord(wap.Word, categorizer, characters);
					// An empty Prefix from AWord means the word is not inventoried.
					if (word.Prefix == "")
						continue;
					// With a key given, only words equal to it are kept, e.g. the key
					// "IsraeliteThe" skips every other word; an empty or null key keeps all.
					if (!string.IsNullOrEmpty(desiredKey) && desiredKey != wap.Word)
						continue;
					// The offset is the word's position in the token text, as WordAndPuncts gives
					// it.
					result.Add(new TextTokenSubstring(tok, wap.Offset, wap.Word.Length));
				}
			}
			return result;
		}
	}
}
