// Stand-in for the outside writing-system library: the parts of a writing system (font, collation, character sets,
// matched pairs, quotation marks, known keyboards).
using System;
using System.Collections.ObjectModel;
using SIL.Keyboarding;

namespace SIL.WritingSystems
{
	public class FontDefinition
	{
		public FontDefinition(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		/// <summary>Font feature settings, e.g. "smcp=1"</summary>
		public string Features { get; set; }

		/// <summary>Language the font renders as (an HTML language code)</summary>
		public string Language { get; set; }
	}

	/// <summary>A sort order of one type (e.g. "standard")</summary>
	public abstract class CollationDefinition
	{
		protected CollationDefinition(string type)
		{
			Type = type;
		}

		public string Type { get; }
	}

	/// <summary>A sort order given as ICU tailoring rules</summary>
	public class IcuRulesCollationDefinition : CollationDefinition
	{
		public IcuRulesCollationDefinition(string type) : base(type)
		{
		}

		public string IcuRules { get; set; } = "";
	}

	/// <summary>A sort order given as simple rules: one sort group a line, characters of equal rank separated by '/'</summary>
	public class SimpleRulesCollationDefinition : CollationDefinition
	{
		public SimpleRulesCollationDefinition(string type) : base(type)
		{
		}

		public string SimpleRules { get; set; } = "";
	}

	/// <summary>A named set of characters (e.g. "main", "punctuation")</summary>
	public class CharacterSetDefinition
	{
		public CharacterSetDefinition(string type)
		{
			Type = type;
		}

		public string Type { get; }

		public Collection<string> Characters { get; } = new Collection<string>();
	}

	/// <summary>The character sets of a writing system, looked up by type</summary>
	public class CharacterSetCollection : KeyedCollection<string, CharacterSetDefinition>
	{
		protected override string GetKeyForItem(CharacterSetDefinition item) => item.Type;
	}

	/// <summary>The keyboards known to be used with a writing system, looked up by keyboard id</summary>
	public class KeyboardDefinitionCollection : KeyedCollection<string, IKeyboardDefinition>
	{
		protected override string GetKeyForItem(IKeyboardDefinition item) => item.Id;
	}

	/// <summary>A pair of punctuation marks that open and close (e.g. parentheses)</summary>
	public class MatchedPair
	{
		public MatchedPair(string open, string close, bool paragraphClose)
		{
			Open = open;
			Close = close;
			ParagraphClose = paragraphClose;
		}

		public string Open { get; }
		public string Close { get; }

		/// <summary>True if the end of a paragraph closes the pair</summary>
		public bool ParagraphClose { get; }
	}

	public enum QuotationMarkingSystemType
	{
		Normal,
		Narrative
	}

	/// <summary>Which quotation levels are marked again at the start of a paragraph that continues a quotation</summary>
	public enum QuotationParagraphContinueType
	{
		None,
		All
	}

	/// <summary>The marks of one quotation level</summary>
	public class QuotationMark
	{
		public QuotationMark(string open, string close, string continuer, int level, QuotationMarkingSystemType type)
		{
			if (level < 1)
				throw new ArgumentOutOfRangeException(nameof(level));
			Open = open ?? "";
			Close = close ?? "";
			Continue = continuer ?? "";
			Level = level;
			Type = type;
		}

		public string Open { get; }
		public string Close { get; }
		public string Continue { get; }
		public int Level { get; }
		public QuotationMarkingSystemType Type { get; }
	}
}
