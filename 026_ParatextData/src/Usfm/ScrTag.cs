using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Paratext.Data
{
	/// <summary>
	/// Kind of a marker of the style sheet (\StyleType)
	/// </summary>
	public enum ScrStyleType
	{
		Unknown,
		Character,
		Note,
		Paragraph,
		/// <summary>A paragraph (of printed text, a heading or verse text)</summary>
		Publishable = Paragraph,
		EndMarker,
		Milestone,
		/// <summary>A character style of a word list (glossary, index)</summary>
		WordList,
		/// <summary>Kinds the stylesheet export leaves out; no style sheet read here gives them</summary>
		CHAPTER,
		HIDDEN,
		scCharacterStyle = Character,
		scParagraphStyle = Paragraph
	}

	/// <summary>
	/// Properties of the text of a marker (\TextProperties), named as written in a style sheet
	/// </summary>
	[Flags]
	public enum ScrTextProperties
	{
		None = 0,
		paragraph = 1 << 0,
		publishable = 1 << 1,
		vernacular = 1 << 2,
		poetic = 1 << 3,
		level_1 = 1 << 4,
		level_2 = 1 << 5,
		level_3 = 1 << 6,
		level_4 = 1 << 7,
		level_5 = 1 << 8,
		chapter = 1 << 9,
		verse = 1 << 10,
		note = 1 << 11,
		crossreference = 1 << 12,
		nonpublishable = 1 << 13,
		nonvernacular = 1 << 14,
		book = 1 << 15,
		nonscripture = 1 << 16,
		sidebar = 1 << 17,
		/// <summary>The text is kept on one line</summary>
		unbreakable = 1 << 18,
		PUBLISHABLE = publishable,
		NO_BREAK = unbreakable
	}

	/// <summary>
	/// Alignment of a paragraph (\Justification)
	/// </summary>
	public enum ScrJustificationType
	{
		Left,
		Center,
		Right,
		Both,
		Justified = Both,
		scjLeft = Left,
		scjCenter = Center,
		scjRight = Right,
		scjBoth = Both,
		JUSTIFY_LEFT = Left,
		JUSTIFY_CENTER = Center,
		JUSTIFY_RIGHT = Right,
		JUSTIFY_BLOCK = Both
	}

	/// <summary>
	/// Text colour of a marker, as a style sheet gives it (a number 0xBBGGRR or #RRGGBB)
	/// </summary>
	public struct ScrTagColor
	{
		public ScrTagColor(int argb)
		{
			ARGB = argb;
		}

		public int ARGB { get; }
		public byte R => (byte)(ARGB >> 16);
		public byte G => (byte)(ARGB >> 8);
		public byte B => (byte)ARGB;

		public Color ToColor()
		{
			return Color.FromArgb(255, R, G, B);
		}
	}

	/// <summary>
	/// One marker of a style sheet with its properties
	/// </summary>
	public class ScrTag
	{
		private string occursUnder = "";

		public ScrTag()
			: this("")
		{
		}

		public ScrTag(string marker)
		{
			Marker = marker;
			Name = marker;
		}

		public string Marker { get; set; }
		public string Endmarker { get; set; } = "";
		public string Name { get; set; }
		public string Description { get; set; } = "";
		public string LocalizedName => Name;
		public ScrStyleType StyleType { get; set; }
		public ScrTextProperties TextProperties { get; set; }
		public int Rank { get; set; }
		public string XMLTag { get; set; } = "";
		public string Encoding { get; set; } = "";
		public bool NotRepeatable { get; set; }

		/// <summary>Markers this marker may occur under, separated by spaces</summary>
		public string OccursUnder
		{
			get => occursUnder;
			set => occursUnder = value ?? "";
		}

		public List<string> OccursUnderList =>
			occursUnder.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

		/// <summary>Names of the attributes (USFM 3) this marker takes; optional ones start with '?'</summary>
		public string[] Attributes { get; set; }

		/// <summary>The attribute a value without a name belongs to (the only required one; with none required, the first)</summary>
		public string DefaultAttribute
		{
			get
			{
				if (Attributes == null)
					return "";
				string[] required = Attributes.Where(a => !a.StartsWith("?")).ToArray();
				return required.Length == 1 ? required[0] : Attributes.Length > 0 && required.Length == 0 ? Attributes[0].TrimStart('?') : "";
			}
		}

		// Formatting as the style sheet gives it: null where it gives nothing
		public string RawFontname { get; set; }
		public int? RawFontSize { get; set; }
		public bool? RawBold { get; set; }
		public bool? RawItalic { get; set; }
		public bool? RawUnderline { get; set; }
		public bool? RawSuperscript { get; set; }
		public bool? RawSubscript { get; set; }
		public bool? RawSmallCaps { get; set; }
		/// <summary>The colour as written in the style sheet (0xBBGGRR), or null when it gives none</summary>
		public int? RawColor { get; set; }
		public ScrJustificationType? RawJustificationType { get; set; }
		public int? RawSpaceBefore { get; set; }
		public int? RawSpaceAfter { get; set; }
		public int? RawLeftMargin { get; set; }
		public int? RawRightMargin { get; set; }
		public int? RawFirstLineIndent { get; set; }
		public int? RawLineSpacing { get; set; }
		public ScrTextType? RawTextType { get; set; }

		public ScrTextType TextType
		{
			get => RawTextType ?? ScrTextType.Other;
			set => RawTextType = value;
		}

		public string Fontname { get => RawFontname ?? ""; set => RawFontname = value; }
		public int FontSize { get => RawFontSize ?? 12; set => RawFontSize = value; }
		public bool Bold { get => RawBold ?? false; set => RawBold = value; }
		public bool Italic { get => RawItalic ?? false; set => RawItalic = value; }
		public bool Underline { get => RawUnderline ?? false; set => RawUnderline = value; }
		public bool Superscript { get => RawSuperscript ?? false; set => RawSuperscript = value; }
		public bool Subscript { get => RawSubscript ?? false; set => RawSubscript = value; }
		public bool SmallCaps { get => RawSmallCaps ?? false; set => RawSmallCaps = value; }
		public bool Regular { get; set; }

		public ScrTagColor Color
		{
			get
			{
				// A style sheet colour is 0xBBGGRR
				int bgr = RawColor ?? 0;
				return new ScrTagColor(((bgr & 0xFF) << 16) | (bgr & 0xFF00) | ((bgr >> 16) & 0xFF));
			}
		}

		public ScrJustificationType JustificationType { get => RawJustificationType ?? ScrJustificationType.Left; set => RawJustificationType = value; }
		/// <summary>Space before and after the paragraph, in points</summary>
		public int SpaceBefore { get => RawSpaceBefore ?? 0; set => RawSpaceBefore = value; }
		public int SpaceAfter { get => RawSpaceAfter ?? 0; set => RawSpaceAfter = value; }
		/// <summary>Margins and indent, in thousandths of an inch</summary>
		public int LeftMargin { get => RawLeftMargin ?? 0; set => RawLeftMargin = value; }
		public int RightMargin { get => RawRightMargin ?? 0; set => RawRightMargin = value; }
		public int FirstLineIndent { get => RawFirstLineIndent ?? 0; set => RawFirstLineIndent = value; }
		/// <summary>0 single, 1 one and a half, 2 double</summary>
		public int LineSpacing { get => RawLineSpacing ?? 0; set => RawLineSpacing = value; }

		/// <summary>Whether the marker is one of the basic ones of scripture text (shown first in marker lists): printed text
		/// of titles, headings, verses and notes</summary>
		public bool IsBasic => (TextProperties & ScrTextProperties.publishable) != 0 && TextType != ScrTextType.Other;

		/// <summary>
		/// Set one property from a line of a style sheet (\Key value). Returns false when the key or value is not understood.
		/// </summary>
		internal bool SetProperty(string key, string value)
		{
			switch (key.ToLowerInvariant())
			{
				case "name": Name = value; return true;
				case "description": Description = value; return true;
				case "endmarker": Endmarker = value; return true;
				case "occursunder": OccursUnder = value; return true;
				case "rank": return TryPoints(value, v => Rank = v);
				case "xmltag": XMLTag = value; return true;
				case "encoding": Encoding = value; return true;
				case "notrepeatable": NotRepeatable = true; return true;
				case "attributes":
					Attributes = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					return true;
				case "styletype":
					switch (value.ToLowerInvariant())
					{
						case "paragraph": StyleType = ScrStyleType.Paragraph; return true;
						case "character": StyleType = ScrStyleType.Character; return true;
						case "note": StyleType = ScrStyleType.Note; return true;
						case "milestone": StyleType = ScrStyleType.Milestone; return true;
						default: return false;
					}
				case "texttype":
					if (value.Equals("NoteText", StringComparison.OrdinalIgnoreCase))
					{
						TextType = ScrTextType.NoteText;
						return true;
					}
					if (!Enum.TryParse(value, true, out ScrTextType textType))
						return false;
					TextType = textType;
					return true;
				case "textproperties":
					ScrTextProperties props = ScrTextProperties.None;
					foreach (string word in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (!Enum.TryParse(word, true, out ScrTextProperties prop))
							return false;
						props |= prop;
					}
					TextProperties = props;
					return true;
				case "fontname": Fontname = value; return true;
				case "fontsize": return TryPoints(value, v => FontSize = v);
				case "bold": Bold = value != "-"; return true;
				case "italic": Italic = value != "-"; return true;
				case "underline": Underline = value != "-"; return true;
				case "superscript": Superscript = value != "-"; return true;
				case "subscript": Subscript = value != "-"; return true;
				case "smallcaps": SmallCaps = value != "-"; return true;
				case "regular":
					Regular = true;
					Bold = Italic = Superscript = false;
					return true;
				case "color":
					if (value.StartsWith("#"))
					{
						// #RRGGBB
						if (!int.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb))
							return false;
						RawColor = ((rgb & 0xFF) << 16) | (rgb & 0xFF00) | ((rgb >> 16) & 0xFF);
						return true;
					}
					if (!int.TryParse(value, out int bgr))
						return false;
					RawColor = bgr;
					return true;
				case "justification":
					if (value.Equals("Centre", StringComparison.OrdinalIgnoreCase))
						value = "Center";
					if (!Enum.TryParse(value, true, out ScrJustificationType just))
						return false;
					JustificationType = just;
					return true;
				case "spacebefore": return TryPoints(value, v => SpaceBefore = v);
				case "spaceafter": return TryPoints(value, v => SpaceAfter = v);
				case "leftmargin": return TryInches(value, v => LeftMargin = v);
				case "rightmargin": return TryInches(value, v => RightMargin = v);
				case "firstlineindent": return TryInches(value, v => FirstLineIndent = v);
				case "linespacing": return TryPoints(value, v => LineSpacing = v);
				default: return false;
			}
		}

		/// <summary>A whole number (points, a rank)</summary>
		private static bool TryPoints(string value, Action<int> set)
		{
			if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
				return false;
			set(v);
			return true;
		}

		private static bool TryInches(string value, Action<int> set)
		{
			if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
				return false;
			set((int)Math.Round(v * 1000));
			return true;
		}

		/// <summary>The first name an enum value is declared with (some values have a second name callers use)</summary>
		private static string DeclaredName<T>(T value) where T : struct
		{
			return typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
				.First(f => f.GetValue(null).Equals(value)).Name;
		}

		/// <summary>
		/// The entry of the marker as a style sheet writes it
		/// </summary>
		public string AsString()
		{
			var lines = new List<string> { "\\Marker " + Marker, "\\Name " + Name };
			if (Endmarker.Length > 0)
				lines.Add("\\Endmarker " + Endmarker);
			if (OccursUnder.Length > 0)
				lines.Add("\\OccursUnder " + OccursUnder);
			if (StyleType != ScrStyleType.Unknown)
				lines.Add("\\StyleType " + DeclaredName(StyleType));
			lines.Add("\\TextType " + DeclaredName(TextType));
			if (TextProperties != ScrTextProperties.None)
				lines.Add("\\TextProperties " + TextProperties.ToString().Replace(",", ""));
			if (RawFontname != null)
				lines.Add("\\Fontname " + RawFontname);
			if (RawFontSize != null)
				lines.Add("\\FontSize " + RawFontSize);
			if (RawBold == true)
				lines.Add("\\Bold");
			if (RawItalic == true)
				lines.Add("\\Italic");
			if (RawUnderline == true)
				lines.Add("\\Underline");
			if (RawSuperscript == true)
				lines.Add("\\Superscript");
			if (RawSubscript == true)
				lines.Add("\\Subscript");
			if (RawSmallCaps == true)
				lines.Add("\\Smallcaps");
			if (RawColor != null)
				lines.Add("\\Color " + RawColor);
			return string.Join("\r\n", lines);
		}

		public override string ToString()
		{
			return Marker;
		}
	}
}
