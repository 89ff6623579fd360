using System;

namespace Paratext.Data.Languages
{
	/// <summary>
	/// Identifier of a language: a language tag of the form "code[-Script][-REGION][-variant...]", where code is an
	/// ISO 639 (Ethnologue) code.
	/// </summary>
	public sealed class LanguageId : IEquatable<LanguageId>
	{
		private LanguageId(string id)
		{
			Id = id;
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
