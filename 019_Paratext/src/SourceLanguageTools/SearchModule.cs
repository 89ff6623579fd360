using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.AutoCorrect;
using Paratext.Data.Languages;
using Paratext.Properties;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.SourceLanguageTools
{
	public class SearchModule
	{
		public const string syriacVersificationName = "Other16";
		private static bool initialized;

		private SLT owningSLT;

		// currently installed language for tags
		private Enum<TextSource> currentTagLanguage;

		public string CurrentScriptureText;

		public static List<string> gSTList = new List<string>();
		public static List<string> gSTSEARCHList = new List<string>();

		public static short gInputLanguage;
		public static Font gHebrewFont, gGreekFont, gSyriacFont;

		internal static Font gStandardFont;

		private static Font gStandardHebrewFont;
		private static Font gStandardGreekFont;
		private static Font gStandardSyriacFont;

		internal static Font gHebrewLemmaFont;
		internal static Font gGreekLemmaFont;
		internal static Font gSyriacLemmaFont;

		public const int STANDARD = 0;
		public const int HEBREW = 1;
		public const int GREEK = 2;
		public const int SYRIAC = 3;

		private readonly Dictionary<string, List<string>> lemmasBySource = new Dictionary<string, List<string>>();
		private readonly Dictionary<string, List<string>> lemmasSimpleBySource = new Dictionary<string, List<string>>();
		private readonly Dictionary<string, List<string>> tagsBySource = new Dictionary<string, List<string>>();

		public static string gSelectedBookString;
		public static string gTotalBookString;
		public static string gSharedBookString;

		public const int maxTagCategories = 30;

		private readonly string[,,] tagCode = new string[maxTagCategories + 1, maxTagCategories + 1, maxTagCategories + 1];
		private readonly string[,,] tagInterpretationShort = new string[maxTagCategories + 1, maxTagCategories + 1, maxTagCategories + 1];
		private readonly string[,,] tagInterpretationFull = new string[maxTagCategories + 1, maxTagCategories + 1, maxTagCategories + 1];
		private readonly string[,] tagLabel = new string[maxTagCategories + 1, maxTagCategories + 1];
		private readonly string[] interTagCode = new string[maxTagCategories + 1];
		private readonly string[] interTagText = new string[maxTagCategories + 1];

		public const string gHEBBookString = "11111111111111111111111111111111111111100000000000000000000000000000000000000000000000000000";
		public const string gGRKBookString = "00000000000000000000000000000000000000011111111111111111111111111100000000000000000000000000";
		public const string gARMBookString = "00000000000000100000000100100000000000000000000000000000000000000000000000000000000000000000";
		public const string gSYRBookString = "11111000000000000000000000000000000000011111111111111111111111111100000000000000000000000000";
		public const string gLXXBookString = "11111111111111100111111111111111111111100000000000000000000000000011111110111111100011000000";
		public const string gDCBookString = "00000000000000000000000000000000000000000000000000000000000000000011111110111111100000000000";

		public SearchModule(SLT slt)
		{
			owningSLT = slt;
		}

		public Enum<TextSource> CurrentTagLanguage => currentTagLanguage;

		/// <summary> Analyze tags. </summary>
		/// <returns> Result of analysis </returns>
		internal string TagAnalysis(Enum<TextSource> tScriptureLanguage, string tTag,
			string tSep, bool tFull = false)
		{
			var result = "";
			if (String.IsNullOrEmpty(tTag))
			{
				result = "-";
				return result;
			}

			// Find tag description (interface language English)
			GetTagData(tScriptureLanguage);

			// analyse the tag
			var depth = 0;
			var text = String.Empty;
			bool fromSep;

			// Runs more than once only when an intermediate tag splits the code. The text before
			// it is kept, and the characters after it are analysed as a new tag with its own part
			// of speech.
			do
			{
				// An intermediate tag at the very end leaves nothing to analyse, so the loop stops
				// here.
				if (String.IsNullOrEmpty(tTag))
					break; // verb suffix part has no part-of-speech part

				fromSep = false;

				// find part of speech (depth 0 code)
				int i;
				for (i = 1; i <= maxTagCategories; i++)
				{
					if (tTag.Substring(0, 1) != tagCode[i, 0, 0])
						continue;

					if (!String.IsNullOrEmpty(text))
						text += " ";


					if (tFull)
						text += tagInterpretationFull[i, 0, 0];
					else
						text += tagInterpretationShort[i, 0, 0];

					// A "-" interpretation means the part of speech is not shown, although its
					// category table is still used for the later characters.
					if (text == "-")
						text = "";

					depth = i;
					break;
				}

				if (i > maxTagCategories)
					return result;

				// find part of verb description
				for (i = 2; i <= Math.Min(tTag.Length, maxTagCategories); i++)
				{
					var inner = tTag.Substring(i - 1, 1);

					// An "x" at a position means the category does not apply, so it adds nothing
					// to the text, not even "?".
					if (inner == "x")
						continue;

					// check for intermediate tags that reset the tag string
					int j;
					for (j = 1; j <= maxTagCategories; j++)
					{
						if (inner == interTagCode[j])
						{
							text = text + " " + interTagText[j].ToUpper();
							fromSep = true;
							// Drops everything up to and including the intermediate code. The next
							// pass then treats the following character as a part of speech.
							tTag = tTag.Substring(i).Trim();
							break;
						}
					}

					// an intermediate tag restarts the analysis with the rest of the tag
					if (j <= maxTagCategories || fromSep)
						break;

					// check if any tag category needing a "tagInterpretationShort" (abbreviation) is activated
					for (j = 1; j <= maxTagCategories; j++)
					{
						if (inner != tagCode[depth, i - 1, j])
							continue;

						var tayget = tFull ? tagInterpretationFull[depth, i - 1, j] : tagInterpretationShort[depth, i - 1, j];

						// A "-" entry means the value is recognised but deliberately produces no
						// text.
						if (tayget == "-")
							break;

						if (String.IsNullOrEmpty(text))
							text = tayget;
						else
							text = text + tSep + tayget;
						break;
					}

					// unrecognised analysis
					if (j > maxTagCategories)
						text = text + tSep + "?";
				}
			} while (fromSep);

			result = text;
			return result;
		}

		/// <summary>  Reads the tag database for the language
		/// Fills tagCode[], tagInterpretationShort[.tagInterpretationFull[], tagLabel[] and intertagCode[], intertagText[] </summary>
		/// <param name="tScriptureLanguage"></param>
		/// <param name="tInterface"> Language to read the database in: en, fr, sp or pt </param>
		public void GetTagData(Enum<TextSource> tScriptureLanguage, string tInterface = "en")
		{
			if (tInterface == null)
				tInterface = "en";

			if (currentTagLanguage == tScriptureLanguage)
				return;
			var scrText = owningSLT.GetTextForSource(tScriptureLanguage);
			if (scrText == null)
				return;

			string file;
			switch (tInterface.ToLower())
			{
				case "fr":
				case "french":
					file = tScriptureLanguage + "71-FR.TAG";
					break;
				case "sp":
					file = tScriptureLanguage + "71-SP.TAG";
					break;
				case "pt":
					file = tScriptureLanguage + "71-PT.TAG";
					break;
				default:
					file = tScriptureLanguage + "71-EN.TAG";
					break;
			}

			// Falls back to the English file when the requested interface language has no file.
			if (!scrText.FileManager.Exists(file))
				file = tScriptureLanguage + "71-EN.TAG";
			if (!scrText.FileManager.Exists(file))
				return;

			LoadTagFile(scrText, file);
			currentTagLanguage = tScriptureLanguage;
		}

		/// <summary>
		/// Parses a .TAG file into the tag arrays. Every index starts at 1, and slot 0 of the last
		/// two indices holds the category itself. "\cat" starts a part of speech, "\sub" adds the
		/// next category under it as "Label: code text, code text, ...", and "\con" adds an
		/// intermediate tag. Any exception, including one from a line shorter than five characters,
		/// makes the method return false.
		/// </summary>
		public bool LoadTagFile(ScrText scrText, string tFile)
		{
			try
			{
				var level1 = 0;
				var level2 = 0;
				var intCat = 0;

				var sr = scrText.FileManager.OpenFileForRead(tFile);

				string sline;
				while ((sline = sr.ReadLine()) != null)
				{
					int pos;
					string[] split;
					int b;

					string marker = sline.Substring(0, 5);

					switch (marker)
					{
						case @"\cat ":
							sline = sline.Substring(5);
							pos = sline.IndexOf(' ');
							if (pos <= -1)
								continue;

							// A "\cat" line without a space after the code is skipped and does not
							// take a category number.
							level1++;
							if (level2 > maxTagCategories)
								continue; //no further categories
							level2 = 0;

							// Descriptions may be written as "short|full". Without "|", the same
							// text is used for both.
							tagCode[level1, level2, 0] = sline.Substring(0, pos).Trim();
							var text = sline.Substring(pos).Trim();
							pos = text.IndexOf('|');

							if (pos > -1)
							{
								tagInterpretationShort[level1, level2, 0] = text.Substring(0, pos).Trim();
								tagInterpretationFull[level1, level2, 0] = text.Substring(pos + 1).Trim();
							}
							else
							{
								tagInterpretationShort[level1, level2, 0] = text.Trim();
								tagInterpretationFull[level1, level2, 0] = text.Trim();
							}
							continue;

						case @"\sub ":
							sline = sline.Substring(5);
							// The category number advances even when the line has no ':', so later
							// categories keep their positions.
							level2++;
							pos = sline.IndexOf(':');
							if (pos <= -1)
								continue;

							tagLabel[level1, level2] = sline.Substring(0, pos).Trim();

							sline = sline.Substring(pos + 1).Trim();
							b = 0;
							split = sline.Split(",".ToCharArray());
							foreach (var s in split)
							{
								var str = s;
								str = str.Trim();

								pos = str.IndexOf(' ');

								if (pos > -1)
								{
									// Entries without a space are ignored and do not take a slot.
									// Entries beyond maxTagCategories are dropped.
									b++;
									if (b > maxTagCategories)
										continue;
									tagCode[level1, level2, b] = str.Substring(0, pos).Trim();
									var tayget = str.Substring(pos + 1).Trim();
									pos = tayget.IndexOf('|');

									if (pos > -1)
									{
										tagInterpretationShort[level1, level2, b] = tayget.Substring(0, pos).Trim();
										tagInterpretationFull[level1, level2, b] = tayget.Substring(pos + 1).Trim();
									}
									else
									{
										tagInterpretationShort[level1, level2, b] = tayget.Trim();
										tagInterpretationFull[level1, level2, b] = tayget.Trim();
									}
								}
							}
							continue;

						case @"\con ":
							sline = sline.Substring(5).Trim();
							intCat++;
							if (intCat > maxTagCategories)
								continue;

							pos = sline.IndexOf(' ') + 1;
							if (pos > 0)
							{
								interTagCode[intCat] = sline.Substring(0, pos - 1).Trim();
								interTagText[intCat] = sline.Substring(pos).Trim();
								continue;
							}

							interTagCode[intCat] = sline.Trim();
							interTagText[intCat] = "";
							continue;
					}
				}

				sr.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary> Convert a TAG code to the key used in the lemma database
		///  (Lemma database is case sensitive; \s and \k lines in the .TAG-files
		///  are coordinated so that the \s entry is also a key in the lemma database.</summary>
		/// <param name="tCode"> TAG code </param>
		public static string KeyFromCode(string tCode)
		{
			// Each character becomes its character code as three digits, so "ab" gives "X097098".
			// Codes above 999 give more digits.
			var retVal = "X";

			foreach (var ch in tCode)
				retVal += ((int)ch).ToString("000");

			return retVal;
		}

		/// <summary> Finds the name of a given category (e.g. returns 'Part of speech' for tTagCode = 'n'
		///  or 'Function' for tTagCode = 'f'). The language is that last passed to GetTagData. </summary>
		/// <param name="tTagCode"> The category to ilook up </param>
		/// <param name="tLevel"> Level at which to start looking </param>
		/// <returns> The name of the category </returns>
		public string GetTagType(string tTagCode, int tLevel)
		{
			var retVal = "";

			for (var i = 1; i <= maxTagCategories; i++)
				if (tagCode[i, 0, 0] == tTagCode)
				{
					retVal = tagLabel[i, tLevel + 1];
					break;
				}

			return retVal;
		}

		/// <summary> Gets a list of all references for a given lemma and form </summary>
		/// <param name="tText">Text</param>
		/// <param name="tLemma">Lemma</param>
		/// <param name="tForm">From</param>
		/// <param name="tBookString">string comprising 1s and 0s for booksin/out</param>
		/// <param name="tForms"> will be filled with list of forms </param>
		/// <returns> The references </returns>
		public List<string> GetReferencesFromLemmas(Enum<TextSource> tText,
			string tLemma, string tForm, string tBookString, ref List<string> tForms)
		{
			var simpleLemma = tText.SimplifyText(tLemma);

			var scrText = owningSLT.GetTextForSource(tText);
			if (scrText == null)
				return new List<string>();

			var refsFile = GetLemmaFile(tText, "DB");
			// The leading CRLF lets the first line match the CRLF-anchored search string like
			// every other line.
			var refsText = StringUtils.Crlf + scrText.FileManager.ReadAllText(refsFile);

			if (String.IsNullOrEmpty(tBookString))
				tBookString = GetDefaultBookString(tText.InternalValue);

			if (String.IsNullOrEmpty(tBookString)
				|| String.IsNullOrEmpty(refsText))
				return new List<string>();

			// prepare for looking up references
			string searchString;
			var useRegex = false;
			if (String.IsNullOrEmpty(tForm))
				searchString = StringUtils.Crlf + tLemma + "-";
			else
			{
				// A '?' in the form is a one-character wildcard. The literal search uses only the
				// part before the first '?', and the full form is then checked as a regex with '.'
				// in place of '?'.
				if (tForm.IndexOf('?') > -1)
				{
					useRegex = true;
					searchString = StringUtils.Crlf + tLemma + "-" + tForm.Substring(0, tForm.IndexOf('?'));
					tForm = tForm.Replace("?", "."); // regex equivalent
				}
				else
					searchString = StringUtils.Crlf + tLemma + "-" + tForm;
			}

			// replace spaces because the references file has these changed to '_'
			searchString = searchString.Replace(' ', '_');
			searchString = searchString.Replace('\u00A0', '_');
			searchString = searchString.Replace('~', '_');

			// look up references
			var regex = useRegex ? new Regex(tForm) : null;
			var start = 0;
			var references = new List<string>();

			while (true)
			{
				start = refsText.IndexOf(searchString, start, StringComparison.Ordinal);
				if (start == -1)
					break;

				// start points at the CRLF before the line, so the line begins at start + 2. The
				// last line matches only if it is followed by a CRLF.
				var next = refsText.IndexOf(StringUtils.Crlf, start + 2, StringComparison.Ordinal);

				if (start > -1)
				{
					if (next > start)
					{
						var line = refsText.Substring(start + 2, next - start - 2);
						var bits = line.Split('\t');

						var lemmaForm = bits[0].Split("-".ToCharArray());
						var lemId = tText.SimplifyText(lemmaForm[0]);

						var isOK = false;
						var book = 0;
						// The raw search is a prefix match, so lines with a longer lemma are
						// filtered out here by comparing simplified lemmas.
						if (simpleLemma == lemId)
						{
							var form = lemmaForm[1];
							if (String.IsNullOrEmpty(tForm) && tForms.IndexOf(form) == -1)
								tForms.Add(form);    // make for next selection

							book = int.Parse(bits[1].Substring(0, 3));

							isOK = regex == null || regex.IsMatch(form);
						}

						// Book n is character n-1 of the book string. For example, book 40 is
						// included when character 39 is '1'. Books outside the string count as
						// excluded.
						var included = book < 1 || book > tBookString.Length ? "0" : tBookString.Substring(book - 1, 1);

						if (isOK && included == "1")
						{
							// Skips the three-digit book number and the one character after it.
							var refString = bits[1].Substring(4);
							refString = refString.Trim();
							var refs = refString.Split(" ".ToCharArray());

							foreach (var x in refs)
								references.Add(book.ToString("000") + x);
						}

						// Resumes at the next line's CRLF so that the next line can still match.
						start = next;
					}
					else
						break;
				}
			}

			return references;
		}

		public bool AreLemmasLoaded(string tText)
		{
			return lemmasBySource.ContainsKey(tText);
		}

		public List<string> LemmasForSource(string tText)
		{
			return !lemmasBySource.TryGetValue(tText, out var result) ? new List<string>() : result;
		}

		public List<string> SimpleLemmasForSource(string tText)
		{
			return !lemmasSimpleBySource.TryGetValue(tText, out var result) ? new List<string>() : result;
		}

		public List<string> TagsForSource(string tText)
		{
			return !tagsBySource.TryGetValue(tText, out var result) ? new List<string>() : result;
		}

		/// <summary> Loads lemmas and tags. </summary>
		/// <param name="tText">Source text</param>
		/// <returns>True if no errors</returns>
		public bool LoadLemmasTags(Enum<TextSource> tText)
		{
			var lemmaL = new List<string>();
			var lemmaLS = new List<string>();
			var tagL = new List<string>();

			if (lemmasBySource.ContainsKey(tText.InternalValue))
				return true;

			var scrText = owningSLT.GetTextForSource(tText);
			if (scrText == null)
				return false;

			var lemmaFile = GetLemmaFile(tText, "LST");
			var tagFile = GetTagFile(tText, "LST");

			// read lemmas
			var data = scrText.FileManager.ReadAllText(lemmaFile);

			// Splitting on both CR and LF yields empty entries between them. These are skipped by
			// the empty check below.
			var bits = data.Split(StringUtils.Crlf.ToCharArray());
			if (bits.Length > 0)
			{
				foreach (var l in bits)
				{
					// trim lemma
					var lemmaText = l;
					lemmaText = lemmaText.Trim();
					if (String.IsNullOrEmpty(lemmaText))
						continue;

					// for hebrew, non-breaking hyphen must be replaced with non-breaking space
					lemmaText = lemmaText.Replace("~", "\u00A0");
					lemmaL.Add(lemmaText);

					if (tText.IsHebrewOrAramaic())
						lemmaText = Simplify.Hebrew(lemmaText);
					else if (tText.IsGreek())
						lemmaText = Simplify.Greek(lemmaText);
					else if (tText == TextSource.Syriac)
						lemmaText = Simplify.Syriac(lemmaText);
					lemmaLS.Add(lemmaText);
				}
			}

			// read tags
			data = scrText.FileManager.ReadAllText(tagFile);

			bits = data.Split(StringUtils.Crlf.ToCharArray());
			if (bits.Length > 0)
				tagL.AddRange(from l in bits select l.Trim() into tagText where !String.IsNullOrEmpty(tagText) select tagText);

			lemmasBySource[tText.InternalValue] = lemmaL;
			lemmasSimpleBySource[tText.InternalValue] = lemmaLS;
			tagsBySource[tText.InternalValue] = tagL;

			return true;
		}

		/// <summary> Gets name of lemma file. </summary>
		public static string GetLemmaFile(Enum<TextSource> tText, string tExtension)
		{
			var stem = tText.InternalValue + "LEMMA";

			tExtension = tExtension.ToUpper();
			if (tExtension.Substring(0, 1) != ".")
				tExtension = "." + tExtension;

			// The folder name comes from the text's string form, and the file stem comes from its
			// internal value, e.g. LEMMA + ".DB".
			return Path.Combine(tText + "SEARCH", stem + tExtension);
		}

		/// <summary> Gets name of tag file. </summary>
		public static string GetTagFile(Enum<TextSource> tText, string tExtension)
		{
			var stem = tText.InternalValue + "TAG";

			tExtension = tExtension.ToUpper();
			if (tExtension.Substring(0, 1) != ".")
				tExtension = "." + tExtension;

			return Path.Combine(tText + "SEARCH", stem + tExtension);
		}

		/// <summary> Gets the bookstring for all books </summary>
		/// <param name="tText"> Text for which to look up all books </param>
		/// <returns> The all books string for text </returns>
		public static string GetDefaultBookString(string tText)
		{
			switch (tText)
			{
				case @"HEB":
					return gHEBBookString;
				case @"ARM":
					return gARMBookString;
				case @"GRK":
					return gGRKBookString;
				case @"BYZ":
					return gGRKBookString;
				case @"LXX":
					return gLXXBookString;
				case @"DC":
					return gDCBookString;
				case @"SYR":
					return gSYRBookString;
				default:
					return string.Empty;
			}
		}

		/// <summary> Checks for presence of PT source texts and gets their standard font settings.
		/// If the current item is online text, adjust for unavailable texts</summary>
		public static void InitializeSourceTexts(bool force = false)
		{
			// Runs once unless forced. A forced run rebuilds both lists, but fonts found earlier
			// are kept if a text is now missing.
			if (!force && initialized)
				return;
			
			initialized = true;

			gSTList = new List<string>();
			gSTSEARCHList = new List<string>();

			// look first beyond strongs-instrumented texts, then try to find basic text
			var hebrew = ScrTextCollection.Find("HEB") ?? ScrTextCollection.Find("OHEB");

			if (hebrew != null)
			{
				gSTList.Add(@"HEB");
				gSTList.Add(@"ARM");
				gSTSEARCHList.Add(@"HEB");
				gSTSEARCHList.Add(@"ARM");

				// get standard font settings for this language
				var scrLanguage = hebrew.Language;
				gStandardHebrewFont = new Font(scrLanguage.FontName, scrLanguage.FontSize);
			}

			// look first beyond strongs-instrumented texts, then try to find basic text
			var greek = ScrTextCollection.Find("GRK") ?? ScrTextCollection.Find("OGRK");

			if (greek != null)
			{
				gSTList.Add(@"GRK");
				gSTSEARCHList.Add(@"GRK");

				// get standard font settings for this language
				var scrLanguage = greek.Language;
				gStandardGreekFont = new Font(scrLanguage.FontName, scrLanguage.FontSize);
			}
			// same for byzantine
			var byzantine = ScrTextCollection.Find("BYZ");

			if (byzantine != null)
			{
				gSTList.Add(@"BYZ");
				gSTSEARCHList.Add(@"BYZ");

				// Greek standard font priority is GRK, then BYZ, then LXX. Each is used only if no
				// earlier one set the font.
				if (gStandardGreekFont == null)
				{
					// get standard font settings for this language
					var scrLanguage = byzantine.Language;
					gStandardGreekFont = new Font(scrLanguage.FontName, scrLanguage.FontSize);
				}
			}

			// deuterocanon follows greek (but it's not necessary for the NT)

			// look for the septuagint
			var lxx = ScrTextCollection.Find("LXX");

			if (lxx != null)
			{
				gSTList.Add(@"LXX");
				gSTSEARCHList.Add(@"LXX");

				// add combined search lists
				if (gSTSEARCHList.Contains("GRK"))
					gSTSEARCHList.Add(@"GRK+DC");
				if (gSTSEARCHList.Contains("BYZ"))
					gSTSEARCHList.Add(@"BYZ+DC");

				gSTList.Add(@"DC");           // the septuagint apocrypha
				gSTSEARCHList.Add(@"DC");

				if (gSTSEARCHList.Contains("GRK"))
					gSTSEARCHList.Add(@"LXX+GRK");
				if (gSTSEARCHList.Contains("BYZ"))
					gSTSEARCHList.Add(@"LXX+BYZ");

				if (gStandardGreekFont == null)
				{
					// get standard font settings for this language
					var scrLanguage = lxx.Language;
					gStandardGreekFont = new Font(scrLanguage.FontName, scrLanguage.FontSize);
				}
			}

			// look for the syriac peshitta
			var syriac = ScrTextCollection.Find("SYR");

			if (syriac != null)
			{
				gSTList.Add(@"SYR");
				gSTSEARCHList.Add(@"SYR");

				// get standard font settings for this language
				var scrLanguage = syriac.Language;
				gStandardSyriacFont = new Font(scrLanguage.FontName, scrLanguage.FontSize);
			}
		}

		/// <summary> Joins the source lemma list to the target lemma list.
		/// Target columns indices are given by the original source columns
		/// (stored with the lemmas attached) sorted with the Greek sort order
		/// for the source language. </summary>
		/// <param name="tScriptureTexts"> Merged texts e.g. "GRK+DC" or "LXX+GRK"</param>
		public void JoinLemmaLists(string tScriptureTexts)
		{
			if (lemmasBySource.ContainsKey(tScriptureTexts))
				return;

			var allLemmas = new List<string>();
			var allLemmasSimple = new List<string>();
			var overflowLemmas = new List<string>();

			switch (tScriptureTexts)
			{
				case "GRK+DC":
					allLemmas.AddRange(lemmasBySource["GRK"]);
					overflowLemmas.AddRange(lemmasBySource["DC"]);
					break;
				case "BYZ+DC":
					allLemmas.AddRange(lemmasBySource["BYZ"]);
					overflowLemmas.AddRange(lemmasBySource["DC"]);
					break;
				case "LXX+GRK":
					allLemmas.AddRange(lemmasBySource["LXX"]);
					overflowLemmas.AddRange(lemmasBySource["GRK"]);
					break;
				case "LXX+BYZ":
					allLemmas.AddRange(lemmasBySource["LXX"]);
					overflowLemmas.AddRange(lemmasBySource["BYZ"]);
					break;
				default:
					return;
			}

			foreach (var s in overflowLemmas)
				if (allLemmas.IndexOf(s) == -1) allLemmas.Add(s);

			// create sortable strings out of lemmas
			for (var i = 0; i < allLemmas.Count; i++)
			{
				var numAsString = allLemmas[i];
				// Prefixes each lemma with a 40-character sort key. The Substring(40) below relies
				// on that exact width to recover the lemma.
				numAsString = StringUtils.ConvertGreek2Number(numAsString, 40);
				allLemmas[i] = numAsString + allLemmas[i];
			}

			// sort by converted string
			allLemmas.Sort();

			// overwrite all entries with simple text, construct simple lemma list
			for (var i = 0; i < allLemmas.Count; i++)
			{
				var withoutConvertedStringL = allLemmas[i];
				withoutConvertedStringL = withoutConvertedStringL.Substring(40);

				allLemmas[i] = withoutConvertedStringL;
				allLemmasSimple.Add(Simplify.Greek(withoutConvertedStringL));
			}

			lemmasBySource[tScriptureTexts] = allLemmas;
			lemmasSimpleBySource[tScriptureTexts] = allLemmasSimple;
		}

		/// <summary>The string without its "&lt;...&gt;" parts (a lemma's or form's homonym number or note)</summary>
		public static string RemoveBrackets(string tString) => RemoveBrackets(tString, "<", ">");

		public static string RemoveBrackets(string tString, string tOpeningBracket,
			string tClosingBracket)
		{
			var foo = "";
			return RemoveBrackets(tString, tOpeningBracket, tClosingBracket, ref foo);
		}


		/// <summary>
		/// Removes every opening...closing pair from left to right and appends the inner text to
		/// tBracketString with no separator. An opening bracket without a later closing one stops
		/// the removal there.
		/// </summary>
		public static string RemoveBrackets(string tString, string tOpeningBracket,
			string tClosingBracket, ref string tBracketString)
		{
			while (true)
			{
				var start = tString.IndexOf(tOpeningBracket, StringComparison.Ordinal);
				if (start == -1)
					break;
				var end = tString.IndexOf(tClosingBracket, start + 1, StringComparison.Ordinal);
				if (end == -1)
					break;

				tBracketString = tBracketString + tString.Substring(start + tOpeningBracket.Length,
					end - start - tOpeningBracket.Length);
				tString = tString.Substring(0, start) + tString.Substring(end + tClosingBracket.Length);
			}

			return tString;
		}

		/// <summary>
		/// Appends the typed character, then applies the autocorrect of the current input language.
		/// STANDARD, or any other value, leaves the string as typed.
		/// </summary>
		public static string ProcessKey(string tString, char tChar)
		{
			AutoCorrectAdapter ac = null;
			switch (gInputLanguage)
			{
				case HEBREW: ac = AutoCorrectAdapter.Hebrew; break;
				case GREEK: ac = AutoCorrectAdapter.Greek; break;
				case SYRIAC: ac = AutoCorrectAdapter.Syriac; break;
			}

			tString += tChar;
			if (ac != null && ac.AutoCorrect(tString, tString.Length, out var foo, out var bar))
				tString = foo;
			return tString;
		}

		/// <summary> Gets a list of all references for a given form </summary>
		/// <param name="tText">Scripture text language</param>
		/// <param name="tForm">Form to search for</param>
		/// <returns> The references </returns>
		public List<string> GetReferencesFromForms(Enum<TextSource> tText, string tForm)
		{
			var refs = new List<string>();
			var tBookString = GetDefaultBookString(tText.InternalValue);
			if (String.IsNullOrEmpty(tBookString))
				return refs;    // all-books-string needs to be set up for language

			var scrText = owningSLT.GetTextForSource(tText);
			if (scrText == null)
				return refs;

			var refsFile = GetTagFile(tText, "DB");
			var fileLoad = scrText.FileManager.ReadAllText(refsFile);
			var refsText = StringUtils.Crlf + fileLoad;

			if (String.IsNullOrEmpty(refsText))
				return refs;

			// for hebrew
			if (tForm.IndexOf('?') > -1)
				tForm = tForm.Replace('?', '.');

			// look up references
			tForm = @"\r\n" + tForm;
			var regex = new Regex(tForm);
			foreach (Match match in regex.Matches(refsText))
			{
				var pos1 = match.Index;
				if (pos1 + 2 >= refsText.Length)
					continue;

				var pos2 = refsText.IndexOf(StringUtils.Crlf, pos1 + 2);
				if (pos2 <= -1)
					continue;

				var line = refsText.Substring(pos1 + 2, pos2 - pos1 - 2);
				var bits = line.Split('\t');

				if (bits.Length >= 2)
				{
					var book = int.Parse(bits[1].Substring(0, 3));
					if (book <= 0 || book > tBookString.Length || tBookString[book - 1] != '1')
						continue;

					var refString = bits[1].Substring(4);
					refString = refString.Trim();
					var refa = refString.Split(" ".ToCharArray());

					foreach (var s in refa)
						refs.Add(book.ToString("000") + s);
				}
			}
			return refs;
		}

		/// <summary> Convert tanslated reference codes into a list of VerseRef objects </summary>
		/// <param name="tText"> Text for which reference are converted (decides on versification done) </param>
		/// <param name="tRefList"> List of reference infromation lines as stored in the TAG and .DB files </param>
		/// <returns> List of verses </returns>
		public static List<VerseRef> ReferenceCodes2ListOfVerseRef(Enum<TextSource> tText, List<string> tRefList)
		{
			var refV = new List<VerseRef>();

			var sltRef = new SLTReference();

			foreach (var x in tRefList.Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)))
			{
				sltRef.Parse(x.Trim());

				if (tText.IsHebrewOrAramaic())
				{
					var vr = new VerseRef(sltRef.Book, sltRef.Chapter, sltRef.Verse, ScrVers.Original);
					if (vr.Valid)
						refV.Add(vr);
				}
				else if (tText.IsNTGreek())
				{
					refV.Add(new VerseRef(sltRef.Book, sltRef.Chapter, sltRef.Verse,
						sltRef.Book <= 66 ? ScrVers.Original : ScrVers.Septuagint));
				}
				// need to use a different versification because of bookslot offsets
				else if (tText.IsGreek())
				{
					var vr = new VerseRef(sltRef.Book, sltRef.Chapter, 0, ScrVers.Septuagint);

					switch (sltRef.SubVerse)
					{
						case 0:
						case 1:
							vr.Verse = sltRef.Verse.ToString();
							break;
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
						case 8:
						case 9:
						case 10:
							// Sub-verses 2 to 10 become letters 'a' to 'i' (2 + 95 = 97 = 'a').
							// From 11 on, the offset is 96, so 11 gives 'k' and 'j' is never
							// produced.
							vr.Verse = sltRef.Verse + char.ConvertFromUtf32(sltRef.SubVerse + 95);
							break;
						default:
							vr.Verse = sltRef.Verse + char.ConvertFromUtf32(sltRef.SubVerse + 96);
							break;
					}
					refV.Add(vr);
				}
				else if (tText == TextSource.Syriac)
				{
					// Only the first Syriac reference is converted, because the loop ends right
					// after it.
					refV.Add(new VerseRef(sltRef.Book, sltRef.Chapter, sltRef.Verse, new ScrVers(syriacVersificationName)));
					// rest of versification of Syriac is not known then
					break;
				}
			}

			return refV;
		}

		/// <summary> Set standard fonts for class </summary>
		public static void LoadFontSettings()
		{
			ErrorUtils.IgnoreErrors("Setting fonts is not critical", () =>
			{
				var font = Settings.Default.SLTGreekFont;

				// A stored Galatia SIL choice is replaced by the Greek font of the installed text.
				if (font != null && font.Name.Equals(@"Galatia SIL"))
					Settings.Default.SLTGreekFont = gStandardGreekFont;

				// Any font still unset falls back to the standard font found by
				// InitializeSourceTexts, which may itself be null.
				gGreekFont = Settings.Default.SLTGreekFont ?? gStandardGreekFont;
				gHebrewFont = Settings.Default.SLTHebrewFont ?? gStandardHebrewFont;
				gSyriacFont = Settings.Default.SLTSyriacFont ?? gStandardSyriacFont;

				font = Settings.Default.SLTGreekLemmaFont;

				if (font != null && font.Name.Equals(@"Galatia SIL"))
					Settings.Default.SLTGreekLemmaFont = gStandardGreekFont;

				gGreekLemmaFont = Settings.Default.SLTGreekLemmaFont ?? gStandardGreekFont;
				gHebrewLemmaFont = Settings.Default.SLTHebrewLemmaFont ?? gStandardHebrewFont;
				gSyriacLemmaFont = Settings.Default.SLTSyriacLemmaFont ?? gStandardSyriacFont;
				gStandardFont = Settings.Default.SLTStandardFont ?? new Font(@"Arial", 11f);
			});
		}

		/// <summary> merge two bookstrings </summary>
		/// <param name="tOldString"> First book string </param>
		/// <param name="tNewString"> Second book string </param>
		/// <returns> the merged book string </returns>
		public static string MergeBookStrings(string tOldString, string tNewString)
		{
			var retVal = "";

			var l = tNewString.Length > tOldString.Length ? tNewString.Length : tOldString.Length;
			for (var i = 0; i < l; i++)
			{
				var ins = (tNewString.Length > i) && (tNewString.Substring(i, 1) == @"1") ||
						  (tOldString.Length > i) && (tOldString.Substring(i, 1) == @"1");
				retVal += ins ? @"1" : @"0";
			}
			return retVal;
		}

		/// <summary> Delete all differing items from two book strings - i.e. find the common all-books string </summary>
		/// <param name="tOldString"> First book string </param>
		/// <param name="tNewString"> Second book string </param>
		/// <returns> Shared string </returns>
		public static string ShareBookStrings(string tOldString, string tNewString)
		{
			var retVal = "";

			var l = tNewString.Length > tOldString.Length ? tNewString.Length : tOldString.Length;
			for (var i = 0; i < l; i++)
			{
				var ins = (tNewString.Length > i) && (tOldString.Length > i) && (tNewString[i] == '1') && (tOldString[i] == '1');
				retVal += ins ? @"1" : @"0";
			}
			return retVal;
		}

		/// <summary> Gets the all-books bookstring for a given scripture text </summary>
		/// <param name="tText"> The text in question </param>
		/// <returns> Bookstring </returns>
		public static string GetBookstring(string tText)
		{
			switch (tText)
			{
				case @"ARM":
					return gARMBookString;
				case @"HEB":
					return gHEBBookString;
				case @"GRK":
					return gGRKBookString;
				case @"BYZ":
					return gGRKBookString;
				case @"LXX":
					return gLXXBookString;
				case @"SYR":
					return gSYRBookString;
				case @"DC":
					return gDCBookString;
				case @"GRK+DC":
				case @"BYZ+DC":
					// Combined texts cover the union of their parts' books.
					return MergeBookStrings(gGRKBookString, gDCBookString);
				case @"LXX+GRK":
				case @"LXX+BYZ":
					return MergeBookStrings(gLXXBookString, gGRKBookString);
				default:
					return "";
			}
		}

		public static int CountSelectedBooks(string tBookstring)
		{
			return tBookstring.Count(c => c == '1');
		}

		/// <summary>
		/// An empty selection returns the same list instance unfiltered. Each reference must start
		/// with a three-digit book number.
		/// </summary>
		public static List<string> ApplyBookSelection(List<string> tReferences, string tBookString)
		{
			if (String.IsNullOrEmpty(tBookString))
				return tReferences;

			var refList = new List<string>();

			foreach (var reference in tReferences)
			{
				var book = int.Parse(reference.Substring(0, 3));
				if (tBookString.Length >= book && tBookString[book - 1] == '1')
					refList.Add(reference);
			}
			return refList;
		}

		public static int CountSharedBooks(string tString1, string tString2)
		{
			if (String.IsNullOrEmpty(tString1) || String.IsNullOrEmpty(tString2))
				return 0;

			// Only positions present in both strings are compared.
			if (tString1.Length > tString2.Length)
				tString1 = tString1.Substring(0, tString2.Length);
			else if (tString2.Length > tString1.Length)
				tString2 = tString2.Substring(0, tString1.Length);

			var count = 0;

			for (var i = 0; i < tString1.Length; i++)
				if (tString1[i] == '1' && tString2[i] == '1')
					count++;
			return count;
		}

		/// <summary>
		/// Splits a standard-format line into marker and content. For example, "\v 1 text" gives
		/// marker "\v" and "1 text". A line without a leading backslash has no marker and returns
		/// the whole trimmed line.
		/// </summary>
		public static string ParseSFMLine(string tLine, out string tMarker)
		{
			tLine = tLine.Trim();

			string result;

			if (tLine.IndexOf('\\') == 0)
			{
				var pos = tLine.IndexOf(' ');
				if (pos == -1)
				{
					tMarker = tLine;
					result = "";
				}
				else
				{
					tMarker = tLine.Substring(0, pos);
					result = tLine.Substring(pos + 1).Trim();
				}
			}
			else
			{
				tMarker = "";
				result = tLine;
			}
			return result;
		}
	}
}
