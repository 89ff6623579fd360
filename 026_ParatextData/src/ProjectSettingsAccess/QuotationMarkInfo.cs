using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// The quotation settings of a project are not usable: the project uses no quotation marks, or a level's marks
	/// are incomplete.
	/// </summary>
	public class InvalidQuoteSettingsException : Exception
	{
		public InvalidQuoteSettingsException(string message, bool quotesNotInUse = false)
			: base(message)
		{
			QuotesNotInUse = quotesNotInUse;
		}

		/// <summary>The project sets no quotation marks (so there is nothing to check)</summary>
		public bool QuotesNotInUse { get; }
	}

	/// <summary>
	/// The quotation rules of a project, read from its settings, as the quotation checks use them: the marks of each
	/// level with their alternatives and continuers, and which levels a mark stands for.
	/// </summary>
	public class QuotationMarkInfo
	{
		private readonly QuoteMarks[] levels;

		/// <param name="settings">the project's settings</param>
		/// <param name="validate">throw an InvalidQuoteSettingsException when a level's marks are incomplete</param>
		/// <param name="requireQuotes">throw an InvalidQuoteSettingsException when the project sets no quotation marks</param>
		public QuotationMarkInfo(ProjectSettings settings, bool validate, bool requireQuotes)
		{
			Quotes = settings.Quotes;
			InnerQuotes = settings.InnerQuotes;
			InnerInnerQuotes = settings.InnerInnerQuotes;
			Continuer = settings.Continuer;
			InnerContinuer = settings.InnerContinuer;
			InnerInnerContinuer = settings.InnerInnerContinuer;
			ContinueAt = settings.ContinueAt.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			QuoteClosesAllQuoteLevels = settings.QuoteClosesAllQuoteLevels;
			QuoteWhitespace = settings.GetSetting("QuoteFirstLevelSpace", null);
			InnerQuoteWhitespace = settings.GetSetting("QuoteSecondLevelSpace", null);
			InnerInnerQuoteWhitespace = settings.GetSetting("QuoteThirdLevelSpace", null);
			levels = new[] { Quotes, InnerQuotes, InnerInnerQuotes };

			if (requireQuotes && !Quotes.IsSet)
				throw new InvalidQuoteSettingsException("The project's quotation rules set no quotation marks.", true);
			if (validate)
			{
				for (int level = 1; level <= 3; level++)
				{
					QuoteMarks marks = levels[level - 1];
					if (marks.IsSet && marks.Begin == "")
						throw new InvalidQuoteSettingsException($"The quotation rules give no opening mark for level {level}.");
					if (marks.AltEnd != "" && marks.AltBegin == "")
						throw new InvalidQuoteSettingsException($"The quotation rules give an alternate closing mark but no alternate opening mark for level {level}.");
					if (level > 1 && marks.IsSet && !levels[level - 2].IsSet)
						throw new InvalidQuoteSettingsException($"The quotation rules give marks for level {level} but none for level {level - 1}.");
				}
			}
		}

		public QuoteMarks Quotes { get; }

		public QuoteMarks InnerQuotes { get; }

		public QuoteMarks InnerInnerQuotes { get; }

		public ContinuerMarks Continuer { get; }

		public ContinuerMarks InnerContinuer { get; }

		public ContinuerMarks InnerInnerContinuer { get; }

		/// <summary>
		/// Where continuers are required: paragraph markers, each alone or after the markers before it ("b/q1": a \q1
		/// after a \b; "q1/v": a verse after a \q1)
		/// </summary>
		public string[] ContinueAt { get; }

		/// <summary>One closing mark closes the quotations of every level</summary>
		public bool QuoteClosesAllQuoteLevels { get; }

		/// <summary>The space allowed around the marks of each level (null when not set)</summary>
		public string QuoteWhitespace { get; }

		public string InnerQuoteWhitespace { get; }

		public string InnerInnerQuoteWhitespace { get; }

		/// <summary>Quotations continue in new paragraphs with a continuer</summary>
		public bool ContinueQuotes => Continuer.Continuer != "";

		/// <summary>Inner quotations continue in new paragraphs with a continuer</summary>
		public bool ContinueInnerQuotes => InnerContinuer.Continuer != "";

		/// <summary>Quotations of the first level have no closing mark</summary>
		public bool TopLevelClosingDoesNotExist => Quotes.IsSet && Quotes.End == "";

		/// <summary>The alternate first level mark has no closing mark, so a new paragraph closes it</summary>
		public bool AltCanBeClosedByParagraph => Quotes.AltBegin != "" && Quotes.AltEnd == "";

		/// <summary>A regular expression that finds any quotation mark or continuer (longest first)</summary>
		public string Pattern
		{
			get
			{
				IEnumerable<string> marks = levels.SelectMany(l => new[] { l.Begin, l.AltBegin, l.End, l.AltEnd })
					.Concat(new[] { Continuer, InnerContinuer, InnerInnerContinuer }.SelectMany(c => new[] { c.Continuer, c.AltContinuer }))
					.Where(m => m != "").Distinct().OrderByDescending(m => m.Length);
				string pattern = string.Join("|", marks.Select(Regex.Escape));
				return pattern == "" ? "(?!)" : pattern;
			}
		}

		/// <summary>
		/// The levels a mark stands for: 1 to 3 as an opening mark, -1 to -3 as a closing mark (a mark may stand for several)
		/// </summary>
		public List<int> Level(string mark)
		{
			var result = new List<int>();
			for (int level = 1; level <= 3; level++)
			{
				QuoteMarks marks = levels[level - 1];
				if (mark == "")
					break;
				if (mark == marks.Begin || mark == marks.AltBegin)
					result.Add(level);
				if (mark == marks.End || mark == marks.AltEnd)
					result.Add(-level);
			}
			return result;
		}

		/// <summary>The level (1 to 3) has an alternate opening or closing mark</summary>
		public bool LevelHasAlternate(int level)
		{
			return level >= 1 && level <= 3 && levels[level - 1].HasAlternate;
		}

		public bool IsBeginQuote(string mark) => Level(mark).Any(l => l > 0);

		public bool IsEndQuote(string mark) => Level(mark).Any(l => l < 0);

		/// <summary>
		/// Whether an open quotation needs a continuer at a paragraph (or verse, "v") marker that follows the given ones
		/// </summary>
		public bool IsContinuerRequired(string marker, string previousMarker, string thirdMarker = null)
		{
			return ContinueAt.Contains(marker) ||
				previousMarker != null && ContinueAt.Contains(previousMarker + "/" + marker) ||
				previousMarker != null && thirdMarker != null && ContinueAt.Contains(thirdMarker + "/" + previousMarker + "/" + marker);
		}
	}
}
