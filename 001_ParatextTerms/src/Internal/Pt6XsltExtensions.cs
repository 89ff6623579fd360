using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Static helpers that reshape imported term data into the forms the terms store reads:
	/// reference lists into BBBCCCVVV numbers and renderings into a double-bar list.
	/// </summary>
	internal class Pt6XsltExtensions
	{
		/// <summary>
		/// Converts references in PT6 format to BBBCCCVVV numbers.
		/// </summary>
		public static string NormalizeReferences(string refStr)
		{
			// Tokens are space-separated; a token without a colon sets the book for every
			// following chapter:verse token, so "GEN 1:1,3 2:4" yields three references in GEN.
			string[] refs = refStr.Split(' ');
			string currentBook = "";
			StringBuilder listOfBBBCCCVVV = new StringBuilder();
			foreach (string strRef in refs)
			{
				if (!strRef.Contains(':')) // it's a book abbreviation
					currentBook = strRef;
				else
				{
					// Both ';' and ':' split the token, so only tokens giving exactly a chapter
					// and a verse list are used; any other shape is skipped silently.
					string[] bookAndVerses = strRef.Split(new char[] { ';', ':' },
						StringSplitOptions.RemoveEmptyEntries);
					if (bookAndVerses.Length == 2)
					{
						List<int> verses = GetVerses(bookAndVerses[1]);
						foreach (int verse in verses)
						{
							if (listOfBBBCCCVVV.Length > 0)
								listOfBBBCCCVVV.Append(' ');
							string strCurrentRef = currentBook + " " + bookAndVerses[0] + ":" + verse;
							listOfBBBCCCVVV.Append(new VerseRef(strCurrentRef).BBBCCCVVV);
						}
					}
				}
			}

			return listOfBBBCCCVVV.ToString();
		}

		/// <summary>
		/// Converts from Xml format of renderings in TriGlot to PT6 format in which each
		/// rendering is separated by ||
		/// </summary>
		public static string ConvertRenderings(string renderingsStr)
		{
			// Every comma becomes "||", so a comma inside a single rendering is also split.
			return renderingsStr.Replace(",", "||");
		}

		/// <summary>
		/// Convert a string of verse numbers, or verse number ranges delimited by comma and hyphen to
		/// a list of ints that represent the verse numbers
		/// </summary>
		/// <param name="verseStr">May look like "1,3-7,10"</param>
		private static List<int> GetVerses(string verseStr)
		{
			List<int> outputVerses = new List<int>();
			StringBuilder verse = new StringBuilder();
			bool inRange = false;

			// Digits accumulate until a ',' or '-' closes the number; any other non-digit is
			// ignored unless a range is open.
			foreach (char ch in verseStr)
			{
				if (Char.IsDigit(ch))
					verse.Append(ch);
				else if (inRange)
				{
					// A non-digit while a range is open closes it and is otherwise consumed, so in
					// "3-7,10" the comma after 7 does not store a verse, but 10 is still stored at
					// the end.
					outputVerses.AddRange(CreateRange(outputVerses.Last(), verse));
					inRange = false;
				}
				else if (ch == ',') // Store the verse number
				{
					outputVerses.Add(Int32.Parse(verse.ToString()));
					verse.Length = 0;
				}
				else if (ch == '-') // Store the verse number and start a range
				{
					outputVerses.Add(Int32.Parse(verse.ToString()));
					verse.Length = 0;
					inRange = true;
				}
			}
			// Flushes the last number or open range, so "1,3-7" ends with 3 through 7.
			if (inRange)
				outputVerses.AddRange(CreateRange(outputVerses.Last(), verse));
			else if (verse.Length > 0)
				outputVerses.Add(Int32.Parse(verse.ToString()));

			return outputVerses;
		}

		/// <summary>
		/// Yields rangeStart+1 through the end because the start was already added; "3-7" adds
		/// 4,5,6,7. An end not above the start adds nothing. Clears the buffer for the next number.
		/// </summary>
		static IEnumerable<int> CreateRange(int rangeStart, StringBuilder rangeEndStr)
		{
			int rangeEnd = Int32.Parse(rangeEndStr.ToString());
			rangeEndStr.Length = 0;

			for (int i = rangeStart; i < rangeEnd; i++)
				yield return i + 1;
		}
	}
}
