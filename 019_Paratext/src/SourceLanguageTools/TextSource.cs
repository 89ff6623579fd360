using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// A source-language text the tools search (named by its code: HEB, GRK, SYR, LXX, ARM, DC); the
	/// code is also the stem of its lemma/tag files ("HEBLEMMA.LST", "HEB71-EN.TAG").
	/// </summary>
	public sealed class TextSource : EnumType
	{
		public static readonly Enum<TextSource> Hebrew = new Enum<TextSource>("HEB");
		public static readonly Enum<TextSource> Aramaic = new Enum<TextSource>("ARM");
		public static readonly Enum<TextSource> Greek = new Enum<TextSource>("GRK");
		public static readonly Enum<TextSource> Septuagint = new Enum<TextSource>("LXX");
		public static readonly Enum<TextSource> DeuteroCanon = new Enum<TextSource>("DC");
		public static readonly Enum<TextSource> Syriac = new Enum<TextSource>("SYR");

		/// <summary>The sources of a combined text name ("LXX+NT" is LXX and GRK, the Greek New Testament) or of the
		/// canon of a source language text window ("HEB/GRK")</summary>
		public static List<Enum<TextSource>> StringToEnums(string texts) =>
			texts.Split('+', '/').Select(t => t == "NT" ? Greek : new Enum<TextSource>(t.Trim())).ToList();
	}

	public static class TextSourceEx
	{
		public static bool IsHebrewOrAramaic(this Enum<TextSource> source) =>
			source == TextSource.Hebrew || source == TextSource.Aramaic;

		/// <summary>The first source of a (combined) text name: "LXX+NT" gives LXX</summary>
		public static Enum<TextSource> ToPrimarySource(string texts) => TextSource.StringToEnums(texts)[0];

		public static bool IsRightToLeft(this Enum<TextSource> source) =>
			source.IsHebrewOrAramaic() || source == TextSource.Syriac;

		/// <summary>Greek New Testament only</summary>
		public static bool IsNTGreek(this Enum<TextSource> source) => source == TextSource.Greek;

		/// <summary>Any Greek text: New Testament, Septuagint, deuterocanon</summary>
		public static bool IsGreek(this Enum<TextSource> source) =>
			source == TextSource.Greek || source == TextSource.Septuagint || source == TextSource.DeuteroCanon;

		/// <summary>The lemma as looked up: without points, accents and case</summary>
		public static string SimplifyText(this Enum<TextSource> source, string text)
		{
			if (source.IsHebrewOrAramaic())
				return Simplify.Hebrew(text);
			if (source.IsGreek())
				return Simplify.Greek(text);
			return source == TextSource.Syriac ? Simplify.Syriac(text) : text;
		}
	}
}
