using System;
using Paratext.Data.Languages;

namespace Paratext.ScriptureBurrito.Metadata
{
	/// <summary>
	/// A BCP-47 language tag as Scripture Burrito metadata writes it (language fields, keys of
	/// localized texts). Tags that differ only in case are the same language.
	/// </summary>
	public sealed class LanguageCode : IEquatable<LanguageCode>
	{
		public static readonly LanguageCode English = new LanguageCode("en");

		public LanguageCode(string tag)
		{
			if (string.IsNullOrWhiteSpace(tag))
				throw new ArgumentException("A language tag is required", nameof(tag));
			BCP47Format = tag;
		}

		public string BCP47Format { get; }

		/// <summary>The tag as a project language identifier</summary>
		public LanguageId Id => LanguageId.FromEthnologueCode(BCP47Format);

		/// <summary>A tag read from JSON (keys of localized texts)</summary>
		public static implicit operator LanguageCode(string tag) => new LanguageCode(tag);

		/// <summary>The project's language identifier taken as its language tag.</summary>
		public static explicit operator LanguageCode(LanguageId languageId)
		{
			return new LanguageCode(languageId.Id);
		}

		public bool Equals(LanguageCode other)
		{
			return other != null && string.Equals(BCP47Format, other.BCP47Format, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj) => Equals(obj as LanguageCode);

		public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(BCP47Format);

		public override string ToString() => BCP47Format;
	}
}
