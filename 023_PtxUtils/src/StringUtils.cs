using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnicodeHelper;

namespace PtxUtils
{
	/// <summary>
	/// String helpers used throughout the program: searching, escaping, normalizing spaces and direction marks,
	/// vernacular digits, hashing and simple encryption.
	/// </summary>
	public static class StringUtils
	{
		public const string Crlf = "\r\n";
		public const string Lf = "\n";
		public const char leftToRightMark = '\u200E';
		public const char rightToLeftMark = '\u200F';

		/// <summary>Formats for <see cref="ToHexString"/>.</summary>
		public enum HexStringFormat
		{
			/// <summary>"U+0041 U+0042"</summary>
			StandardHexFormat,
			/// <summary>Each character followed by its code: "A (U+0041) B (U+0042)"</summary>
			DisplayCharacter,
		}

		private static readonly char[] directionMarks = { leftToRightMark, rightToLeftMark, '\u061C' };

		#region Searching
		public static bool Contains(string str, char c)
		{
			return str != null && str.IndexOf(c) >= 0;
		}

		public static bool StartsWith(this string str, char c)
		{
			return !string.IsNullOrEmpty(str) && str[0] == c;
		}

		public static bool EndsWith(this string str, char c)
		{
			return !string.IsNullOrEmpty(str) && str[str.Length - 1] == c;
		}

		/// <summary>Whether two strings are the same where any whitespace stands for any other (";\u00A0" and "; ").</summary>
		public static bool SameIgnoringTypesOfWhitespace(this string str, string other)
		{
			return str.Length == other.Length &&
				str.Zip(other, (a, b) => a == b || (char.IsWhiteSpace(a) && char.IsWhiteSpace(b))).All(same => same);
		}

		/// <summary>Ordinal IndexOf in a StringBuilder (-1 when not found).</summary>
		public static int IndexOf(this StringBuilder sb, string value, int startIndex = 0)
		{
			for (int i = Math.Max(startIndex, 0); i <= sb.Length - value.Length; i++)
			{
				if (BuilderMatchesTextAtOffset(sb, i, value))
					return i;
			}
			return -1;
		}

		/// <summary>True when the text stands in the StringBuilder at offset.</summary>
		public static bool BuilderMatchesTextAtOffset(this StringBuilder sb, int offset, string text)
		{
			if (offset < 0 || offset + text.Length > sb.Length)
				return false;
			for (int i = 0; i < text.Length; i++)
			{
				if (sb[offset + i] != text[i])
					return false;
			}
			return true;
		}

		/// <summary>Ordinal IndexOf (faster than the culture-aware default).</summary>
		public static int FastIndexOf(string str, string value)
		{
			return str.IndexOf(value, StringComparison.Ordinal);
		}

		/// <summary>
		/// Finds value in the text from startIndex, letting direction marks in the text fall anywhere in the match.
		/// Returns the index of the match (-1 if none) and its length in the text.
		/// </summary>
		public static int IndexOfIgnoringDirectionMarks(this StringBuilder text, string value, int startIndex, out int matchLength)
		{
			return IndexOfIgnoringDirectionMarks(text, value, startIndex, null, out matchLength);
		}

		/// <summary>
		/// As above; the search also gives up at the first of the stopChars (when given) after startIndex, so a
		/// match never reaches past one.
		/// </summary>
		public static int IndexOfIgnoringDirectionMarks(this StringBuilder text, string value, int startIndex, char[] stopChars,
			out int matchLength)
		{
			matchLength = 0;
			string target = RemoveDirectionMarkers(value);
			int limit = text.Length;
			if (stopChars != null)
			{
				for (int i = startIndex; i < text.Length; i++)
				{
					if (Array.IndexOf(stopChars, text[i]) >= 0)
					{
						limit = i;
						break;
					}
				}
			}
			for (int start = startIndex; start < limit; start++)
			{
				if (Array.IndexOf(directionMarks, text[start]) >= 0)
					continue;
				int i = start, j = 0;
				while (j < target.Length && i < limit)
				{
					if (Array.IndexOf(directionMarks, text[i]) >= 0)
						i++;
					else if (text[i] == target[j])
					{
						i++;
						j++;
					}
					else
						break;
				}
				if (j == target.Length)
				{
					matchLength = i - start;
					return start;
				}
			}
			return -1;
		}
		#endregion

