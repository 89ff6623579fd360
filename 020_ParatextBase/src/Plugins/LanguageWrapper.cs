using System;
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.PluginInterfaces;
using PtxUtils;

namespace Paratext.Base.Plugins
{
	internal class ScrLanguageWrapper : LanguageWrapper, IProjectLanguage
	{
		private ScrLanguage ScrLanguage => language;

		public ScrLanguageWrapper(ScrLanguage language) : base(language)
		{
		}

		public string WordMatchRegex => ScrLanguage.CharacterCategorizer.WordRegex;
		public IComparer<string> StringComparer => ParatextStringCollator.CreateStringCollator(ScrLanguage, false);
		/// <summary>
		/// Bad quote settings are swallowed with the given message, so callers may receive null
		/// instead of an exception.
		/// </summary>
		public IQuotationMarkInfo QuotationMarkInfo => ErrorUtils.IgnoreErrors<QuotationMarkInformation>(
			"Invalid quote settings", () => new QuotationMarkInformation(ScrLanguage.ScrText), true);
	}

	/// <summary>
	/// Wraps a language such that it can implement the language interface.
	/// </summary>
	internal class LanguageWrapper : Paratext.PluginInterfaces.ILanguage, IFont
	{
		protected readonly ScrLanguage language;

		public LanguageWrapper(ScrLanguage language)
		{
			this.language = language;
		}

		/// <summary>
		/// Name of font applied.
		/// </summary>
		public string FontFamily => language.FontName;
		public float Size => language.FontSize;
		public string Language => language.HtmlLang;
		public string Features => language.FontFeatures;

		public bool Equals(IFont other)
		{
			// Language tags match case-insensitively; family and features must match exactly.
			return !(other is null) && FontFamily == other.FontFamily && Size == other.Size &&
				String.Equals(Language, other.Language, StringComparison.OrdinalIgnoreCase) && Features == other.Features;
		}

		/// <summary>
		/// Returns the language id.
		/// </summary>
		public string Id => language.Id;

		/// <summary>
		/// Returns the language's font.
		/// </summary>
		public IFont Font => this;

		/// <summary>
		/// Returns whether the language is read right to left.
		/// </summary>
		public bool IsRtoL => language.RightToLeft;

		/// <summary>
		/// Languages are equal by id alone, regardless of font or direction.
		/// </summary>
		public bool Equals(Paratext.PluginInterfaces.ILanguage other)
		{
			return !(other is null) && Id == other.Id;
		}
	}
}
