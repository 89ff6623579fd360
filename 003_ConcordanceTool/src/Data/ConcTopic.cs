/*
 * A topic holds its title, description, notes, entries and the ids of the topics it points to by
 * See. One regular expression splits a title into an optional leading number, its text and an
 * optional trailing "(n)". The Title properties return these parts, and CompareTitles orders
 * titles by them in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace ConcordanceTool.Data
{
	public class ConcTopic
	{
		[XmlElement("Id")]
		public int Id;

		[XmlElement("Title")]
		public string Title = "";

		/// <summary>
		/// Group 1 is all but a trailing "(n)", group 2 a leading number made of digits, spaces,
		/// commas and periods, group 3 the text, and group 4 the "(n)": "12 Apostles (2)" gives "12
		/// ", "Apostles " and "(2)".
		/// </summary>
		static Regex TitleRegex = new Regex("^((\\d[\\d ,\\.]*)?(.*?))(\\(\\d+\\))?$");

		[XmlElement("Description")]
		public string Description = "";

		[XmlElement("Notes")]
		public string Notes = "";

		[XmlElement("Sees")]
		public List<int> See = new List<int>();

		[XmlElement("Entries")]
		public List<ConcEntry> Entries = new List<ConcEntry>();

		/// <summary>
		/// This is the generalized form that is used for comparison of keyterms in different store and resource files.
		/// </summary>
		[XmlElement("GeneralizedForm")]
		public string GeneralizedForm = "";

		/// <summary>
		/// Returns itself as a string (using the Title).
		/// </summary>
		public override string ToString()
		{
			return Title;
		}

		/// <summary>
		/// Returns true iff the topic includes a reference to this scripture verse
		/// reference.
		/// </summary>
		/// <param name="verseRef"></param>
		/// <returns></returns>
		public bool IsVerseReferenced(string verseRef)
		{
			foreach (ConcEntry entry in Entries)
				if (entry.VerseRef.Equals(verseRef))
					return true;

			return false;
		}

		public string TitleWithoutOptionalNumber
		{
			get
			{
				Match m = TitleRegex.Match(Title);
				return m.Groups[1].Value.TrimEnd();
			}
		}

		public int TitleOptionalNumber
		{
			get
			{
				Match m = TitleRegex.Match(Title);
				string numberString = m.Groups[4].Value;
				int number = -1;
				// The Substring drops the parentheses; -1 means the title has no trailing number.
				if (numberString.Length > 0)
					number = int.Parse(numberString.Substring(1, numberString.Length - 2));
				return number;
			}
		}

		public string TitleAsNumber
		{
			get
			{
				Match m = TitleRegex.Match(Title);
				return m.Groups[2].Value.TrimEnd();
			}
		}

		public string TitleAfterNumber
		{
			get
			{
				Match m = TitleRegex.Match(Title);
				return m.Groups[3].Value.TrimEnd();
			}
		}

		public static int CompareTitles(Concordance conc, string x, string y)
		{
			// Titles prior to the notification of updates being analyzed.
			if (x.StartsWith("*") && !y.StartsWith("*"))
				return 1;

			if (!x.StartsWith("*") && y.StartsWith("*"))
				return -1;

			// With both titles starred or neither, one leading "*" is dropped so the rest compares
			// as an ordinary title.
			if (x.StartsWith("*"))
				x = x.Substring(1);
			if (y.StartsWith("*"))
				y = y.Substring(1);

			Match mX = TitleRegex.Match(x);
			Match mY = TitleRegex.Match(y);

			string numStringX = mX.Groups[2].Value.TrimEnd();
			string numStringY = mY.Groups[2].Value.TrimEnd();
			// Leading numbers compare numerically, so "2 Kings" comes before "10 Kings"; a title
			// without one gets int.MinValue and sorts first.
			int cmp = GetAsNumber(numStringX).CompareTo(GetAsNumber(numStringY));
			if (cmp != 0)
				return cmp;

			string strX = mX.Groups[3].Value.TrimEnd();
			string strY = mY.Groups[3].Value.TrimEnd();
			cmp = conc.StringComparer.Compare(strX.Replace(',', ' '), strY.Replace(',', ' '));
			if (cmp != 0)
				return cmp;

			string tempStrX = mX.Groups[4].Value;
			int numberX = -1;
			if (tempStrX.Length > 0)
				numberX = int.Parse(tempStrX.Substring(1, tempStrX.Length - 2));

			string tempStrY = mY.Groups[4].Value;
			int numberY = -1;
			if (tempStrY.Length > 0)
				numberY = int.Parse(tempStrY.Substring(1, tempStrY.Length - 2));

			// An absent "(n)" counts as -1, so "Love" sorts before "Love (1)".
			cmp = numberX.CompareTo(numberY);
			return cmp;
		}

		private static int GetAsNumber(string x)
		{
			// Separators are removed, so "1,000" and "1.000" both read as 1000; text that doesn't
			// parse gives int.MinValue.
			x = x.Replace(".", "");
			x = x.Replace(",", "");
			x = x.Replace(" ", "");
			int value;
			if (int.TryParse(x, out value))
				return value;
			return int.MinValue;
		}
	}
}
