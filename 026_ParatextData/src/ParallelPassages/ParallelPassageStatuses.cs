using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.Data.ParallelPassages
{
	/// <summary>
	/// Which verses of parallel passages a project has approved, with their text at approval (to tell when a verse
	/// changed since). Kept in the project's "ParallelPassageStatus.xml" (Verse elements with Ref, Passage and Text).
	/// </summary>
	public class ParallelPassageStatuses
	{
		public const string FileName = "ParallelPassageStatus.xml";

		private static readonly Dictionary<string, ParallelPassageStatuses> statuses = new Dictionary<string, ParallelPassageStatuses>();
		private readonly ScrText scrText;
		/// <summary>Approved verses by passage (its verses) and verse, with the verse text then.</summary>
		private readonly Dictionary<string, string> approved = new Dictionary<string, string>();

		private ParallelPassageStatuses(ScrText scrText)
		{
			this.scrText = scrText;
			if (!scrText.FileManager.Exists(FileName))
				return;
			foreach (XElement elem in XDocument.Parse(scrText.FileManager.ReadAllText(FileName)).Root.Elements("Verse"))
				approved[(string)elem.Attribute("Passage") + "#" + (string)elem.Attribute("Ref")] = (string)elem.Attribute("Text") ?? "";
		}

		public static ParallelPassageStatuses Get(ScrText scrText)
		{
			lock (statuses)
			{
				ParallelPassageStatuses result;
				if (!statuses.TryGetValue(scrText.Directory, out result))
					statuses[scrText.Directory] = result = new ParallelPassageStatuses(scrText);
				return result;
			}
		}

		/// <summary>True for states the user can change (approve or take back).</summary>
		public static bool IsSettableState(PassageStates state)
		{
			return state == PassageStates.UncheckedText || state == PassageStates.CheckedText || state == PassageStates.OutdatedText;
		}

		private static string Key(VerseRef verse, List<VerseRef> passageVerses)
		{
			return string.Join(",", passageVerses.Select(v => v.ToString())) + "#" + verse;
		}

		/// <summary>True when the book is not among those chosen for checking parallel passages.</summary>
		public bool IsIgnoredBook(int bookNum)
		{
			return !scrText.Settings.ParallelPassagesBooks.IsSelected(bookNum);
		}

		/// <summary>State of the verse of the passage in the project.</summary>
		public PassageStates GetPassageState(VerseRef verse, List<VerseRef> passageVerses)
		{
			BookSet planned = ProjectProgressInfo.Load(scrText).PlannedBooks;
			if (planned.Count > 0 && !planned.IsSelected(verse.BookNum) || IsIgnoredBook(verse.BookNum))
				return PassageStates.IgnoredText;
			string text = scrText.Parser.GetVerseText(verse);
			if (string.IsNullOrWhiteSpace(text))
				return PassageStates.MissingText;
			string approvedText;
			if (!approved.TryGetValue(Key(verse, passageVerses), out approvedText))
				return PassageStates.UncheckedText;
			return approvedText == text ? PassageStates.CheckedText : PassageStates.OutdatedText;
		}

		/// <summary>Approves the verse of the passage (with its text now), or takes the approval back.</summary>
		public void SetPassageState(VerseRef verse, List<VerseRef> passageVerses, PassageStates state)
		{
			string key = Key(verse, passageVerses);
			if (state == PassageStates.CheckedText)
				approved[key] = scrText.Parser.GetVerseText(verse) ?? "";
			else
				approved.Remove(key);
			Save();
		}

		/// <summary>The verse's text when it was approved in the passage (no text when it is not approved).</summary>
		public IGetText GetPreviousPassageVersion(VerseRef verse, List<VerseRef> passageVerses)
		{
			string approvedText;
			approved.TryGetValue(Key(verse, passageVerses), out approvedText);
			return new ParallelPassagePreviousVersion(approvedText == null ? null : VerseAsChapterText(verse, approvedText));
		}

		/// <summary>A verse's text as the text of its chapter, for comparing versions of it.</summary>
		public static string VerseAsChapterText(VerseRef verse, string text)
		{
			return "\\c " + verse.ChapterNum + "\n\\v " + verse.Verse + " " + (text ?? "");
		}

		/// <summary>The text of a verse when its passage was approved (as its chapter's text).</summary>
		public class ParallelPassagePreviousVersion : IGetText
		{
			private readonly string text;

			public ParallelPassagePreviousVersion(string text)
			{
				this.text = text;
			}

			public event EventHandler<TextChangedEventArgs> TextChanged { add { } remove { } }

			public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
			{
				return text ?? "";
			}
		}

		private void Save()
		{
			var root = new XElement("ParallelPassageStatus", approved.OrderBy(a => a.Key).Select(a =>
			{
				int separator = a.Key.LastIndexOf('#');
				return new XElement("Verse", new XAttribute("Passage", a.Key.Substring(0, separator)),
					new XAttribute("Ref", a.Key.Substring(separator + 1)), new XAttribute("Text", a.Value));
			}));
			using (WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(scrText, FileName), "Passages", null, false))
			{
				scrText.FileManager.WriteAllText(FileName, new XDocument(root).ToString());
				writeLock.NotifyChange();
			}
		}
	}
}