		#region Pieces
		/// <summary>The last length characters (all of str when it is shorter).</summary>
		public static string Right(string str, int length)
		{
			return str.Length <= length ? str : str.Substring(str.Length - length);
		}

		/// <summary>Substring clipped to the string, so it never throws for a range past either end.</summary>
		public static string SubstringSafe(this string str, int startIndex, int length)
		{
			if (str == null)
				return null;
			startIndex = Math.Max(0, Math.Min(startIndex, str.Length));
			length = Math.Max(0, Math.Min(length, str.Length - startIndex));
			return str.Substring(startIndex, length);
		}

		/// <summary>
		/// Substring of length characters from start that does not split a surrogate pair; start and length are moved
		/// outwards to whole characters (and clipped to the string).
		/// </summary>
		public static string SubstringWithSurrogates(this string str, ref int start, ref int length)
		{
			start = Math.Max(0, Math.Min(start, str.Length));
			int end = Math.Max(start, Math.Min(start + length, str.Length));
			if (start > 0 && char.IsLowSurrogate(str[start]))
				start--;
			if (end < str.Length && end > 0 && char.IsHighSurrogate(str[end - 1]))
				end++;
			length = end - start;
			return str.Substring(start, length);
		}

		/// <summary>The string cut to maxLength characters, with "..." when cut.</summary>
		public static string LimitLength(string str, int maxLength)
		{
			if (str == null || str.Length <= maxLength)
				return str;
			return str.Substring(0, maxLength) + "...";
		}

		/// <summary>
		/// A comma separated list cut, at a comma, to no more than maxLength characters followed by "...".
		/// </summary>
		public static string ElipseCommaSeparatedValues(string values, int maxLength)
		{
			if (values == null || values.Length <= maxLength)
				return values;
			int cut = values.LastIndexOf(',', Math.Max(0, maxLength - 3));
			return (cut > 0 ? values.Substring(0, cut + 1) : values.Substring(0, Math.Max(0, maxLength - 3))) + "...";
		}

		/// <summary>The first string that is not null or empty (or "").</summary>
		public static string GetNonEmptyString(IEnumerable<string> strings)
		{
			return strings.FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? "";
		}

		public static bool IsEnclosedInBrackets(string str)
		{
			return str != null && str.Length >= 2 && str[0] == '[' && str[str.Length - 1] == ']';
		}

