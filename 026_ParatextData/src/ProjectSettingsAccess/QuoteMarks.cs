using System;
using System.Linq;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// The opening and closing quotation marks of one level, each with an optional alternative. Written "mark alt" (the
	/// alternative after a space), as the quotation rules show and enter them.
	/// </summary>
	public class QuoteMarks
	{
		public QuoteMarks(string beginWithAlt, string endWithAlt)
		{
			Split(beginWithAlt, out string begin, out string altBegin);
			Split(endWithAlt, out string end, out string altEnd);
			Begin = begin;
			AltBegin = altBegin;
			End = end;
			AltEnd = altEnd;
		}

		internal static void Split(string withAlt, out string mark, out string alt)
		{
			string[] parts = (withAlt ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			mark = parts.Length > 0 ? parts[0] : "";
			alt = parts.Length > 1 ? parts[1] : "";
		}

		internal static string Join(string mark, string alt)
		{
			return alt == "" ? mark : mark + " " + alt;
		}

		public string Begin { get; }

		public string AltBegin { get; }

		public string End { get; }

		public string AltEnd { get; }

		public string BeginWithAlt
		{
			get { return Join(Begin, AltBegin); }
		}

		public string EndWithAlt
		{
			get { return Join(End, AltEnd); }
		}

		/// <summary>True when the level has marks</summary>
		public bool IsSet => Begin != "" || End != "";

		/// <summary>True when the level has an alternate opening or closing mark</summary>
		public bool HasAlternate => AltBegin != "" || AltEnd != "";

		/// <summary>True when a mark of the level is more than one character</summary>
		public bool HasLongQuote => new[] { Begin, AltBegin, End, AltEnd }.Any(m => m.Length > 1);

		/// <summary>True when the text is one of the marks of this level.</summary>
		public bool Matches(string text)
		{
			return text != "" && (text == Begin || text == End || text == AltBegin || text == AltEnd);
		}

		/// <summary>The settings form: begin and end, separated by a tab.</summary>
		public override string ToString()
		{
			return BeginWithAlt + "\t" + EndWithAlt;
		}

		internal static QuoteMarks Parse(string value)
		{
			string[] parts = (value ?? "").Split('\t');
			return new QuoteMarks(parts[0], parts.Length > 1 ? parts[1] : "");
		}
	}

	/// <summary>
	/// The mark that continues a quotation of one level in a new paragraph, with an optional alternative.
	/// </summary>
	public class ContinuerMarks
	{
		public ContinuerMarks(string continuer, string altContinuer)
		{
			QuoteMarks.Split(continuer, out string mark, out string alt);
			Continuer = mark;
			AltContinuer = altContinuer != "" ? altContinuer ?? "" : alt;
		}

		public string Continuer { get; }

		public string AltContinuer { get; }

		/// <summary>The continuer, or its alternative</summary>
		public string Get(bool alternate) => alternate ? AltContinuer : Continuer;

		/// <summary>True when a continuer is more than one character</summary>
		public bool HasLongContinuer => Continuer.Length > 1 || AltContinuer.Length > 1;

		/// <summary>The marks as shown and entered: "mark alt".</summary>
		public override string ToString()
		{
			return QuoteMarks.Join(Continuer, AltContinuer);
		}

		public override bool Equals(object obj)
		{
			return obj is ContinuerMarks other && other.Continuer == Continuer && other.AltContinuer == AltContinuer;
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}

	/// <summary>Whether the expected quotation types are the recommended ones or chosen by the user.</summary>
	public enum QuotationTypesSettingsOption
	{
		RecommendedSettings,
		CustomSettings,
		Custom = CustomSettings
	}
}
