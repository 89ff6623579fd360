using Paratext.Data;
using Paratext.Data.Checking;
using SIL.Scripture;
using NetLoc;
using System;
using Paratext.Data.Languages;
using Paratext.Data.Repository;
using PtxUtils;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Allows user to indicate valid and/or invalid quotation types. Verses containing quotation
	/// types in the respective set (valid or invalid) will generate a message.
	/// </summary>
	public class QuotationTypesCheck : QuotationCheckBase
	{
		/// <summary>
		/// Gets the type.
		/// </summary>
		public override Enum<CheckType> Type
		{
			get { return CheckType.QuotationTypes; }
		}

		/// <summary>
		/// Gets the check mark settings key.
		/// </summary>
		/// <value>The check mark setting.</value>
		public override string CheckMarkSettingsKey
		{
			get { return "Check_QuotationTypes"; }
		}

		/// <summary>
		/// Gets the check name.
		/// </summary>
		public override string CheckName
		{
			get { return "Quotation Types Errors"; }
		}

		/// <summary>
		/// Gets the name of the parameter for valid items.
		/// </summary>
		/// <value>The name of the valid items parameter.</value>
		protected override string ValidItemsParameterName
		{
			get { return "ValidQuotationTypes"; }
		}

		/// <summary>
		/// Gets the name of the parameter for invalid items.
		/// </summary>
		/// <value>The name of the invalid items.</value>
		protected override string InvalidItemsParameterName
		{
			get { return "InvalidQuotationTypes"; }
		}

		/// <summary>
		/// Gets the column header used when checks are inventoried or shown in the 'clean project' window.
		/// </summary>
		public override string InventoryColumnHeader => Localizer.Str("QuotationTypesCheck_1", "Quotation Types");

		/// <summary>
		/// Runs the check.
		/// </summary>
		/// <param name="bookNum">The book number of the book to be processed.</param>
		/// <param name="source"></param>
		/// <param name="recordError">The error recorder.</param>
		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			// Books numbered above 66 are outside the Old and New Testament canon, so they return
			// before any quotation type message is produced.
			if (bookNum > 66)
				return;

			// Canonical books go through the base quotation check unchanged.
			base.Run(bookNum, source, recordError);
		}
	}
}