		/// <summary>The characters of str that are Latin letters a-z or A-Z.</summary>
		public static string GetRomanLetters(string str)
		{
			return new string(str.Where(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')).ToArray());
		}

		/// <summary>Removes characters matching isTrimmable from the end.</summary>
		public static string TrimEnd(this string str, Func<char, bool> isTrimmable)
		{
			int end = str.Length;
			while (end > 0 && isTrimmable(str[end - 1]))
				end--;
			return str.Substring(0, end);
		}

		/// <summary>Removes white space and characters matching isPunctuation from both ends.</summary>
		public static string TrimWhiteSpaceAndPunctuation(string str, Func<char, bool> isPunctuation)
		{
			int start = 0, end = str.Length;
			while (start < end && (char.IsWhiteSpace(str[start]) || isPunctuation(str[start])))
				start++;
			while (end > start && (char.IsWhiteSpace(str[end - 1]) || isPunctuation(str[end - 1])))
				end--;
			return str.Substring(start, end - start);
		}
		#endregion

		#region Replacing and normalizing
		/// <summary>Replaces every occurrence of any of the strings with replacement.</summary>
		public static string ReplaceAll(this string str, IEnumerable<string> toReplace, string replacement)
		{
			foreach (var s in toReplace.Where(s => !string.IsNullOrEmpty(s)))
				str = str.Replace(s, replacement);
			return str;
		}

		/// <summary>Replaces every occurrence of any of the characters with replacement.</summary>
		public static string ReplaceAll(this string str, string charsToReplace, string replacement)
		{
			return ReplaceAll(str, charsToReplace.Select(c => c.ToString()), replacement);
		}

		/// <summary>Replaces every occurrence of oldValue, ignoring case.</summary>
		public static string ReplaceInsensitive(string str, string oldValue, string newValue)
		{
			return Regex.Replace(str, Regex.Escape(oldValue), (newValue ?? "").Replace("$", "$$"), RegexOptions.IgnoreCase);
		}

		/// <summary>Trims and turns every run of white space into one space.</summary>
		public static string NormalizeSpaces(this string str)
		{
			return str == null ? null : Regex.Replace(str.Trim(), @"\s+", " ");
		}

		/// <summary>Turns every run of white space into one space (without trimming).</summary>
		public static string NormalizeWhitespace(string str)
		{
			return Regex.Replace(str, @"\s+", " ");
		}

		/// <summary>Turns every run of white space into one space, keeping a leading or trailing one.</summary>
		public static string NormalizeSpacesWithoutTrim(this string str)
		{
			return str == null ? null : NormalizeWhitespace(str);
		}

		/// <summary>As <see cref="NormalizeSpacesWithoutTrim"/>, in one pass without a regular expression.</summary>
		public static string FastNormalizeSpacesWithoutTrim(this string str)
		{
			if (str == null)
				return null;
			var result = new StringBuilder(str.Length);
			bool inSpace = false;
			foreach (char c in str)
			{
				bool isSpace = char.IsWhiteSpace(c);
				if (!isSpace || !inSpace)
					result.Append(isSpace ? ' ' : c);
				inSpace = isSpace;
			}
			return result.ToString();
		}

		/// <summary>
		/// Hebrew written in the HebWeb encoding (the domain descriptions of the source language dictionaries) as Unicode.
		/// No table of that encoding is in this tree, so the text can't be converted: this says so rather than guess.
		/// </summary>
		public static string ConvertHEBWEB2Unicode(string hebWeb)
		{
			throw new NotSupportedException("The HebWeb encoding is not known here, so this Hebrew can't be shown: " + hebWeb);
		}

		public static string RemoveDirectionMarkers(this string str)
		{
			if (str == null || str.IndexOfAny(directionMarks) < 0)
				return str;
			return new string(str.Where(c => Array.IndexOf(directionMarks, c) < 0).ToArray());
		}

		/// <summary>
		/// Reverses the order of each run of right-to-left characters (with the neutral characters between them),
		/// for display where no bidirectional layout is done.
		/// </summary>
		public static string ReverseRTLSegmentsInString(this string str)
		{
			var codepoints = str.Codepoints().Select(c => c.ToString()).ToList();
			var directions = codepoints.Select(c => c.DetermineDirection()).ToList();
			var result = new StringBuilder();
			int i = 0;
			while (i < codepoints.Count)
			{
				if (directions[i] != TextDirection.RTL)
				{
					result.Append(codepoints[i++]);
					continue;
				}
				int lastRtl = i;
				for (int end = i; end < codepoints.Count && directions[end] != TextDirection.LTR; end++)
				{
					if (directions[end] == TextDirection.RTL)
						lastRtl = end;
				}
				for (int j = lastRtl; j >= i; j--)
					result.Append(codepoints[j]);
				i = lastRtl + 1;
			}
			return result.ToString();
		}

		/// <summary>True when the strings differ only by direction marks and the amount of white space.</summary>
		public static bool SameIgnoringDirectionMarkersAndExtraWhiteSpace(this string str1, string str2)
		{
			if (str1 == null || str2 == null)
				return str1 == str2;
			return NormalizeSpaces(RemoveDirectionMarkers(str1)) == NormalizeSpaces(RemoveDirectionMarkers(str2));
		}

		/// <summary>
		/// A sort key of the given width for a Greek word in alphabetical order: each letter (accents and
		/// case dropped, final sigma as sigma) becomes its two-digit place in the alphabet (01-24), other
		/// characters 00; padded with zeros.
		/// </summary>
		public static string ConvertGreek2Number(string str, int width)
		{
			const string alphabet = "αβγδεζηθικλμνξοπρστυφχψω";
			var sb = new StringBuilder();
			foreach (char c in str.RemoveDiacritics().ToLowerInvariant().Replace('ς', 'σ'))
				sb.Append((alphabet.IndexOf(c) + 1).ToString("00"));
			return sb.ToString().PadRight(width, '0').Substring(0, width);
		}

		/// <summary>Removes accents and other combining marks (é becomes e).</summary>
		public static string RemoveDiacritics(this string str)
		{
			var sb = new StringBuilder();
			foreach (char c in str.Normalize(NormalizationForm.FormD))
			{
				if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
					sb.Append(c);
			}
			return sb.ToString().Normalize(NormalizationForm.FormC);
		}

		/// <summary>Removes a trailing non-numeric part from a version ("9.1.2 beta" gives "9.1.2").</summary>
		public static string RemoveTrailingVersionString(string version)
		{
			var match = Regex.Match(version ?? "", @"^\d+(\.\d+)*");
			return match.Success ? match.Value : version;
		}
		#endregion

		#region Numbers
		/// <summary>True when the string is a whole number.</summary>
		public static bool IsNumeric(this string str)
		{
			return !string.IsNullOrEmpty(str) && str.All(char.IsDigit);
		}

		/// <summary>The value of a string of decimal digits (0 when it has none).</summary>
		public static int ParseDecimalString(string str)
		{
			int value = 0;
			foreach (char c in str)
			{
				if (c >= '0' && c <= '9')
					value = value * 10 + (c - '0');
			}
			return value;
		}

		/// <summary>Replaces digits of any script with the ASCII digits 0-9.</summary>
		public static string ConvertVernacularNumbers(this string str)
		{
			if (str == null)
				return null;
			var chars = str.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (char.IsDigit(chars[i]) && (chars[i] < '0' || chars[i] > '9'))
					chars[i] = (char)('0' + (int)char.GetNumericValue(chars[i]));
			}
			return new string(chars);
		}

		/// <summary>
		/// Parses a number written in digits of any script; with allowSigns a leading + or - is accepted.
		/// </summary>
		public static bool TryParseVernacularNumber(string str, bool allowSigns, out int number)
		{
			var style = allowSigns ? NumberStyles.AllowLeadingSign : NumberStyles.None;
			return int.TryParse(ConvertVernacularNumbers(str), style, CultureInfo.InvariantCulture, out number);
		}

		/// <summary>string.Format of this format with the arguments</summary>
		public static string Fmt(this string format, params object[] args)
		{
			return string.Format(format, args);
		}

		public static string FormatInvariant(string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
		#endregion

		#region Escaping
		/// <summary>Escapes backslash, carriage return, newline and tab with backslashes, for one-line storage.</summary>
		public static string EscapeText(string str)
		{
			if (str == null)
				return null;
			return str.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
		}

		/// <summary>Reverses <see cref="EscapeText"/>.</summary>
		public static string UnescapeText(this string str)
		{
			if (str == null)
				return null;
			var sb = new StringBuilder(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] != '\\' || i == str.Length - 1)
				{
					sb.Append(str[i]);
					continue;
				}
				char c = str[++i];
				sb.Append(c == 'r' ? '\r' : c == 'n' ? '\n' : c == 't' ? '\t' : c);
			}
			return sb.ToString();
		}

