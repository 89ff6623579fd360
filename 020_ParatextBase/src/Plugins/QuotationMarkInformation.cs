/*
 * Exposes a project's quotation mark settings to plugins as two ordered lists of levels plus two
 * rules. The constructor reads QuotationMarkInfo from the project's settings once and copies each
 * configured level's opener, closer and continuer into immutable QuotationMarkLevel objects. The
 * QuotationMarkInfo is kept only so IsContinuerRequired can delegate to it. Levels that are not
 * set are skipped, so list positions shift: if only the inner and inner-inner levels are set, the
 * inner level sits at index 0.
 */
using System.Collections.Generic;

using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// Wrapper around <see cref="QuotationMarkInfo"/>
	/// </summary>
	internal sealed class QuotationMarkInformation : IQuotationMarkInfo
	{
		/// <summary>
		/// Initializes a new <see cref="QuotationMarkInformation"/> instance
		/// </summary>
		public QuotationMarkInformation(ScrText scrText)
		{
			quoteInfo = new QuotationMarkInfo(scrText.Settings, true, false);

			// Capacity 3 matches the three levels the settings can hold: outer, inner and
			// inner-inner.
			List<IQuotationMarkLevel> primaryLevels = new List<IQuotationMarkLevel>(3);
			List<IQuotationMarkLevel> alternateLevels = new List<IQuotationMarkLevel>(3);

			if (quoteInfo.Quotes.IsSet)
			{
				primaryLevels.Add(new QuotationMarkLevel(quoteInfo.Quotes.Begin, quoteInfo.Quotes.End, quoteInfo.Continuer.Continuer));
				// An outer alternate entry is added whenever any deeper level has an alternate, so
				// the alternate list keeps the same level order as the primary list instead of
				// starting at a deeper level.
				if (quoteInfo.Quotes.HasAlternate || quoteInfo.InnerQuotes.HasAlternate || quoteInfo.InnerInnerQuotes.HasAlternate)
					alternateLevels.Add(new QuotationMarkLevel(quoteInfo.Quotes.AltBegin, quoteInfo.Quotes.AltEnd,
						quoteInfo.Continuer.AltContinuer != quoteInfo.Continuer.Continuer ? quoteInfo.Continuer.AltContinuer : ""));
			}
			if (quoteInfo.InnerQuotes.IsSet)
			{
				primaryLevels.Add(new QuotationMarkLevel(quoteInfo.InnerQuotes.Begin, quoteInfo.InnerQuotes.End,
					quoteInfo.InnerContinuer.Continuer));
				// Same pattern one level down: the inner alternate is added when the inner or
				// inner-inner level has one, and an alternate continuer equal to the primary
				// continuer becomes an empty string.
				if (quoteInfo.InnerQuotes.HasAlternate || quoteInfo.InnerInnerQuotes.HasAlternate)
					alternateLevels.Add(new QuotationMarkLevel(quoteInfo.InnerQuotes.AltBegin, quoteInfo.InnerQuotes.AltEnd,
						quoteInfo.InnerContinuer.AltContinuer != quoteInfo.InnerContinuer.Continuer ? quoteInfo.InnerContinuer.AltContinuer : ""));
			}
			if (quoteInfo.InnerInnerQuotes.IsSet)
			{
				primaryLevels.Add(new QuotationMarkLevel(quoteInfo.InnerInnerQuotes.Begin, quoteInfo.InnerInnerQuotes.End,
					quoteInfo.InnerInnerContinuer.Continuer));
				if (quoteInfo.InnerInnerQuotes.HasAlternate)
					alternateLevels.Add(new QuotationMarkLevel(quoteInfo.InnerInnerQuotes.AltBegin, quoteInfo.InnerInnerQuotes.AltEnd,
						quoteInfo.InnerInnerContinuer.AltContinuer != quoteInfo.InnerInnerContinuer.Continuer
							? quoteInfo.InnerInnerContinuer.AltContinuer
							: ""));
			}
			PrimaryLevels = primaryLevels;
			AlternateLevels = alternateLevels;
			// Read once here as a bool, unlike IsContinuerRequired, which asks quoteInfo again on
			// each call.
			FirstLevelCloserClosesAllLevels = quoteInfo.QuoteClosesAllQuoteLevels;
		}

		/// <inheritdoc />
		public IReadOnlyList<IQuotationMarkLevel> PrimaryLevels { get; }

		/// <inheritdoc />
		public IReadOnlyList<IQuotationMarkLevel> AlternateLevels { get; }

		/// <inheritdoc />
		public bool FirstLevelCloserClosesAllLevels { get; }

		/// <inheritdoc />
		public bool IsContinuerRequired(string inParagraphStyle, string previousParagraphStyle)
		{
			return quoteInfo.IsContinuerRequired(inParagraphStyle, previousParagraphStyle);
		}

		private sealed class QuotationMarkLevel : IQuotationMarkLevel
		{
			public QuotationMarkLevel(string opener, string closer, string continuer)
			{
				Opener = opener;
				Closer = closer;
				Continuer = continuer;
			}

			public string Opener { get; }

			public string Closer { get; }

			public string Continuer { get; }
		}

		private readonly QuotationMarkInfo quoteInfo;
	}
}
