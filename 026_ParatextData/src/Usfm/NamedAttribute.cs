using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// Names of the USFM attributes the program reads by name
	/// </summary>
	public sealed class AttributeName : EnumType
	{
		public static readonly Enum<AttributeName> AlternateDescription = new Enum<AttributeName>("alt");
		public static readonly Enum<AttributeName> Source = new Enum<AttributeName>("src");
		public static readonly Enum<AttributeName> Size = new Enum<AttributeName>("size");
		public static readonly Enum<AttributeName> Location = new Enum<AttributeName>("loc");
		public static readonly Enum<AttributeName> Copyright = new Enum<AttributeName>("copy");
		public static readonly Enum<AttributeName> Reference = new Enum<AttributeName>("ref");
	}

	/// <summary>
	/// One attribute (name="value") of a USFM marker
	/// </summary>
	public sealed class NamedAttribute
	{
		private static readonly Regex attributeRegex = new Regex(@"([-\w]+)\s*=\s*""([^""]*)""", RegexOptions.Compiled);

		public NamedAttribute(string name, string value)
			: this(new Enum<AttributeName>(name), value)
		{
		}

		public NamedAttribute(Enum<AttributeName> name, string value, int offset = 0)
		{
			Name = name;
			Value = value;
			Offset = offset;
		}

		public Enum<AttributeName> Name { get; }

		public string Value { get; }

		/// <summary>Offset of the value in the attribute text (after the '|') it was read from</summary>
		public int Offset { get; }

		public override string ToString()
		{
			return Name.InternalValue + "=\"" + Value + "\"";
		}

		/// <summary>
		/// Parse the attribute text after the '|' of a marker. A value with no name belongs to the marker's default
		/// attribute. Returns null when the text is not well formed.
		/// </summary>
		internal static NamedAttribute[] Parse(string text, string defaultAttribute)
		{
			int lead = text.Length - text.TrimStart().Length;
			text = text.Trim();
			if (text.Length == 0)
				return new NamedAttribute[0];
			if (!text.Contains("="))
			{
				return string.IsNullOrEmpty(defaultAttribute) ? null :
					new[] { new NamedAttribute(new Enum<AttributeName>(defaultAttribute), text, lead) };
			}

			var result = new List<NamedAttribute>();
			int pos = 0;
			foreach (Match match in attributeRegex.Matches(text))
			{
				if (text.Substring(pos, match.Index - pos).Trim().Length > 0)
					return null;
				result.Add(new NamedAttribute(new Enum<AttributeName>(match.Groups[1].Value), match.Groups[2].Value,
					lead + match.Groups[2].Index));
				pos = match.Index + match.Length;
			}
			return text.Substring(pos).Trim().Length > 0 ? null : result.ToArray();
		}

		internal static string ToAttributeString(IEnumerable<NamedAttribute> attributes)
		{
			return string.Join(" ", attributes.Select(a => a.ToString()));
		}
	}
}
