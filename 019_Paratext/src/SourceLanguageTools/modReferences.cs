/*
 * Converts Bible references among a fixed-width numeric form, a compact form where each field is
 * one character offset by 32, and typed lists such as "GEN 1:1-3;". For the text types both
 * handle, InterpreteCode and Encode mirror each other. Chapter and verse numbers above 90 are
 * split into a flag character and a remainder. ParseReferenceString expands typed lists into
 * single verses, and ConvertReferencesForBT formats references through SLTReference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	internal static class modReferences
	{
		private const string tBookString = "GEN EXO LEV NUM DEU JOS JDG RUT 1SA 2SA 1KI 2KI 1CH 2CH EZR NEH EST JOB PSA PRO ECC SNG ISA JER LAM EZK DAN HOS JOL AMO OBA JON MIC NAM HAB ZEP HAG ZEC MAL MAT MRK LUK JHN ACT ROM 1CO 2CO EPH GAL PHP COL 1TH 2TH 1TI 2TI TIT PHM HEB JAS 1PE 2PE 1JN 2JN 3JN JUD REV";

		/// <summary>
		/// References of 17 or 18 characters are read as fixed-width decimal fields: book 3,
		/// chapter 3, verse 3, subverse 2, word 2, morpheme 2. The 18-character form first loses
		/// its first character. Any other reference is read one character per value, minus 32.
		/// Outputs that the chosen branch does not set keep the caller's values, and an unlisted
		/// tText sets only the book.
		/// </summary>
		public static void InterpreteCode(string tText, string tRef, ref int tB, ref int tC, ref int tV, ref int tSubV, ref int tW, ref int tM)
		{
			try
			{
				// ignore the {n} textual markers
				var i = tRef.IndexOf('{');
				if (i > -1) tRef = tRef.Substring(0, i);
				if (tRef.Length == 17 || tRef.Length == 18)
				{
					if (tRef.Length == 18) tRef = tRef.Substring(1);
					tB = int.Parse(tRef.Substring(0, 3));
					tC = int.Parse(tRef.Substring(3, 3));
					tV = int.Parse(tRef.Substring(6, 3));
					tSubV = int.Parse(tRef.Substring(9, 2));
					tW = int.Parse(tRef.Substring(11, 2));
					tM = int.Parse(tRef.Substring(13, 2));
				}
				else
				{
					var s = tRef.Substring(0, 1);
					tB = s[0] - 32;
					switch (tText)
					{
						case "HEB":
						case "ARM":
						case "SYR":
						case "BIBLE":
						case "BIBLE+DC":
							var ic = tRef[1] - 32;
							tC = tRef[2] - 32;
							// The flag character is 1 for numbers up to 90 and 2 above them. For
							// example, chapter 119 arrives as flag 2 and 29, giving 29 + 90 = 119.
							if (ic > 1) tC = tC + 90;
							var iv = tRef[3] - 32;
							tV = tRef[4] - 32;
							if (iv > 1) tV = tV + 90;
							if (tRef.Length > 5) tW = tRef[5] - 32;
							if (tRef.Length > 6) tM = tRef[6] - 32;
							break;
						case "GRK":
							tC = tRef[1] - 32;
							tV = tRef[2] - 32;
							tW = tRef.Length > 3 ? tRef[3] - 32 : 0;
							break;
						case "LXX":
						case "LXX+NT":
						case "DC":
							var icc = tRef[1] - 32;
							tC = tRef[2] - 32;
							if (icc > 1) tC = tC + 90;
							var ivv = tRef[3] - 32;
							tV = tRef[4] - 32;
							if (ivv > 1) tV = tV + 90;
							// Here the subverse and word are required, so a shorter reference
							// fails on indexing and surfaces as the ArgumentException below.
							tSubV = tRef[5] - 32;
							tW = tRef[6] - 32;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				throw new ArgumentException("Invalid reference, Text = " + tText + " Ref = " + tRef, ex);
			}
		}

		/// <summary>
		/// Fields sit one character apart: book 0–1, chapter 3–5, verse 7–9, subverse 11–12, word
		/// 14–15, morpheme 17–18. A field is read only if the string reaches its end. A missing
		/// book, chapter or verse defaults to 1, and the other fields default to 0.
		/// </summary>
		public static void InterpreteNumeric(string tRef,
			out int tB, out int tC, out int tV, out int tSubV, out int tW, out int tM)
		{
			tW = tRef.Length >= 16 ? StringUtils.ParseDecimalString(tRef.Substring(14, 2)) : 0;
			tM = tRef.Length >= 19 ? StringUtils.ParseDecimalString(tRef.Substring(17, 2)) : 0;
			tSubV = tRef.Length >= 13 ? StringUtils.ParseDecimalString(tRef.Substring(11, 2)) : 0;
			tV = tRef.Length >= 10 ? StringUtils.ParseDecimalString(tRef.Substring(7, 3)) : 1;
			tC = tRef.Length >= 6 ? StringUtils.ParseDecimalString(tRef.Substring(3, 3)) : 1;
			tB = tRef.Length >= 2 ? StringUtils.ParseDecimalString(tRef.Substring(0, 2)) : 1;
		}

		/// <summary>
		/// Builds the compact form that InterpreteCode reads. A tW of -1 omits the word and
		/// morpheme characters, and a tM of -1 omits only the morpheme. For unlisted text types
		/// tRef is left as passed in.
		/// </summary>
		public static void Encode(string tText, ref string tRef, int tB, int tC, int tV, int tSubV, int tW, int tM)
		{
			int oldC;
			int oldV;
			switch (tText)
			{
				case "HEB":
				case "ARM":
				case "SYR":
				case "BIBLE":
				case "BIBLE+DC":
					int jc = 1;
					int jv = 1;
					if (tC <= 90)
						oldC = tC;
					else
					{
						oldC = tC - 90;
						jc = 2;
					}
					if (tV <= 90)
						oldV = tV;
					else
					{
						oldV = tV - 90;
						jv = 2;
					}

					if (tW == -1)
						tRef = String.Format("{0}{1}{2}{3}{4}", new object[] {(char) (tB + 32), (char) (jc + 32), (char) (oldC + 32), (char) (jv + 32), (char) (oldV + 32)});
					else if (tM == -1)
						tRef = String.Format("{0}{1}{2}{3}{4}{5}", new object[] {(char) (tB + 32), (char) (jc + 32), (char) (oldC + 32), (char) (jv + 32), (char) (oldV + 32), (char) (tW + 32)});
					else
						tRef = String.Format("{0}{1}{2}{3}{4}{5}{6}", new object[] {(char)(tB + 32), (char) (jc + 32), (char) (oldC + 32), (char) (jv + 32), (char) (oldV + 32), (char) (tW + 32), 
							(char) (tM + 32)});
					break;
				case "GRK":
					if (tW == -1)
						tRef = String.Format("{0}{1}{2}", (char) (tB + 32), (char) (tC + 32), (char) (tV + 32));
					else
						tRef = String.Format("{0}{1}{2}{3}", new object[] {(char) (tB + 32), (char) (tC + 32), (char) (tV + 32), (char) (tW + 32)});
					break;
				case "LXX":
				case "LXX+NT":
					int jma = 1;
					int jma2 = 1;
					if (tC <= 90)
						oldC = tC;
					else
					{
						oldC = tC - 90;
						jma = 2;
					}
					if (tV <= 90)
						oldV = tV;
					else
					{
						oldV = tV - 90;
						jma2 = 2;
					}
					// A subverse of 0 is stored as 1. If the remainders exceed 176 or 150, tRef is
					// left unchanged.
					if (tSubV == 0) tSubV = 1;
					if (oldV <= 176 && oldC <= 150)
					{
						if (tW == -1)
							tRef = String.Format("{0}{1}{2}{3}{4}{5}", new object[] {(char) (tB + 32), (char) (jma + 32), (char) (oldC + 32), (char) (jma2 + 32), (char) (oldV + 32), 
								(char) (tSubV + 32)});
						else
							tRef = String.Format("{0}{1}{2}{3}{4}{5}{6}", new object[] {(char) (tB + 32), (char) (jma + 32), (char) (oldC + 32), (char) (jma2 + 32), (char) (oldV + 32), 
								(char) (tSubV + 32), (char) (tW + 32)});
					}
					break;
			}
		}

		/// <summary>
		/// Reads a list such as "GEN 1:1-3; 2:5" one character at a time. Digits build a number,
		/// '.' or ':' makes it the chapter (kept in tPreviousVerse), and '-' makes it a range
		/// start. A ',' or ';' then emits "GEN 1:1", "GEN 1:2", "GEN 1:3", "GEN 2:5". Book and
		/// chapter carry over to later entries, and other characters are ignored.
		/// </summary>
		public static List<string> ParseReferenceString(string tString)
		{
			double tPreviousVerse = 0;
			double tLoop = 0;
			var currentBook = string.Empty;
			var result = new List<string>();
			var currentNr = string.Empty;
			if (!string.IsNullOrEmpty(tString))
			{
				tString = tString.ToUpperInvariant();
				if (tString.Substring(tString.Length - 1) != ";") tString = tString + ";";
				while (tString.Length > 0)
				{
					// A book code is taken when the first three characters occur in tBookString.
					// Four characters are then skipped, which assumes one separator after the
					// code.
					if ((tString.Length > 3) && (tBookString.IndexOf(tString.Substring(0, 3),StringComparison.Ordinal) > -1))
					{
						currentBook = tString.Substring(0, 3);
						tString = tString.Substring(4);
					}
					string isChar = tString.Substring(0, 1);
					tString = tString.Substring(1).Trim();
					switch ((int) isChar[0])
					{
						case 48:
						case 49:
						case 50:
						case 51:
						case 52:
						case 53:
						case 54:
						case 55:
						case 56:
						case 57:
							currentNr = currentNr + isChar;
							break;
						case 44:
							if (tLoop > 0)
							{
								double tEnd = int.Parse(currentNr);
								// A range whose start is not below its end emits nothing.
								if (tLoop < tEnd)
								{
									for (double lp = tLoop; lp <= tEnd; lp++)
									{
										result.Add(
											(currentBook + " " + (tPreviousVerse).ToString() + ":" + (lp).ToString()).Trim());
									}
								}
							}
							else
							{
								double tCurrentVerse = int.Parse(currentNr);
								result.Add(
									(currentBook + " " + (tPreviousVerse).ToString() + ":" + (tCurrentVerse).ToString()).
										Trim());
							}
							tLoop = 0;
							currentNr = "";
							break;
						case 45:
							tLoop = int.Parse(currentNr);
							currentNr = "";
							break;
						case 46:
						case 58:
							tPreviousVerse = StringUtils.ParseDecimalString(currentNr);
							currentNr = "";
							break;
						case 59:
							if (tLoop > 0)
							{
								double tEnd = int.Parse(currentNr);
								if (tLoop < tEnd)
								{
									for (double lp = tLoop; lp <= tEnd; lp++)
									{
										result.Add(
											(currentBook + " " + (tPreviousVerse).ToString() + ":" +
											 (lp).ToString()).Trim());
									}
								}
							}
							else
							{
								double tCurrentVerse = int.Parse(currentNr);
								result.Add(
									(currentBook + " " + (tPreviousVerse).ToString() + ":" + (tCurrentVerse).ToString()).
										Trim());
							}
							tLoop = 0;
							currentNr = "";
							break;
					}
				}
			}
			return (result);
		}

		/// <summary>
		/// Parses each string with one reused SLTReference and appends its AsString form plus Word,
		/// Morpheme and Position in brackets, joined by spaces. Null or empty input gives an empty
		/// string.
		/// </summary>
		public static string ConvertReferencesForBT(List<string> tIN)
		{
			var result = string.Empty;
			var tRef = new SLTReference();

			if (tIN != null && tIN.Count > 0)
			{
				foreach (string i in tIN)
				{
					tRef.Parse(i);
					var Att = tRef.AsString() + "[" + tRef.Word + "," + tRef.Morpheme + "," + tRef.Position + "]";
					result = result + " " + Att;
				}
			}
			return (result.Trim());
		}
	}
}
