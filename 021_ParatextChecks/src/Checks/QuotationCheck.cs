/*
 * Reports quotation errors on top of QuotationCheckBase. It can swap in a caller-supplied main
 * processor, and it chooses whether problems from the section, footnote, figure and sidebar
 * processors are reported along with the main ones.
 */
using System;
using System.Collections.Generic;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;

namespace Paratext.Checks.Checks
{
	public class QuotationCheck : QuotationCheckBase
	{
		public override Enum<CheckType> Type
		{
			get { return CheckType.Quotation; }
		}

		public override string CheckMarkSettingsKey
		{
			get { return "Check_Quotations"; }
		}

		public override string CheckName
		{
			get { return "Quotation Errors"; }
		}

		protected override string ValidItemsParameterName
		{
			get { return "ValidQuotationMarks"; }
		}

		protected override string InvalidItemsParameterName
		{
			get { return "InvalidQuotationMarks"; }
		}

		public override string InventoryColumnHeader
		{
			get { return NetLoc.Localizer.Str("QuotationCheck_1", "Quotation Types"); }
		}

		/// <summary>
		/// When set, problems found by the auxiliary processors are kept out of the results.
		/// </summary>
		public bool RecordMainProblemsOnly { get; set; }

		/// <summary>
		/// When set, this factory builds the main processor from the data source, the categorizer,
		/// the quotation info and the shared problem list. The include filter built by the base
		/// class is not passed to it.
		/// </summary>
		public Func<ChecksDataSource, CharacterCategorizer, QuotationMarkInfo, List<TextTokenSubstring>, QuotationCheckProcessor>
			MainQuotationProcessorFactory { get; set; }

		protected override IQuotationRelatedTokensProcessor GetProcessor(CharacterCategorizer characterCategorizer, QuotationMarkInfo quotationMarkInfo,
			Func<TextTokenSubstring, bool> include, List<TextTokenSubstring> quotationProblems)
		{
			return MainQuotationProcessorFactory == null ? base.GetProcessor(characterCategorizer, quotationMarkInfo, include, quotationProblems) :
				MainQuotationProcessorFactory(checksDataSource, characterCategorizer, quotationMarkInfo, quotationProblems);
		}

		/// <summary>
		/// The base returns a fresh list that nothing else reads, so auxiliary problems are
		/// dropped. Returning null makes the base send them into the main result list instead.
		/// </summary>
		protected override List<TextTokenSubstring> GetAuxiliaryProblemList()
		{
			return RecordMainProblemsOnly ? base.GetAuxiliaryProblemList() : null;
		}
	}
}
