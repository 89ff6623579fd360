/*
 * Keeps a fixed, ordered list of the standard scripture check types and turns any of them into a
 * check object. The static constructor fills the list once, and AvailableChecks hands it out
 * read-only. GetCheck builds a new check for one type. GetAllChecks runs every listed type through
 * GetCheck, optionally leaving one type out.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data.Checking;
using PtxUtils;

namespace Paratext.Checking
{
	/// <summary>
	/// Acts as a repository for standard scripture checking.
	/// </summary>
	public static class BasicChecks
	{
		/// <summary>
		/// Filled only by the static constructor, so its order is the order in which
		/// AvailableChecks and GetAllChecks yield the checks.
		/// </summary>
		private static readonly List<Enum<CheckType>> basicChecksList = new List<Enum<CheckType>>();

		static BasicChecks()
		{
			basicChecksList.Add(CheckType.ChapterVerse);
			basicChecksList.Add(CheckType.Marker);
			basicChecksList.Add(CheckType.Character);
			basicChecksList.Add(CheckType.Punctuation);
			basicChecksList.Add(CheckType.Reference);
			basicChecksList.Add(CheckType.QuotedText);
			basicChecksList.Add(CheckType.Capitalization);
			basicChecksList.Add(CheckType.RepeatedWord);
			basicChecksList.Add(CheckType.MatchedPairs);
			basicChecksList.Add(CheckType.Quotation);
			basicChecksList.Add(CheckType.QuotationTypes);
			basicChecksList.Add(CheckType.Numbers);
			basicChecksList.Add(CheckType.Schema);
		}

		/// <summary>
		/// Callers get the list itself behind a read-only interface, so they cannot add or remove
		/// types.
		/// </summary>
		public static IReadOnlyList<Enum<CheckType>> AvailableChecks
		{
			get { return basicChecksList; }
		}

		/// <summary>
		/// Every call creates a new instance, so callers never share check state. Each of the 13
		/// listed types has a branch here; any other type returns null.
		/// </summary>
		public static ScriptureCheckBase GetCheck(Enum<CheckType> type)
		{
			if (type == CheckType.ChapterVerse)
				return new ChapterVerseCheck();
			if (type == CheckType.Capitalization)
				return new CapitalizationCheck();
			if (type == CheckType.Marker)
				return new MarkerCheck();
			if (type == CheckType.RepeatedWord)
				return new RepeatedWordsCheck();
			if (type == CheckType.Character)
				return new CharactersCheck();
			if (type == CheckType.MatchedPairs)
				return new MatchedPairsCheck();
			if (type == CheckType.Punctuation)
				return new PunctuationCheck();
			if (type == CheckType.Quotation)
				return new QuotationCheck();
			if (type == CheckType.Reference)
				return new CrossReferencesCheck();
			if (type == CheckType.QuotationTypes)
				return new QuotationTypesCheck();
			if (type == CheckType.Schema)
				return new UsxSchemaCheck();
			if (type == CheckType.Numbers)
				return new NumberCheck();
			if (type == CheckType.QuotedText)
				return new QuotedTextCheck();
			return null;
		}

		/// <summary>
		/// Evaluation is deferred, so each enumeration builds new check objects. Leaving exceptType
		/// at its default skips only listed types equal to that default value.
		/// </summary>
		public static IEnumerable<ScriptureCheckBase> GetAllChecks(Enum<CheckType> exceptType = default(Enum<CheckType>))
			=> (AvailableChecks.Where(ct => ct != exceptType)).Select(GetCheck);
	}
}
