using System;
using System.Collections.Generic;
using System.Drawing;

namespace Paratext.PluginInterfaces
{
	/// <summary>A language (id, font, direction)</summary>
	public interface ILanguage : IEquatable<ILanguage>
	{
		string Id { get; }
		IFont Font { get; }
		bool IsRtoL { get; }
	}

	/// <summary>The language of a project, with its word and quotation rules</summary>
	public interface IProjectLanguage : ILanguage
	{
		string WordMatchRegex { get; }
		IComparer<string> StringComparer { get; }
		IQuotationMarkInfo QuotationMarkInfo { get; }
	}

	public interface IFont : IEquatable<IFont>
	{
		string FontFamily { get; }
		float Size { get; }
		string Language { get; }
		string Features { get; }
	}

	/// <summary>The quotation marks of a project</summary>
	public interface IQuotationMarkInfo
	{
		IReadOnlyList<IQuotationMarkLevel> PrimaryLevels { get; }
		IReadOnlyList<IQuotationMarkLevel> AlternateLevels { get; }
		bool FirstLevelCloserClosesAllLevels { get; }
		bool IsContinuerRequired(string inParagraphStyle, string previousParagraphStyle);
	}

	public interface IQuotationMarkLevel
	{
		string Opener { get; }
		string Closer { get; }
		string Continuer { get; }
	}

	/// <summary>A marker of a project's stylesheet</summary>
	public interface IMarkerInfo
	{
		string Name { get; }
		string Marker { get; }
	}

	/// <summary>A marker with the text style it sets (null: not set)</summary>
	public interface IStyledMarkerInfo : IMarkerInfo
	{
		string FontFamily { get; }
		int? FontSize { get; }
		ArgbColor? ArgbColor { get; }
		Color? Color { get; }
		bool? Bold { get; }
		bool? Italic { get; }
		bool? Superscript { get; }
		bool? Subscript { get; }
		bool? Underline { get; }
		bool? SmallCaps { get; }
	}

	public interface ICharacterMarkerInfo : IStyledMarkerInfo
	{
		string EndMarker { get; }
	}

	public interface INoteMarkerInfo : ICharacterMarkerInfo
	{
	}

	public interface IParagraphMarkerInfo : IStyledMarkerInfo
	{
		Justification? Justification { get; }
		float? FirstLineIndent { get; }
		float? LeftMargin { get; }
		float? RightMargin { get; }
		int? SpaceBefore { get; }
		int? SpaceAfter { get; }
		float? LineSpacing { get; }
	}

	/// <summary>A colour as alpha, red, green, blue</summary>
	public readonly struct ArgbColor
	{
		public ArgbColor(int argb)
		{
			Argb = argb;
		}

		public int Argb { get; }
	}

	public enum Justification
	{
		Left,
		Right,
		Center,
		Both
	}
}
