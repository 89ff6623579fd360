using System;
using System.Collections.Generic;

namespace ConcordanceTool.CutStrings
{
	/// <summary>
	/// Contains minor data on how words that are commonly cut out of cut strings are inserted
	/// back in.
	/// </summary>
	public class CutWordData
	{
		/// <summary>
		/// Keys are lower-cased words; the cutter looks them up in lower case.
		/// </summary>
		public Dictionary<string, CutWord> CutWords = new Dictionary<string, CutWord>();

		public CutWordData()
		{
		}
	}

	public class CutWord
	{
		public String Word;
		/// <summary>
		/// Score for a string cut before this word, and with this word before the selection.
		/// </summary>
		public double SB;
		/// <summary>
		/// Score for a string cut before this word, and with this word after the selection.
		/// </summary>
		public double SA;
		/// <summary>
		/// Score for a string cut after this word, and with this word before the selection.
		/// </summary>
		public double EB;
		/// <summary>
		/// Score for a string cut after this word, and with this word after the selection.
		/// </summary>
		public double EA;

		/// <summary>
		/// All four scores come from CutWordAnalyzer as smoothed estimates between 0 and 1.
		/// </summary>
		public CutWord(String word, double sb, double sa, double eb, double ea)
		{
			this.Word = word;
			this.SB = sb;
			this.SA = sa;
			this.EB = eb;
			this.EA = ea;
		}
	}
}
