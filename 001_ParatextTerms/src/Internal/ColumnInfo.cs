using System;
using Paratext.Data.Languages;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Identifies a column of the terms grid: its kind and, for an additional gloss column, its language.
	/// </summary>
	internal sealed class ColumnInfo : IEquatable<ColumnInfo>
	{
		public ColumnInfo(ColumnTypes columnType, LanguageId languageId = null)
		{
			ColumnType = columnType;
			LanguageId = languageId;
		}

		public ColumnTypes ColumnType { get; }

		/// <summary>The gloss language of an additional gloss column (null for the other columns)</summary>
		public LanguageId LanguageId { get; }

		public bool Equals(ColumnInfo other)
		{
			return other != null && ColumnType == other.ColumnType && Equals(LanguageId, other.LanguageId);
		}

		public override bool Equals(object obj) => Equals(obj as ColumnInfo);

		public override int GetHashCode() => (int)ColumnType ^ (LanguageId?.GetHashCode() ?? 0);
	}
}