		/// <summary>Escapes the characters that are not letters or digits as _XXXX (hex code), so the string fits in a URL or id.</summary>
		public static string EscapeString(string str)
		{
			var sb = new StringBuilder();
			foreach (char c in str)
			{
				if (char.IsLetterOrDigit(c))
					sb.Append(c);
				else
					sb.Append('_').Append(((int)c).ToString("X4"));
			}
			return sb.ToString();
		}

		/// <summary>Reverses an escape of the form (escapeChar)XXXX; an escapeChar not followed by 4 hex digits stays.</summary>
		public static string UnescapeString(this string str, char escapeChar = '_')
		{
			var sb = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] == escapeChar && i + 4 < str.Length &&
					int.TryParse(str.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
				{
					sb.Append((char)code);
					i += 4;
				}
				else
					sb.Append(str[i]);
			}
			return sb.ToString();
		}

		public static string EscapeHtml(this string str)
		{
			return WebUtility.HtmlEncode(str);
		}

		/// <summary>Escapes the text for HTML; with convertLineBreaks each line break becomes a &lt;br/&gt;.</summary>
		public static string EscapeHtml(this string str, bool convertLineBreaks)
		{
			string escaped = WebUtility.HtmlEncode(str);
			return convertLineBreaks ? Regex.Replace(escaped, "\r\n|\n|\r", "<br/>") : escaped;
		}

		public static string UnescapeHtml(string str)
		{
			return WebUtility.HtmlDecode(str);
		}

		/// <summary>Escapes text for use as a CSS class or id: characters other than letters, digits, - and _ become _XXXX.</summary>
		public static string ToSafeText(this string str)
		{
			var sb = new StringBuilder();
			foreach (char c in str)
			{
				if (char.IsLetterOrDigit(c) || c == '-')
					sb.Append(c);
				else
					sb.Append('_').Append(((int)c).ToString("X4"));
			}
			return sb.ToString();
		}

		/// <summary>Reverses <see cref="ToSafeText"/>.</summary>
		public static string ToUnsafeText(this string str)
		{
			return UnescapeString(str, '_');
		}

