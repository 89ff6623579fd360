namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// The quotation rules of a project: the marks of each level, their continuers and what the quotation checks report.
	/// </summary>
	public partial class ProjectSettings
	{
		public QuoteMarks Quotes
		{
			get { return QuoteMarks.Parse(GetSetting("Quotes", "\u201C\t\u201D")); }
			set { SetSetting("Quotes", value.ToString()); }
		}

		public QuoteMarks InnerQuotes
		{
			get { return QuoteMarks.Parse(GetSetting("InnerQuotes", "\u2018\t\u2019")); }
			set { SetSetting("InnerQuotes", value.ToString()); }
		}

		public QuoteMarks InnerInnerQuotes
		{
			get { return QuoteMarks.Parse(GetSetting("InnerInnerQuotes", "\u201C\t\u201D")); }
			set { SetSetting("InnerInnerQuotes", value.ToString()); }
		}

		public ContinuerMarks Continuer
		{
			get { return new ContinuerMarks(GetSetting("Continuer", "\u201C"), ""); }
			set { SetSetting("Continuer", value.ToString()); }
		}

		public ContinuerMarks InnerContinuer
		{
			get { return new ContinuerMarks(GetSetting("InnerContinuer", "\u2018"), ""); }
			set { SetSetting("InnerContinuer", value.ToString()); }
		}

		public ContinuerMarks InnerInnerContinuer
		{
			get { return new ContinuerMarks(GetSetting("InnerInnerContinuer", "\u201C"), ""); }
			set { SetSetting("InnerInnerContinuer", value.ToString()); }
		}

		/// <summary>Where continuers start: the paragraph markers (space separated) after which a quotation goes on.</summary>
		public string ContinueAt
		{
			get { return GetSetting("ContinueAt", ""); }
			set { SetSetting("ContinueAt", value); }
		}

		/// <summary>The space (or "ANY") between adjacent marks of the first and second level.</summary>
		public string QuoteFirstLevelSpace
		{
			get { return GetSetting("QuoteFirstLevelSpace", "ANY"); }
			set { SetSetting("QuoteFirstLevelSpace", value); }
		}

		public string QuoteSecondLevelSpace
		{
			get { return GetSetting("QuoteSecondLevelSpace", "ANY"); }
			set { SetSetting("QuoteSecondLevelSpace", value); }
		}

		public string QuoteThirdLevelSpace
		{
			get { return GetSetting("QuoteThirdLevelSpace", "ANY"); }
			set { SetSetting("QuoteThirdLevelSpace", value); }
		}

		/// <summary>The quotation types expected in the text (as the quotation rules write them); empty when none are set.</summary>
		public string ExpectedQuoteTypes
		{
			get { return GetSetting("ExpectedQuoteTypes", ""); }
			set { SetSetting("ExpectedQuoteTypes", value); }
		}

		/// <summary>The quotation types not expected in the text; empty when none are set.</summary>
		public string UnexpectedQuoteTypes
		{
			get { return GetSetting("UnexpectedQuoteTypes", ""); }
			set { SetSetting("UnexpectedQuoteTypes", value); }
		}

		public QuotationTypesSettingsOption QuotationTypesOption
		{
			get { return GetSetting("QuotationTypesOption", "") == "Custom" ? QuotationTypesSettingsOption.CustomSettings : QuotationTypesSettingsOption.RecommendedSettings; }
			set { SetSetting("QuotationTypesOption", value == QuotationTypesSettingsOption.CustomSettings ? "Custom" : "Recommended"); }
		}

		public bool QuoteTypesCheckEnabled
		{
			get { return GetFlag("QuoteTypesCheckEnabled", false); }
			set { SetFlag("QuoteTypesCheckEnabled", value); }
		}

		public bool ReportMissingExpectedQuotes
		{
			get { return GetFlag("ReportMissingExpectedQuotes", true); }
			set { SetFlag("ReportMissingExpectedQuotes", value); }
		}

		public bool ReportUnexpectedQuotes
		{
			get { return GetFlag("ReportUnexpectedQuotes", true); }
			set { SetFlag("ReportUnexpectedQuotes", value); }
		}

		public bool VerboseQuotes
		{
			get { return GetFlag("VerboseQuotes", false); }
			set { SetFlag("VerboseQuotes", value); }
		}

		/// <summary>True when one closing mark closes the quotations of every level.</summary>
		public bool QuoteClosesAllQuoteLevels
		{
			get { return GetFlag("QuoteClosesAllQuoteLevels", false); }
			set { SetFlag("QuoteClosesAllQuoteLevels", value); }
		}

		public bool ApplyQuoteRulesInFootnoteCitations
		{
			get { return GetFlag("ApplyQuoteRulesInFootnoteCitations", false); }
			set { SetFlag("ApplyQuoteRulesInFootnoteCitations", value); }
		}

		private bool GetFlag(string key, bool defaultValue)
		{
			string value = GetSetting(key, defaultValue ? "T" : "F", true);
			return value == "T" || value.Equals("true", System.StringComparison.OrdinalIgnoreCase);
		}

		private void SetFlag(string key, bool value)
		{
			SetSetting(key, value ? "T" : "F");
		}
	}
}
