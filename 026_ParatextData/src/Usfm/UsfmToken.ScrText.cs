using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Paratext.Data
{
	public partial class UsfmToken
	{
		private static readonly Regex referencePunctuationRegex = new Regex(@"(?<=\d)([:.,\-\u2013])(?=\d)(?!\u200F)", RegexOptions.Compiled);

		/// <summary>
		/// Split the USFM of a book of the project into tokens
		/// </summary>
		/// <param name="include_section_heading_text">false: the text of section headings is left out (their markers stay)</param>
		public static List<UsfmToken> Tokenize(ScrText scrText, int bookNum, string usfm, bool preserveWhitespace = false,
			bool include_section_heading_text = true)
		{
			ScrStylesheet scrStylesheet = scrText.ScrStylesheet(bookNum);
			List<UsfmToken> tokens = Tokenize(scrStylesheet, usfm, preserveWhitespace);
			if (include_section_heading_text)
				return tokens;
			bool inSectionHeading = false;
			return tokens.Where(token =>
			{
				if (token.Type == UsfmTokenType.Paragraph)
					inSectionHeading = scrStylesheet.GetTag(token.Marker).TextType == ScrTextType.Section;
				else if (token.Type == UsfmTokenType.Chapter || token.Type == UsfmTokenType.Book)
					inSectionHeading = false;
				return !(inSectionHeading && token.Type == UsfmTokenType.Text);
			}).ToList();
		}

		/// <summary>
		/// Normalized USFM of a book of the project
		/// </summary>
		public static string NormalizeUsfm(ScrText scrText, int bookNum, string usfm)
		{
			return NormalizeUsfm(scrText.ScrStylesheet(bookNum), usfm, false, scrText.RightToLeft, scrText);
		}

		public static string NormalizeUsfm(ScrStylesheet scrStylesheet, string usfm, bool rightToLeft, ScrText scrText)
		{
			return NormalizeUsfm(scrStylesheet, usfm, false, rightToLeft, scrText);
		}

		/// <summary>
		/// Normalized USFM; in right-to-left text the numbers of chapters and verses keep their order.
		/// </summary>
		public static string NormalizeUsfm(ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace, bool rightToLeft,
			ScrText scrText)
		{
			List<UsfmToken> tokens = Tokenize(scrStylesheet, usfm, preserveWhitespace);
			if (rightToLeft)
			{
				foreach (UsfmToken token in tokens)
				{
					if ((token.Type == UsfmTokenType.Verse || token.Type == UsfmTokenType.Chapter) && token.HasData)
						token.Data = AddDirectionMarksAsNeeded(token.Data, true, scrText);
				}
			}
			return NormalizeTokenUsfm(tokens, scrText, false);
		}

		/// <summary>
		/// USFM of tokens of the project's text, with markers on their own lines
		/// </summary>
		/// <param name="tokens">the tokens</param>
		/// <param name="scrText">the project</param>
		/// <param name="applyScrTextChanges">bring the text to the Unicode normalization form the project uses</param>
		public static string NormalizeTokenUsfm(List<UsfmToken> tokens, ScrText scrText, bool applyScrTextChanges = true)
		{
			string result = Join(tokens, true);
			if (result.Length > 0 && !result.EndsWith("\n"))
				result += "\r\n";
			return applyScrTextChanges ? scrText.Normalize(result) : result;
		}

		/// <summary>
		/// The text in the older form of USFM that programs reading it (e.g. for printing) expect: milestones are left out,
		/// a character style keeps only the value of its default attribute (\w word|lemma\w*), and with convertFigures a
		/// figure lists its parts in order (\fig DESC|FILE|SIZE|LOC|COPY|CAPTION|REF\fig*).
		/// </summary>
		public static string ConvertToParatext7Format(ScrText scrText, int bookNum, string usfm, bool convertFigures)
		{
			ScrStylesheet scrStylesheet = scrText.ScrStylesheet(bookNum);
			List<UsfmToken> tokens = Tokenize(scrStylesheet, usfm, true);
			var result = new List<UsfmToken>();
			for (int i = 0; i < tokens.Count; i++)
			{
				UsfmToken token = tokens[i];
				if (token.Type == UsfmTokenType.Milestone || token.Type == UsfmTokenType.MilestoneEnd)
					continue;
				if (token.Type != UsfmTokenType.Attribute)
				{
					result.Add(token);
					continue;
				}
				if (convertFigures && token.Marker == "fig")
				{
					// The caption is the text before the attributes
					UsfmToken caption = result.Count > 0 && result[result.Count - 1].Type == UsfmTokenType.Text ? result[result.Count - 1] : null;
					if (caption != null)
						result.RemoveAt(result.Count - 1);
					string figure = string.Join("|", GetAttribute(token.Attributes, AttributeName.AlternateDescription),
						GetAttribute(token.Attributes, AttributeName.Source), GetAttribute(token.Attributes, AttributeName.Size),
						GetAttribute(token.Attributes, AttributeName.Location), GetAttribute(token.Attributes, AttributeName.Copyright),
						caption?.Text ?? "", GetAttribute(token.Attributes, AttributeName.Reference));
					result.Add(new UsfmToken(UsfmTokenType.Text, null, figure));
					continue;
				}
				string defaultAttribute = scrStylesheet.GetTag(token.Marker).DefaultAttribute;
				NamedAttribute value = token.Attributes?.FirstOrDefault(a => a.Name.InternalValue == defaultAttribute);
				if (value != null && result.Count > 0 && result[result.Count - 1].Type == UsfmTokenType.Text)
					result[result.Count - 1] = new UsfmToken(UsfmTokenType.Text, null, result[result.Count - 1].Text + "|" + value.Value);
			}
			return Join(result, false);
		}

		/// <summary>
		/// In right-to-left text, add a right-to-left mark after the punctuation between the numbers of a reference or
		/// range (3:16, 1-2), so they show in their order.
		/// </summary>
		public static string AddDirectionMarksAsNeeded(string text, bool rightToLeft, ScrText scrText)
		{
			if (!rightToLeft || string.IsNullOrEmpty(text))
				return text;
			return referencePunctuationRegex.Replace(text, "$1\u200F");
		}
	}
}