		/// <summary>Uri.EscapeDataString for strings of any length (it refuses long ones).</summary>
		public static string EscapeLongDataString(string str)
		{
			const int chunk = 30000;
			var sb = new StringBuilder();
			for (int i = 0; i < str.Length; i += chunk)
			{
				int length = Math.Min(chunk, str.Length - i);
				if (length == chunk && char.IsHighSurrogate(str[i + length - 1]))
					length--;
				sb.Append(Uri.EscapeDataString(str.Substring(i, length)));
				i -= chunk - length;
			}
			return sb.ToString();
		}

		public static string UnescapeLongDataString(string str)
		{
			return Uri.UnescapeDataString(str);
		}

		/// <summary>Escapes every regular expression character of str, white space included.</summary>
		public static string FullRegexEscape(string str)
		{
			var sb = new StringBuilder();
			foreach (char c in str)
			{
				if (char.IsLetterOrDigit(c) || c == '_')
					sb.Append(c);
				else
					sb.Append("\\u").Append(((int)c).ToString("X4"));
			}
			return sb.ToString();
		}

		/// <summary>Writes spaces as "\s" (and backslashes as "\\") so space separated lists can hold them.</summary>
		public static string QuoteSpaces(string str)
		{
			return str.Replace("\\", "\\\\").Replace(" ", "\\s");
		}

