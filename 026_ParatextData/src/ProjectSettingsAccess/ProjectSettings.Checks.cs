using System;
using Paratext.Data.Checking;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// The settings of the number, character and punctuation checks of a project.
	/// </summary>
	public partial class ProjectSettings
	{
		#region Numbers
		/// <summary>Where numbers may have spaces</summary>
		public NumberSpacingType NumberSpacing
		{
			get { return Enum.TryParse(GetSetting("NumberSpacing", ""), out NumberSpacingType result) ? result : NumberSpacingType.OptionalSpaces; }
			set { SetSetting("NumberSpacing", value.ToString()); }
		}

		/// <summary>How ordinal numbers are written</summary>
		public NumberOrdinalType NumberOrdinalType
		{
			get { return Enum.TryParse(GetSetting("NumberOrdinalType", ""), out NumberOrdinalType result) ? result : NumberOrdinalType.None; }
			set { SetSetting("NumberOrdinalType", value.ToString()); }
		}

		/// <summary>The endings (or beginnings) of ordinal numbers, space separated</summary>
		public string NumberOrdinals
		{
			get { return GetSetting("NumberOrdinals", ""); }
			set { SetSetting("NumberOrdinals", value); }
		}

		public char NumberDecimalPoint
		{
			get { return FirstChar(GetSetting("NumberDecimalPoint", "."), '.'); }
			set { SetSetting("NumberDecimalPoint", value.ToString()); }
		}

		/// <summary>The thousands separator ('~' stands for a non-breaking space); empty when numbers have none</summary>
		public string NumberThousandsSeparator
		{
			get { return GetSetting("NumberThousandsSeparator", ","); }
			set { SetSetting("NumberThousandsSeparator", value); }
		}

		/// <summary>Punctuation that may come before a number, space separated</summary>
		public string NumberInitialPunctuation
		{
			get { return GetSetting("NumberInitialPunctuation", "( ["); }
			set { SetSetting("NumberInitialPunctuation", value); }
		}

		/// <summary>Punctuation that may stand between the digits of a number, space separated</summary>
		public string NumberMedialPunctuation
		{
			get { return GetSetting("NumberMedialPunctuation", ""); }
			set { SetSetting("NumberMedialPunctuation", value); }
		}

		/// <summary>Punctuation that may come after a number, space separated</summary>
		public string NumberFinalPunctuation
		{
			get { return GetSetting("NumberFinalPunctuation", ". , ; : ! ? ) ]"); }
			set { SetSetting("NumberFinalPunctuation", value); }
		}

		/// <summary>The space character a number must have before it (empty: any space)</summary>
		public string NumberSpaceBeforeChar
		{
			get { return GetSetting("NumberSpaceBeforeChar", ""); }
			set { SetSetting("NumberSpaceBeforeChar", value); }
		}

		/// <summary>The space character a number must have after it (empty: any space)</summary>
		public string NumberSpaceAfterChar
		{
			get { return GetSetting("NumberSpaceAfterChar", ""); }
			set { SetSetting("NumberSpaceAfterChar", value); }
		}

		/// <summary>Digits are grouped by two after the first three (12,34,567)</summary>
		public bool HindiUrduNumberGrouping
		{
			get { return GetFlag("HindiUrduNumberGrouping", false); }
			set { SetFlag("HindiUrduNumberGrouping", value); }
		}

		/// <summary>Whether a number stands apart from the text before it (a space comes before it)</summary>
		public static bool IsSpaceRequiredBeforeNumber(NumberSpacingType spacing)
		{
			return spacing != NumberSpacingType.SpaceAfter && spacing != NumberSpacingType.NoSpace;
		}

		/// <summary>Whether a number stands apart from the text after it (a space comes after it)</summary>
		public static bool IsSpaceRequiredAfterNumber(NumberSpacingType spacing)
		{
			return spacing != NumberSpacingType.SpaceBefore && spacing != NumberSpacingType.NoSpace;
		}

		private static char FirstChar(string value, char defaultValue)
		{
			return string.IsNullOrEmpty(value) ? defaultValue : value[0];
		}
		#endregion

		#region Characters and punctuation
		/// <summary>The valid and invalid characters of the project are its own (not taken from its language); null when not chosen</summary>
		public bool? CharacterCheckSetSeparately
		{
			get { return GetOptionalFlag("CharacterCheckSetSeparately"); }
			set { SetOptionalFlag("CharacterCheckSetSeparately", value); }
		}

		/// <summary>The valid and invalid punctuation of the project are its own (not taken from its language); null when not chosen</summary>
		public bool? PunctuationCheckSetSeparately
		{
			get { return GetOptionalFlag("PunctuationCheckSetSeparately"); }
			set { SetOptionalFlag("PunctuationCheckSetSeparately", value); }
		}

		/// <summary>The punctuation check shows the spaces between adjacent quotation marks</summary>
		public bool PunctuationShowWhitespaceBetweenQuotes
		{
			get { return GetFlag("PunctuationShowWhitespaceBetweenQuotes", false); }
			set { SetFlag("PunctuationShowWhitespaceBetweenQuotes", value); }
		}

		private bool? GetOptionalFlag(string key)
		{
			string value = GetSetting(key, null, true);
			return value == null ? (bool?)null : value == "T" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		private void SetOptionalFlag(string key, bool? value)
		{
			SetSetting(key, value == null ? null : value.Value ? "T" : "F");
		}
		#endregion
	}
}
