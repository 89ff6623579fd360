using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// A source-language text shown by the source language tools, with the lemma and tag search over it.
	/// Setting <see cref="Reference"/> reads its chapter into the display lists the interlinear window builds its
	/// page from: <see cref="DisplayWord"/> holds the markers ("\v" followed by the verse number, "\p", "\q1", ...,
	/// "\s$", "\ms$", "\r$" for a heading kept in its own list) and the words, each word with the callers
	/// ("{f1}", "{x1}", "{t1}") of the notes after it; <see cref="DisplayLTG"/> holds, at the same index, "W" followed
	/// by the word's "lemma|form|gloss" (empty for markers). A word's lemma, form and gloss are the lemma, x-morph and
	/// x-gloss attributes of its \w marker.
	/// </summary>
	public class SLT
	{
		/// <summary>Markers, words with attributes, notes and cross references of a chapter's USFM</summary>
		private static readonly Regex usfmItem = new Regex(
			@"\\w\s+(?<word>[^|\\]*)\|(?<attrs>[^\\]*)\\w\*|\\(?<note>[fx])\s+\S+\s*(?<content>.*?)\\\k<note>\*|" +
			@"\\v\s+(?<verse>\S+)|\\c\s+\S+|\\(?:id|ide|h|toc\d|mt\d?|rem|sts)\s[^\r\n]*|" +
			@"\\(?<heading>ms|s|r)\d?[ \t]+(?<text>[^\r\n\\]*)|\\\+?(?<para>\w+)\*?",
			RegexOptions.Compiled | RegexOptions.Singleline);
		private static readonly Regex attribute = new Regex(@"([-\w]+)\s*=\s*""([^""]*)""", RegexOptions.Compiled);
		/// <summary>The line breaks the interlinear window knows; any other paragraph marker starts a paragraph ("\p"), a
		/// character marker is dropped (its text stays)</summary>
		private static readonly string[] lineMarkers = { "p", "m", "q", "q1", "q2", "q3", "d", "nb" };
		private static readonly Regex otherParagraph = new Regex(@"^(p\w*|q\d*|li\d*|mi|pc|b)$", RegexOptions.Compiled);

		private VerseRef reference;

		public SLT()
		{
			SearchModule = new SearchModule(this);
		}

		/// <summary>The text of the source read from the project (or resource) given</summary>
		public SLT(Enum<TextSource> source, ScrText baseScrText) : this()
		{
			Source = source;
			BaseScrText = baseScrText;
		}

		public SearchModule SearchModule { get; }

		/// <summary>The source the text is of (HEB, GRK, LXX, ...)</summary>
		public Enum<TextSource> Source { get; }

		/// <summary>The project the text is read from</summary>
		public ScrText BaseScrText { get; }

		public List<string> DisplayWord { get; } = new List<string>();
		public List<string> DisplayLTG { get; } = new List<string>();
		/// <summary>The footnotes of the chapter, each "{n}" followed by its text (n the caller number of "{fn}")</summary>
		public List<string> DisplayNotes { get; } = new List<string>();
		/// <summary>The cross references of the chapter, each "{n}" followed by its text (n of "{xn}")</summary>
		public List<string> DisplayCrossReferences { get; } = new List<string>();
		/// <summary>Each heading of a kind is its marker padded to three characters followed by its text, in text order</summary>
		public List<string> DisplaySectionHeadings { get; } = new List<string>();
		public List<string> DisplayMajorSectionHeadings { get; } = new List<string>();
		public List<string> DisplayParallelReferences { get; } = new List<string>();

		/// <summary>What went wrong when the chapter of the reference could not be read</summary>
		public string ErrorContent { get; private set; } = "";

		/// <summary>The reference shown; a new book or chapter is read into the display lists</summary>
		public VerseRef Reference
		{
			get { return reference; }
			set
			{
				bool newChapter = reference.IsDefault || reference.BookNum != value.BookNum || reference.ChapterNum != value.ChapterNum;
				reference = value;
				if (newChapter && !value.IsDefault)
					ReadChapter();
			}
		}

		/// <summary>The installed project holding the source's text and its lemma/tag files (null when not installed)</summary>
		public ScrText GetTextForSource(Enum<TextSource> source) => SLTUtils.GetDictionaryScrText(source.InternalValue);

		/// <summary>
		/// The textual commentary of the chapter: the chapter's part of the book file "BOOK.SFM" in the text's folder
		/// "{source}TC" (entries begin with "\tc n"); empty when there is none.
		/// </summary>
		public string GetTC
		{
			get
			{
				string file = Path.Combine(Source.InternalValue + "TC", reference.Book + ".SFM");
				if (BaseScrText == null || !BaseScrText.FileManager.Exists(file))
					return "";
				string text = BaseScrText.FileManager.ReadAllText(file);
				Match chapter = Regex.Match(text, @"\\c\s+" + reference.ChapterNum + @"\s(.*?)(?=\\c\s|$)", RegexOptions.Singleline);
				return chapter.Success ? chapter.Groups[1].Value : "";
			}
		}

		/// <summary>The lines of entry n of the commentary (from its "\tc n" line to the next entry), empty when none</summary>
		public static string GetVerseTC(string tTC, int n)
		{
			Match entry = Regex.Match(tTC ?? "", @"\\tc\s+" + n + @"\s(.*?)(?=\\tc\s|$)", RegexOptions.Singleline);
			return entry.Success ? entry.Groups[1].Value : "";
		}

		/// <summary>True when the alternate text (the other Old Testament text: Hebrew or Septuagint) has the book</summary>
		public bool CheckAlternate(VerseRef vr)
		{
			int book = vr.BookNum;
			return book >= 1 && book <= SearchModule.gHEBBookString.Length && SearchModule.gHEBBookString[book - 1] == '1' &&
				SearchModule.gLXXBookString[book - 1] == '1';
		}

		private void ReadChapter()
		{
			foreach (var list in new[] { DisplayWord, DisplayLTG, DisplayNotes, DisplayCrossReferences, DisplaySectionHeadings,
				DisplayMajorSectionHeadings, DisplayParallelReferences })
				list.Clear();
			ErrorContent = "";
			string usfm;
			try
			{
				usfm = BaseScrText?.GetText(reference, true, false) ?? "";
			}
			catch (Exception e)
			{
				ErrorContent = e.Message;
				return;
			}
			if (usfm == "")
			{
				ErrorContent = string.Format(NetLoc.Localizer.Str("{0} is not in {1}"), reference, BaseScrText?.Name);
				return;
			}

			int textStart = 0;
			foreach (Match m in usfmItem.Matches(usfm))
			{
				AddWords(usfm.Substring(textStart, m.Index - textStart), "W");
				textStart = m.Index + m.Length;
				if (m.Groups["word"].Success)
				{
					var attrs = attribute.Matches(m.Groups["attrs"].Value).Cast<Match>()
						.ToDictionary(a => a.Groups[1].Value, a => a.Groups[2].Value);
					string ltg = "W" + Attr(attrs, "lemma") + "|" + Attr(attrs, "x-morph") + "|" + Attr(attrs, "x-gloss");
					AddWords(m.Groups["word"].Value, ltg);
				}
				else if (m.Groups["note"].Success)
				{
					var notes = m.Groups["note"].Value == "f" ? DisplayNotes : DisplayCrossReferences;
					string caller = (notes.Count + 1).ToString();
					notes.Add("{" + caller + "}" + m.Groups["content"].Value.Trim());
					// The caller goes after the word before the note
					int last = DisplayWord.FindLastIndex(w => !w.StartsWith("\\"));
					if (last >= 0 && DisplayWord.Skip(last).All(w => !w.StartsWith("\\v")))
						DisplayWord[last] += "{" + m.Groups["note"].Value + caller + "}";
				}
				else if (m.Groups["verse"].Success)
				{
					Add("\\v", "");
					Add(m.Groups["verse"].Value, "");
				}
				else if (m.Groups["heading"].Success)
				{
					string marker = m.Groups["heading"].Value;
					var headings = marker == "ms" ? DisplayMajorSectionHeadings : marker == "s" ? DisplaySectionHeadings : DisplayParallelReferences;
					headings.Add(marker.PadRight(3) + m.Groups["text"].Value.Trim());
					Add("\\" + marker + "$", "");
				}
				else if (m.Groups["para"].Success && !m.Value.EndsWith("*"))
				{
					string marker = m.Groups["para"].Value;
					if (lineMarkers.Contains(marker))
						Add("\\" + marker, "");
					else if (otherParagraph.IsMatch(marker))
						Add("\\p", "");
				}
			}
			AddWords(usfm.Substring(textStart), "W");
		}

		private static string Attr(Dictionary<string, string> attrs, string name) =>
			attrs.TryGetValue(name, out string value) ? value : "";

		private void AddWords(string text, string ltg)
		{
			foreach (string word in text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				Add(word, ltg);
		}

		private void Add(string word, string ltg)
		{
			DisplayWord.Add(word);
			DisplayLTG.Add(ltg);
		}
	}

	internal static class SLTStringExtensions
	{
		/// <summary>The string trimmed; null stays null</summary>
		public static string SafeTrim(this string s) => s?.Trim();
	}
}
