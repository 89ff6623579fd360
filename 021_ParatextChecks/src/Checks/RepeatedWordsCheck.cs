using System;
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
	/// Inventory of words written twice in a row (with only spaces between them) within one text token.
	/// A repetition that is meant can be marked valid in the inventory.
	/// </summary>
	public class RepeatedWordsCheck : ScriptureInventoryBase
	{
		public const string validItemsParameter = "ValidRepeatedWords";
		public const string invalidItemsParameter = "InvalidRepeatedWords";

		public override PtxUtils.Enum<CheckType> Type => CheckType.RepeatedWord;

		public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

		public override string CheckMarkSettingsKey => "Check_RepeatedWords";

		public override string LocalizedSetupCommand =>
			Localizer.Str("RepeatedWordsCheck_1", "'Tools > Checking inventories > Repeated words inventory'");

		public override string CheckName => "Repeated Words";

		public override string InventoryColumnHeader => Localizer.Str("RepeatedWordsCheck_2", "Repeated Words");

		public override List<CMSOption> InventoryOptions => null;

		protected override string ValidItemsParameterName => validItemsParameter;

		protected override string InvalidItemsParameterName => invalidItemsParameter;

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			string errorMsg = Localizer.Str("RepeatedWordsCheck_3", "Repeated word: {0}");
			foreach (TextTokenSubstring tts in GetReferences(source.TextTokens, "").Where(tts => !IsValid(tts)))
			{
				recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type, string.Format(errorMsg, "||" + tts.InventoryText + "||"),
					MessageId.RepeatedWord, VerseListItemType.Context);
			}
		}

		/// <summary>
		/// The second of two equal words (ignoring case) separated only by white space; the inventory text
		/// is the word in lower case.
		/// </summary>
		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			CharacterCategorizer categorizer = checksDataSource.CharacterCategorizer;
			var result = new List<TextTokenSubstring>();
			foreach (ITextToken tok in tokens)
			{
				if (string.IsNullOrEmpty(tok.Text))
					continue;

				WordAndPunct prev = null;
				foreach (WordAndPunct wap in categorizer.WordAndPuncts(tok.Text, true, false))
				{
					if (wap.Word.Length == 0)
					{
						prev = null;
						continue;
					}
					if (prev != null && prev.Punct.Trim().Length == 0 &&
						string.Equals(categorizer.ToLower(prev.Word), categorizer.ToLower(wap.Word), StringComparison.Ordinal))
					{
						string item = categorizer.ToLower(wap.Word);
						if (string.IsNullOrEmpty(desiredKey) || desiredKey == item)
							result.Add(new TextTokenSubstring(tok, wap.Offset, wap.Word.Length) { InventoryText = item });
					}
					prev = wap;
				}
			}
			return result;
		}
	}
}
