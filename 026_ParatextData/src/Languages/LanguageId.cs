using System;
using System.Collections.Generic;
using System.Linq;
using SIL.WritingSystems;

namespace Paratext.Data.Languages
{
	/// <summary>
	/// Identifier of a language: a language tag of the form "code[-Script][-REGION][-variant...]", where code is an
	/// ISO 639 (Ethnologue) code.
	/// </summary>
	public sealed class LanguageId : IEquatable<LanguageId>
	{
		/// <summary>The id of a tag as stored (e.g. in a mapping file).</summary>
		public LanguageId(string id)
		{
			Id = id;
		}

		/// <summary>
		/// The id of a code and the script, region and variant chosen by their registered names (or codes); with
		/// allowTypedCodes a part that is no registered subtag is taken as a code the user typed, else it is left out.
		/// </summary>
		public LanguageId(string code, string script, string region = "", string variant = "", bool allowTypedCodes = false)
			: this(string.Join("-", new[] { code, SubtagCode(StandardSubtags.RegisteredScripts, script, allowTypedCodes),
				SubtagCode(StandardSubtags.RegisteredRegions, region, allowTypedCodes),
				SubtagCode(StandardSubtags.RegisteredVariants, variant, allowTypedCodes) }.Where(p => !string.IsNullOrEmpty(p))))
		{
		}

		private static string SubtagCode(IEnumerable<Subtag> subtags, string text, bool allowTypedCodes)
		{
			// A name may be shown shortened to its part before the comma ("Taiwan" for "Taiwan, Province of China").
			Subtag subtag = subtags.FirstOrDefault(s => text == s.Name || text == s.Code || s.Name.StartsWith(text + ","));
			return subtag?.Code ?? (allowTypedCodes ? text : "");
		}

		/// <summary>The full tag.</summary>
		public string Id { get; }

		/// <summary>The language code (first part of the tag).</summary>
		public string Code
		{
			get { return Parts[0]; }
		}

		/// <summary>The ISO 639-3 code (the language code when it has three letters, else empty).</summary>
		public string Iso6393Code
		{
			get { return Code.Length == 3 ? Code : ""; }
		}

		/// <summary>The English name of the language (the code when the language is not known).</summary>
		public string Iso639Name
		{
			get { return LanguageIdHelper.FindLanguage(Code)?.EnglishName ?? Code; }
		}

		/// <summary>The script part of the tag (four letters), or empty.</summary>
		public string Script
		{
			get
			{
				for (int i = 1; i < Parts.Length; i++)
				{
					if (Parts[i].Length == 4 && char.IsLetter(Parts[i][0]))
						return Parts[i];
				}
				return "";
			}
		}

		/// <summary>The region part of the tag (two letters or three digits after the code and script), or empty.</summary>
		public string Region
		{
			get
			{
				return Parts.Skip(1).Take(2).FirstOrDefault(p => p.Length == 2 && char.IsLetter(p[0]) ||
					p.Length == 3 && char.IsDigit(p[0])) ?? "";
			}
		}

		/// <summary>The variant parts of the tag (those after the code, script and region), or empty.</summary>
		public string Variant
		{
			get { return string.Join("-", Parts.Skip(1 + (Script == "" ? 0 : 1) + (Region == "" ? 0 : 1))); }
		}

		/// <summary>True when the tag is well formed: a language code of two or three letters, then parts of one to eight
		/// letters or digits.</summary>
		public bool IsValid
		{
			get
			{
				return Code.Length >= 2 && Code.Length <= 3 && Code.All(char.IsLetter) &&
					Parts.All(p => p.Length >= 1 && p.Length <= 8 && p.All(char.IsLetterOrDigit));
			}
		}

		/// <summary>
		/// The id of the kind this version writes for an id an earlier version (7) stored: parts joined by "-" (not
		/// "_"), cased as language tags are written (code lower case, script title case, region upper case).
		/// </summary>
		public static LanguageId ConvertParatext7Id(LanguageId id)
		{
			if (id == null)
				return null;
			string[] parts = id.Id.Trim().Split('-', '_');
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				if (i == 0 || part.Length > 4 || part.Length == 3 && char.IsLetter(part[0]))
					parts[i] = part.ToLowerInvariant();
				else if (part.Length == 4 && char.IsLetter(part[0]))
					parts[i] = char.ToUpperInvariant(part[0]) + part.Substring(1).ToLowerInvariant();
				else if (part.Length == 2 || part.Length == 3)
					parts[i] = part.ToUpperInvariant();
			}
			return new LanguageId(string.Join("-", parts));
		}

		/// <summary>The tag as shown to the user.</summary>
		public string DisplayId
		{
			get { return Id; }
		}

		private string[] Parts
		{
			get { return Id.Split('-', '_'); }
		}

		/// <summary>The id for a code or tag; null for null or an empty string.</summary>
		public static LanguageId FromEthnologueCode(string code)
		{
			if (string.IsNullOrWhiteSpace(code))
				return null;
			return new LanguageId(code.Trim().Replace('_', '-'));
		}

		public bool Equals(LanguageId other)
		{
			return other != null && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as LanguageId);
		}

		public override int GetHashCode()
		{
			return Id.ToLowerInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return Id;
		}
	}
}