		/// <summary>Reverses <see cref="QuoteSpaces"/>.</summary>
		public static string UnquoteSpaces(string str)
		{
			var sb = new StringBuilder(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] == '\\' && i + 1 < str.Length)
				{
					i++;
					sb.Append(str[i] == 's' ? ' ' : str[i]);
				}
				else
					sb.Append(str[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// True when url contains page; then value is what follows page (without a leading '?', '/' or ':', as in
		/// "page.php?value" and "page:value").
		/// Used to catch the fake page names that HTML views navigate to.
		/// </summary>
		public static bool ParseUrl(this string url, string page, out string value)
		{
			value = null;
			if (url == null)
				return false;
			int pos = url.IndexOf(page, StringComparison.OrdinalIgnoreCase);
			if (pos < 0)
				return false;
			value = url.Substring(pos + page.Length).TrimStart('?', '/', ':');
			return true;
		}
		#endregion

		#region Hex, bytes and hashes
		/// <summary>The code points of the string in hex.</summary>
		public static string ToHexString(this string str, HexStringFormat format = HexStringFormat.StandardHexFormat)
		{
			var parts = new List<string>();
			for (int i = 0; i < str.Length; i += char.IsSurrogatePair(str, i) ? 2 : 1)
			{
				int codePoint = char.ConvertToUtf32(str, i);
				string hex = "U+" + codePoint.ToString("X4");
				parts.Add(format == HexStringFormat.DisplayCharacter ? char.ConvertFromUtf32(codePoint) + " (" + hex + ")" : hex);
			}
			return string.Join(" ", parts);
		}

		/// <summary>The name of a character that cannot be seen (e.g. "Zero Width Joiner"); null when it has none here.</summary>
		public static string GetNameForNonprintingChar(UCodepoint codepoint)
		{
			return PtxUtils.Text.CharacterExtensions.InvisibleCharacterNames.TryGetValue(codepoint.Value, out string name) ? name : null;
		}

		public static byte[] ConvertToByteArray(this string str)
		{
			return Encoding.UTF8.GetBytes(str);
		}

		/// <summary>MD5 of the UTF-8 text as hex; maxLength &gt; 0 cuts it to that length.</summary>
		public static string FindHashHex(string str, int maxLength = 0)
		{
			string hex = string.Concat(Hash(str).Select(b => b.ToString("x2")));
			return maxLength > 0 && hex.Length > maxLength ? hex.Substring(0, maxLength) : hex;
		}

		/// <summary>MD5 of the UTF-8 text as base 64; maxLength &gt; 0 cuts it to that length.</summary>
		public static string FindHashBase64(string str, int maxLength)
		{
			string result = Convert.ToBase64String(Hash(str));
			return maxLength > 0 && result.Length > maxLength ? result.Substring(0, maxLength) : result;
		}

		private static byte[] Hash(string str)
		{
			using (var md5 = MD5.Create())
				return md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
		}

		/// <summary>Encrypts the text with a key derived from password (AES), as base 64.</summary>
		public static string EncryptStringToBase64(string plainText, string password)
		{
			using (var aes = CreateAes(password))
			using (var encryptor = aes.CreateEncryptor())
			{
				byte[] bytes = Encoding.UTF8.GetBytes(plainText);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		/// <summary>Reverses <see cref="EncryptStringToBase64"/>; a wrong password or a text that is not one this
		/// encrypted throws a CryptographicException (callers catch that).</summary>
		public static string DecryptStringFromBase64(string password, string cipherText)
		{
			using (var aes = CreateAes(password))
			using (var decryptor = aes.CreateDecryptor())
			{
				byte[] bytes;
				try { bytes = Convert.FromBase64String(cipherText); }
				catch (FormatException e) { throw new CryptographicException("Not an encrypted text", e); }
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		private static Aes CreateAes(string password)
		{
			var aes = Aes.Create();
			using (var derive = new Rfc2898DeriveBytes(password ?? "", Encoding.UTF8.GetBytes("PtxUtils.StringUtils"), 1000))
			{
				aes.Key = derive.GetBytes(32);
				aes.IV = derive.GetBytes(16);
			}
			return aes;
		}
		#endregion

		#region Finding a selection again
		/// <summary>
		/// Finds where a selection, with the text before and after it, now stands in text (which may have changed
		/// since). The occurrence of the selection whose surroundings best match the contexts wins; of equally good
		/// ones, the nearest to start. posMask (when given) lists the positions a selection may start and end at.
		/// </summary>
		/// <param name="start">The old start of the selection; the found start on return.</param>
		/// <param name="end">The end of the found selection (start when nothing was found).</param>
		/// <returns>false when the selection text is not found (start is then unchanged).</returns>
		public static bool MatchContexts(string text, string contextBefore, string selection, string contextAfter,
			bool[] posMask, ref int start, out int end)
		{
			contextBefore = contextBefore ?? "";
			selection = selection ?? "";
			contextAfter = contextAfter ?? "";
			int best = -1, bestScore = -1, bestDistance = int.MaxValue;
			for (int pos = text.IndexOf(selection, 0, StringComparison.Ordinal); pos >= 0 && pos <= text.Length - selection.Length;
				pos = pos < text.Length ? text.IndexOf(selection, pos + 1, StringComparison.Ordinal) : -1)
			{
				int posEnd = pos + selection.Length;
				if (posMask != null && (!Allowed(posMask, pos) || !Allowed(posMask, posEnd)))
					continue;
				int score = MatchingBefore(text, pos, contextBefore) + MatchingAfter(text, posEnd, contextAfter);
				int distance = Math.Abs(pos - start);
				if (score > bestScore || (score == bestScore && distance < bestDistance))
				{
					best = pos;
					bestScore = score;
					bestDistance = distance;
				}
				if (selection.Length == 0 && pos == text.Length)
					break;
			}
			if (best < 0)
			{
				end = start;
				return false;
			}
			start = best;
			end = best + selection.Length;
			return true;
		}

		/// <summary>
		/// As <see cref="MatchContexts"/>, and gives back the contexts and selected text as they now stand in text
		/// (the same lengths as before, where the text allows).
		/// </summary>
		/// <param name="maintainWordBoundaries">A selection that was a whole word only matches a whole word.</param>
		/// <param name="adjustForDuplicateSpaces">When the selection is not found, try again with runs of spaces made single.</param>
		/// <param name="allowAtEndOfEditableText">The selection may end where posMask no longer allows (the end of editable text).</param>
		public static bool MatchAndReviseContexts(string text, string contextBefore, string selectedText, string contextAfter,
			int startPosition, bool[] posMask, bool maintainWordBoundaries, bool adjustForDuplicateSpaces,
			bool allowAtEndOfEditableText, ref string contextBeforeValidated, ref string selectedTextValidated,
			ref string contextAfterValidated, ref int startPositionValidated, out int endPositionValidated)
		{
			contextBefore = contextBefore ?? "";
			contextAfter = contextAfter ?? "";
			bool[] mask = posMask;
			if (allowAtEndOfEditableText && posMask != null)
			{
				// The position just after the last allowed one counts as allowed too.
				mask = (bool[])posMask.Clone();
				for (int i = mask.Length - 1; i > 0; i--)
				{
					if (!posMask[i] && posMask[i - 1])
						mask[i] = true;
				}
			}
			if (maintainWordBoundaries && IsWholeWord(contextBefore, selectedText, contextAfter))
			{
				var wordMask = new bool[text.Length + 1];
				for (int i = 0; i <= text.Length; i++)
				{
					bool boundary = i == 0 || i == text.Length || !char.IsLetterOrDigit(text[i - 1]) || !char.IsLetterOrDigit(text[i]);
					wordMask[i] = boundary && (mask == null || Allowed(mask, i));
				}
				mask = wordMask;
			}
			int start = startPosition;
			string selection = selectedText ?? "";
			bool found = MatchContexts(text, contextBefore, selection, contextAfter, mask, ref start, out int end);
			if (!found && adjustForDuplicateSpaces && selection.Contains("  "))
			{
				selection = Regex.Replace(selection, " {2,}", " ");
				found = MatchContexts(text, contextBefore, selection, contextAfter, mask, ref start, out end);
			}
			endPositionValidated = end;
			if (!found)
				return false;
			int beforeStart = Math.Max(0, start - contextBefore.Length);
			contextBeforeValidated = text.Substring(beforeStart, start - beforeStart);
			selectedTextValidated = text.Substring(start, end - start);
			contextAfterValidated = text.Substring(end, Math.Min(contextAfter.Length, text.Length - end));
			startPositionValidated = start;
			return true;
		}

		private static bool Allowed(bool[] posMask, int pos)
		{
			return pos < posMask.Length && posMask[pos];
		}

		private static bool IsWholeWord(string before, string selection, string after)
		{
			return selection.Length > 0 && selection.All(char.IsLetterOrDigit) &&
				(before.Length == 0 || !char.IsLetterOrDigit(before[before.Length - 1])) &&
				(after.Length == 0 || !char.IsLetterOrDigit(after[0]));
		}

		/// <summary>How many characters at the end of context stand just before pos.</summary>
		private static int MatchingBefore(string text, int pos, string context)
		{
			int n = 0;
			while (n < context.Length && pos - n - 1 >= 0 && text[pos - n - 1] == context[context.Length - n - 1])
				n++;
			return n;
		}

		/// <summary>How many characters at the start of context stand from pos on.</summary>
		private static int MatchingAfter(string text, int pos, string context)
		{
			int n = 0;
			while (n < context.Length && pos + n < text.Length && text[pos + n] == context[n])
				n++;
			return n;
		}
		#endregion

		#region Comparing
		/// <summary>Number of single character insertions, deletions and substitutions that turn s into t.</summary>
		public static int LevenshteinDistance(string s, string t)
		{
			var previous = new int[t.Length + 1];
			var current = new int[t.Length + 1];
			for (int j = 0; j <= t.Length; j++)
				previous[j] = j;
			for (int i = 1; i <= s.Length; i++)
			{
				current[0] = i;
				for (int j = 1; j <= t.Length; j++)
				{
					int cost = s[i - 1] == t[j - 1] ? 0 : 1;
					current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
				}
				var swap = previous;
				previous = current;
				current = swap;
			}
			return previous[t.Length];
		}

		/// <summary>
		/// Hebrew text as ETCBC data writes it, without the marks other Hebrew text does not have: the accents
		/// (cantillation, U+0591-U+05AF), meteg (U+05BD) and sof pasuq (U+05C3).
		/// </summary>
		public static string NormalizeHebrew(string text)
		{
			return Regex.Replace(text, "[\u0591-\u05AF\u05BD\u05C3]", "");
		}

		/// <summary>
		/// A lemma simplified for comparing the lemmas of different sources (composed, NFC): a Greek one without
		/// accents and breathings; a Hebrew one not in the normal encoding (ETCBC data) made normal (see
		/// NormalizeHebrew).
		/// </summary>
		/// <param name="language">"Hebrew" or "Greek"</param>
		public static string NormalizeLemma(string lemma, string language, bool isNormalEncoding)
		{
			string text = lemma.Normalize(NormalizationForm.FormD);
			if (language != "Hebrew")
				text = Regex.Replace(text, "[\u0300-\u036F]", "");
			else if (!isNormalEncoding)
				text = NormalizeHebrew(text);
			return text.Normalize(NormalizationForm.FormC);
		}

		/// <summary>A comparer sorting strings by the current culture, ignoring case.</summary>
		public static StringComparer CreateStringComparer()
		{
			return StringComparer.Create(CultureInfo.CurrentCulture, true);
		}
		#endregion
	}
}
