using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Paratext.Data
{
	/// <summary>
	/// The markers of a style sheet file (usfm.sty and the like), with an optional second file whose entries add to or
	/// change those of the first (a project's custom.sty).
	/// </summary>
	public class ScrStylesheet
	{
		private readonly List<ScrTag> tags = new List<ScrTag>();
		private readonly Dictionary<string, int> tagIndexes = new Dictionary<string, int>();
		private readonly Dictionary<string, ScrTag> unknownTags = new Dictionary<string, ScrTag>();

		/// <summary>Paragraph styles that go on with the paragraph before them (further lines of poetry or a list)</summary>
		public static readonly Regex followOnParagraphStylesRegex = new Regex(@"^(q\d*|qm\d*|li\d*|lim\d*|ph\d*|pi\d*|nb|b)$", RegexOptions.Compiled);

		private static readonly Regex rangeMarkerRegex = new Regex(@"^(.*?)(\d+)(-\d+)?$", RegexOptions.Compiled);

		public ScrStylesheet(string fileName)
			: this(fileName, null)
		{
		}

		public ScrStylesheet(string fileName, string alternateFileName)
		{
			Name = Path.GetFileName(fileName);
			FileName = fileName;
			MainStylesheetErrors = NullIfNone(Load(fileName));
			AltStylesheetErrors = alternateFileName != null && File.Exists(alternateFileName) ? NullIfNone(Load(alternateFileName)) : null;
		}

		private static List<string> NullIfNone(List<string> errors) => errors.Count > 0 ? errors : null;

		/// <summary>File name of the main style sheet</summary>
		public string Name { get; }

		public string FileName { get; }

		/// <summary>Lines of the main style sheet that could not be read ("line N: ..."); null when there are none</summary>
		public List<string> MainStylesheetErrors { get; }

		/// <summary>Lines of the alternate style sheet that could not be read; null when there are none</summary>
		public List<string> AltStylesheetErrors { get; }

		public IEnumerable<ScrTag> Tags => tags;

		public int TagCount => tags.Count;

		/// <summary>The tag at an index of Tags</summary>
		public ScrTag this[int index] => tags[index];

		/// <summary>
		/// The marker of a table cell spanning columns, e.g. "tc1" over 3 columns is "tc1-3".
		/// </summary>
		public static string RangeMarker(string baseMarker, string colspan)
		{
			if (!int.TryParse(colspan, out int span) || span <= 1)
				return baseMarker;
			Match match = rangeMarkerRegex.Match(baseMarker);
			if (!match.Success)
				return baseMarker;
			int start = int.Parse(match.Groups[2].Value);
			return match.Groups[1].Value + start + "-" + (start + span - 1);
		}

		/// <summary>
		/// Index of the marker in Tags, or -1
		/// </summary>
		public int GetTagIndex(string marker)
		{
			return marker != null && tagIndexes.TryGetValue(marker, out int index) ? index : -1;
		}

		/// <summary>
		/// The tag of a marker ("+" of a nested marker, a column range and a "*" of an end marker are allowed). A marker
		/// the style sheet does not hold gets a tag of style type Unknown.
		/// </summary>
		public ScrTag GetTag(string marker)
		{
			marker = marker ?? "";
			if (marker.StartsWith("+"))
				marker = marker.Substring(1);
			if (tagIndexes.TryGetValue(marker, out int index))
				return tags[index];

			if (marker.EndsWith("*"))
			{
				ScrTag owner = tags.FirstOrDefault(t => t.Endmarker == marker);
				if (owner != null)
					return owner;
			}

			Match match = rangeMarkerRegex.Match(marker);
			if (match.Success && match.Groups[3].Success &&
				tagIndexes.TryGetValue(match.Groups[1].Value + match.Groups[2].Value, out index))
				return tags[index];

			lock (unknownTags)
			{
				if (!unknownTags.TryGetValue(marker, out ScrTag unknown))
				{
					unknown = new ScrTag(marker) { StyleType = ScrStyleType.Unknown };
					unknownTags[marker] = unknown;
				}
				return unknown;
			}
		}

		/// <summary>
		/// Whether the style sheet holds the marker
		/// </summary>
		public bool HasTag(string marker)
		{
			return GetTag(marker).StyleType != ScrStyleType.Unknown;
		}

		/// <summary>
		/// The style of character styles nested in one another ("xt", "nd"): a character style named by joining their
		/// markers with 'X' ("xtXnd"), with the formatting of the outer style and what the inner ones change.
		/// </summary>
		public ScrTag NestedStyle(string[] markers)
		{
			string name = string.Join("X", markers);
			var nested = new ScrTag(name)
			{
				Endmarker = name + "*",
				StyleType = ScrStyleType.Character,
				Name = name + " - " + string.Join(" + ", markers)
			};
			foreach (string marker in markers)
			{
				ScrTag tag = GetTag(marker);
				nested.TextType = tag.TextType;
				nested.TextProperties |= tag.TextProperties;
				nested.RawFontname = tag.RawFontname ?? nested.RawFontname;
				nested.RawFontSize = tag.RawFontSize ?? nested.RawFontSize;
				nested.RawBold = tag.RawBold ?? nested.RawBold;
				nested.RawItalic = tag.RawItalic ?? nested.RawItalic;
				nested.RawUnderline = tag.RawUnderline ?? nested.RawUnderline;
				nested.RawSuperscript = tag.RawSuperscript ?? nested.RawSuperscript;
				nested.RawSubscript = tag.RawSubscript ?? nested.RawSubscript;
				nested.RawSmallCaps = tag.RawSmallCaps ?? nested.RawSmallCaps;
				nested.RawColor = tag.RawColor ?? nested.RawColor;
			}
			return nested;
		}

		private List<string> Load(string fileName)
		{
			var errors = new List<string>();
			if (!File.Exists(fileName))
			{
				errors.Add(fileName + ": file not found");
				return errors;
			}

			ScrTag current = null;
			int lineNumber = 0;
			foreach (string rawLine in File.ReadAllLines(fileName))
			{
				lineNumber++;
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (!line.StartsWith("\\"))
				{
					errors.Add($"{Path.GetFileName(fileName)} line {lineNumber}: {line}");
					continue;
				}

				int space = line.IndexOfAny(new[] { ' ', '\t' });
				string key = space < 0 ? line.Substring(1) : line.Substring(1, space - 1);
				string value = space < 0 ? "" : line.Substring(space + 1).Trim();
				int comment = value.IndexOf('#');
				if (comment >= 0)
					value = value.Substring(0, comment).Trim();

				if (key.Equals("Marker", StringComparison.OrdinalIgnoreCase))
				{
					if (value.Length == 0)
					{
						errors.Add($"{Path.GetFileName(fileName)} line {lineNumber}: empty marker");
						current = null;
						continue;
					}
					// An entry of an alternate style sheet changes the properties it names of an existing one
					if (tagIndexes.TryGetValue(value, out int index))
						current = tags[index];
					else
					{
						current = new ScrTag(value);
						tagIndexes[value] = tags.Count;
						tags.Add(current);
					}
					continue;
				}

				if (current == null || !current.SetProperty(key, value))
					errors.Add($"{Path.GetFileName(fileName)} line {lineNumber}: {line}");
			}

			// A marker with an end marker and no style type is a character style
			foreach (ScrTag tag in tags)
			{
				if (tag.StyleType == ScrStyleType.Unknown && tag.Endmarker.Length > 0)
					tag.StyleType = ScrStyleType.Character;
			}
			return errors;
		}
	}
}
