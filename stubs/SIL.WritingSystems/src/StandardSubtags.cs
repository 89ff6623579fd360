// Stand-in for the outside writing-system library: the script, region and variant subtags of language tags.
// The registry is a short built-in list of common subtags, not the full registry.
using System.Collections.Generic;
using System.Linq;

namespace SIL.WritingSystems
{
	/// <summary>One subtag of a language tag: its code and a display name</summary>
	public abstract class Subtag
	{
		protected Subtag(string code, string name, bool isPrivateUse, bool isDeprecated)
		{
			Code = code;
			Name = name;
			IsPrivateUse = isPrivateUse;
			IsDeprecated = isDeprecated;
		}

		public string Code { get; }
		public string Name { get; }
		public bool IsPrivateUse { get; }
		public bool IsDeprecated { get; }

		public override string ToString()
		{
			return Name;
		}
	}

	public class ScriptSubtag : Subtag
	{
		public ScriptSubtag(string code, string name = null, bool isPrivateUse = false, bool isDeprecated = false)
			: base(code, name ?? code, isPrivateUse, isDeprecated)
		{
		}
	}

	public class RegionSubtag : Subtag
	{
		public RegionSubtag(string code, string name = null, bool isPrivateUse = false, bool isDeprecated = false)
			: base(code, name ?? code, isPrivateUse, isDeprecated)
		{
		}

		/// <summary>The same subtag under another display name</summary>
		public RegionSubtag(RegionSubtag subtag, string name) : this(subtag.Code, name, subtag.IsPrivateUse, subtag.IsDeprecated)
		{
		}
	}

	public class VariantSubtag : Subtag
	{
		public VariantSubtag(string code, string name = null, bool isPrivateUse = false, bool isDeprecated = false)
			: base(code, name ?? code, isPrivateUse, isDeprecated)
		{
		}
	}

	/// <summary>The registered subtags</summary>
	public static class StandardSubtags
	{
		public static IEnumerable<ScriptSubtag> RegisteredScripts { get; } = Pairs(
			"Arab Arabic|Armn Armenian|Beng Bengali|Copt Coptic|Cyrl Cyrillic|Deva Devanagari|Ethi Ethiopic|Geor Georgian|" +
			"Grek Greek|Gujr Gujarati|Guru Gurmukhi|Hang Hangul|Hans Han (Simplified variant)|Hant Han (Traditional variant)|" +
			"Hebr Hebrew|Jpan Japanese|Khmr Khmer|Knda Kannada|Laoo Lao|Latn Latin|Mlym Malayalam|Mong Mongolian|Mymr Myanmar|" +
			"Orya Oriya|Sinh Sinhala|Syrc Syriac|Taml Tamil|Telu Telugu|Thaa Thaana|Thai Thai|Tibt Tibetan")
			.Select(p => new ScriptSubtag(p[0], p[1])).ToList();

		public static IEnumerable<RegionSubtag> RegisteredRegions { get; } = Pairs(
			"AU Australia|BR Brazil|CA Canada|CM Cameroon|CN China|DE Germany|EG Egypt|ES Spain|ET Ethiopia|FR France|" +
			"GB United Kingdom|GH Ghana|ID Indonesia|IL Israel|IN India|KE Kenya|KR Korea, Republic of|MX Mexico|NG Nigeria|" +
			"NP Nepal|PE Peru|PG Papua New Guinea|PH Philippines|RU Russian Federation|TW Taiwan, Province of China|" +
			"TZ Tanzania, United Republic of|US United States|VN Viet Nam|ZA South Africa|419 Latin America and the Caribbean")
			.Select(p => new RegionSubtag(p[0], p[1])).ToList();

		public static IEnumerable<VariantSubtag> RegisteredVariants { get; } = Pairs(
			"1901 Traditional German orthography|1996 German orthography of 1996|fonipa International Phonetic Alphabet|" +
			"fonnapa North American Phonetic Alphabet|fonupa Uralic Phonetic Alphabet|fonxsamp X-SAMPA transcription|" +
			"pinyin Pinyin romanization|wadegile Wade-Giles romanization")
			.Select(p => new VariantSubtag(p[0], p[1])).ToList();

		private static IEnumerable<string[]> Pairs(string list)
		{
			return list.Split('|').Select(entry => entry.Split(new[] { ' ' }, 2));
		}
	}
}
