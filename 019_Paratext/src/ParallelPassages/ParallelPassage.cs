using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data;
using Paratext.Data.ParallelPassages;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ParallelPassages
{
	/// <summary>
	/// A parallel passage as the parallel passages window shows it: its verses (the head first) and, for each text
	/// compared, the words of each verse with the text's approval state; ToXml gives what ParallelPassageView.xslt draws.
	/// </summary>
	public class ParallelPassage
	{
		public ParallelPassage(SLTParallelPassage passage, List<ScrText> scrTexts)
		{
			Passage = passage;
			// The head verse first, then the others in catalogue order; each text's ParallelVerses has the same order.
			var verses = passage.VersesAndParallels.Where(v => v.Verse.Equals(passage.FullHeadReference))
				.Concat(passage.VersesAndParallels.Where(v => !v.Verse.Equals(passage.FullHeadReference))).ToList();
			Verses = verses.Select(v => new ParallelPassageVerse(v.Verse.ToString(), v.Parallel)).ToList();
			Texts = scrTexts.Select(s => new ParallelText(s, verses.Select(v => v.Verse).ToList(), passage.Verses)).ToList();
		}

		public SLTParallelPassage Passage { get; }

		/// <summary>The verses of the passage, the head first</summary>
		public List<ParallelPassageVerse> Verses { get; }

		/// <summary>A row (or column) per text compared</summary>
		public List<ParallelText> Texts { get; }

		public XElement ToXElement()
		{
			return new XElement("ParallelPassage",
				new XAttribute("reference", Passage.FullHeadReference.ToString()),
				new XAttribute("type", Passage.PassageType.ToString()),
				new XElement("Verses", Verses.Select(v => new XElement("Verse", new XAttribute("verse", v.Verse),
					new XAttribute("parallel", v.Parallel ?? "")))),
				new XElement("Texts", Texts.Select(t => t.ToXElement())));
		}

		public string ToXml()
		{
			return ToXElement().ToString();
		}
	}

	/// <summary>The passages the window exports or prints, one after another</summary>
	public class ParallelPassages
	{
		public List<ParallelPassage> Passages { get; } = new List<ParallelPassage>();

		public string ToXml()
		{
			return new XElement("ParallelPassages", Passages.Select(p => p.ToXElement())).ToString();
		}
	}

	/// <summary>A verse of a passage and how closely it parallels the others in the original language</summary>
	public class ParallelPassageVerse
	{
		public ParallelPassageVerse(string verse, string parallel)
		{
			Verse = verse;
			Parallel = parallel;
		}

		public string Verse { get; }
		public string Parallel { get; }
	}

	/// <summary>One text of a parallel passage: its verses and what the user may do with them</summary>
	public class ParallelText
	{
		public ParallelText(ScrText scrText, List<VerseRef> verses, List<VerseRef> passageVerses)
		{
			ScrText = scrText;
			ScrTextId = scrText.Guid;
			ScrTextName = scrText.Name;
			var statuses = ParallelPassageStatuses.Get(scrText);
			ParallelVerses = verses.Select(v => new ParallelVerse(scrText, v, statuses.GetPassageState(v, passageVerses))).ToList();
		}

		public ScrText ScrText { get; }
		public HexId ScrTextId { get; }
		public string ScrTextName { get; }
		public bool ProjectApprovable { get; set; }
		/// <summary>"true" or "false" for a source language text the user can collapse, "NA" for other texts</summary>
		public string Collapsed { get; set; } = "NA";
		public bool AllIgnored { get; set; }
		public bool AllChecked { get; set; }
		public bool AnyOutdated { get; set; }
		public bool CanApproveRow { get; set; }
		/// <summary>"row" (the text approved as a whole) or "column" (each verse approved alone)</summary>
		public string TextViewType { get; set; } = "row";
		/// <summary>The verses of the text, in the order of the passage's Verses (the head first)</summary>
		public List<ParallelVerse> ParallelVerses { get; }

		public XElement ToXElement()
		{
			var language = ScrText.Settings.LanguageID?.Id ?? "";
			return new XElement("Text",
				new XAttribute("scrTextName", ScrTextName),
				new XAttribute("scrTextId", ScrTextId.ToString()),
				new XAttribute("language", language),
				new XAttribute("rtl", ScrText.Language?.RightToLeft == true ? "true" : "false"),
				new XAttribute("projectApprovable", ProjectApprovable ? "true" : "false"),
				new XAttribute("collapsed", Collapsed ?? "NA"),
				new XAttribute("allIgnored", AllIgnored ? "true" : "false"),
				new XAttribute("allChecked", AllChecked ? "true" : "false"),
				new XAttribute("anyOutdated", AnyOutdated ? "true" : "false"),
				new XAttribute("canApproveRow", CanApproveRow ? "true" : "false"),
				new XAttribute("viewType", TextViewType ?? "row"),
				ParallelVerses.Select(v => v.ToXElement()));
		}
	}

	/// <summary>A verse of one text of a parallel passage: its words and approval state</summary>
	public class ParallelVerse
	{
		public ParallelVerse(ScrText scrText, VerseRef verse, PassageStates sourceStatus)
		{
			Verse = verse.ToString();
			SourceStatus = sourceStatus;
			VerseRef textRef = verse.Clone();
			textRef.ChangeVersification(scrText.Settings.Versification);
			Words = new List<ParallelWord>();
			if (!scrText.BookPresent(textRef.BookNum))
				return;
			var tokens = scrText.Parser.GetVerseTokens(textRef, false, false);
			if (tokens == null)
				return;
			string gloss = null;
			foreach (UsfmToken token in tokens.Tokens)
			{
				// A word of a source language text may carry its gloss on its \w marker.
				if (token.Type == UsfmTokenType.Character)
					gloss = token.GetAttribute(new Enum<AttributeName>("gloss"));
				else if (token.Type == UsfmTokenType.End)
					gloss = null;
				else if (token.Type == UsfmTokenType.Text)
					Words.AddRange(token.Text.Split(new[] { ' ', '\n', '\r', '\t' }, System.StringSplitOptions.RemoveEmptyEntries)
						.Select(w => new ParallelWord(w, string.IsNullOrEmpty(gloss) ? null : gloss)));
			}
		}

		/// <summary>The verse shown in this slot (Original versification)</summary>
		public string Verse { get; set; }
		public PassageStates SourceStatus { get; }
		public bool CanApproveColumn { get; set; }
		public bool VerseEditable { get; set; }
		public string Tooltip { get; set; }
		/// <summary>Text of the edit link (null: the verse can't be edited here)</summary>
		public string EditLink { get; set; }
		public List<ParallelWord> Words { get; }

		public XElement ToXElement()
		{
			return new XElement("ParallelVerse",
				new XAttribute("verse", Verse ?? ""),
				new XAttribute("status", SourceStatus == PassageStates.CheckedText ? "CheckedText" : SourceStatus.ToString()),
				new XAttribute("canApproveColumn", CanApproveColumn ? "true" : "false"),
				new XAttribute("verseEditable", VerseEditable ? "true" : "false"),
				Tooltip == null ? null : new XAttribute("tooltip", Tooltip),
				EditLink == null ? null : new XAttribute("editLink", EditLink),
				Words.Select(w => new XElement("Word", w.Gloss == null ? null : new XAttribute("gloss", w.Gloss), w.Text)));
		}
	}

	/// <summary>A word of a verse with its gloss (source language texts)</summary>
	public class ParallelWord
	{
		public ParallelWord(string text, string gloss)
		{
			Text = text;
			Gloss = gloss;
		}

		public string Text { get; }
		public string Gloss { get; set; }
	}
}
