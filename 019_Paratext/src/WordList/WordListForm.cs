/*
 * Lists the words of a project's word source with their counts, and shows the verses of the
 * selected word. The list can be narrowed by a spelling-status filter, by a book portion and by
 * the text typed in the filter box. LoadWords builds the list from the occurrences cache and runs
 * again on every change to the filter box. Selecting a word fills the verse list from the same
 * occurrences, and double-clicking a verse moves the window's reference there. A window restored
 * from a memento finds its project in SetState and then loads its words in LoadMemento.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Words;
using Paratext.SubsystemInterfaces;
using Paratext.WordList.Filters;
using ParatextBase;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.WordList
{
	/// <summary>The word list of a project: its words with their number of occurrences, and the verses of the selected
	/// word.</summary>
	public class WordListForm : ParatextWindow
	{
		private ScrText scrText;
		private WordListSource source;
		private OccurrencesFilter filter;
		private BookPriority bookPortion;
		/// <summary>
		/// Maps each word to its occurrences; LoadWords replaces it, and the verse list reads it.
		/// </summary>
		private Dictionary<string, WordOccurrences> occurrences = new Dictionary<string, WordOccurrences>();

		/// <summary>Used when the window is restored from a memento.</summary>
		public WordListForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public WordListForm(ScrText scrText, WordListSource source, InitialFilterOption initialFilter = InitialFilterOption.None,
			BookPriority bookPortion = null) : this()
		{
			this.scrText = scrText;
			// When no source is given, DefaultWordListSource supplies the words.
			this.source = source ?? new DefaultWordListSource();
			this.bookPortion = bookPortion;
			filter = CreateFilter(scrText, initialFilter);
			LoadWords();
			UpdateWindowTitle();
		}

		/// <summary>Opens the word list of the project at the verse (in the main window when there is one).</summary>
		public static void Display(ScrText scrText, WordListSource source, VerseRef verse, Enum<ScrollGroup> scrollGroup,
			InitialFilterOption initialFilter = InitialFilterOption.None, BookPriority bookPortion = null)
		{
			var form = new WordListForm(scrText, source, initialFilter, bookPortion);
			// The reference and scroll group are set before the window is shown.
			form.Reference = verse;
			form.ScrollingGroup = scrollGroup;
			var windows = MainWindow.BaseWindows;
			// Without the main window's base windows, the form is shown on its own.
			if (windows == null)
			{
				form.Show();
				return;
			}
			windows.AddWindow(form);
			windows.ShowWindow(form);
		}

		/// <summary>
		/// Any option other than the three spelling options gives null, and LoadWords then applies
		/// no filter.
		/// </summary>
		private static OccurrencesFilter CreateFilter(ScrText scrText, InitialFilterOption initialFilter)
		{
			switch (initialFilter)
			{
				case InitialFilterOption.IncorrectSpelled: return new SpellingStatusFilter(scrText, SpellingStatusType.Incorrect);
				case InitialFilterOption.CorrectNoSuggestions: return new SpellingStatusFilter(scrText, SpellingStatusType.Unknown);
				case InitialFilterOption.ExceptionDictionarySpellings: return new SpellingStatusFilter(scrText, SpellingStatusType.Correct);
				default: return null;
			}
		}

		public override ScrText ScriptureText => scrText;

		private void LoadWords()
		{
			var cache = WordOccurrencesCache.Get(scrText);
			// Without a book portion, the book number passed is 0.
			occurrences = cache.GetOccurrences(bookPortion?.BookNum ?? 0);
			source.Load(scrText, occurrences);
			IEnumerable<string> words = source.Words;
			if (bookPortion != null && !bookPortion.IsWholeBook)
			{
				// A portion that covers only part of a book keeps just the words with at least one
				// verse in its chapters.
				var chapters = bookPortion.GetChapterList(-1);
				words = words.Where(w => occurrences.TryGetValue(w, out var occ) && occ.Verses.Any(v => chapters.Contains(v.ChapterNum)));
			}
			string text = txtFilter.Text.Trim();
			lstWords.BeginUpdate();
			lstWords.Items.Clear();
			foreach (string word in words.OrderBy(w => w, StringComparer.CurrentCulture))
			{
				occurrences.TryGetValue(word, out WordOccurrences occ);
				// A word missing from occurrences is tested as an empty WordOccurrences, so the
				// filter never receives null.
				if (filter != null && !filter.Accept(occ ?? new WordOccurrences(word)))
					continue;
				// This is a case-insensitive substring test: typing "lov" keeps both "Love" and
				// "beloved".
				if (text.Length > 0 && word.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) < 0)
					continue;
				// The second column shows the count, which is 0 for a word with no occurrences
				// entry.
				lstWords.Items.Add(new ListViewItem(new[] { word, (occ?.Count ?? 0).ToString() }));
			}
			lstWords.EndUpdate();
		}

		private void lstWords_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The verse list is cleared first, so it stays empty whenever no word is selected.
			lstVerses.Items.Clear();
			// An item's Text is its first column, which holds the word.
			string word = lstWords.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Text;
			if (word != null && occurrences.TryGetValue(word, out WordOccurrences occ))
				lstVerses.Items.AddRange(occ.AllVerseCounts.Select(v => (object)new VerseItem(v.Key, v.Value)).ToArray());
		}

		private void lstVerses_DoubleClick(object sender, EventArgs e)
		{
			if (lstVerses.SelectedItem is VerseItem item)
				Reference = item.VerseRef;
		}

		public override void Save()
		{
		}

		public override bool PrepareToClose() => true;

		public override void UpdateWindowTitle()
		{
			// This still works while scrText or source is null: the name part is then empty and
			// the default title is used.
			Text = scrText?.Name + ": " + (source?.Title ?? Localizer.Str("WordListForm_85", "Wordlist"));
		}

		/// <summary>
		/// Only the window size goes into the memento.
		/// </summary>
		protected override ParatextWindowMemento CreateMementoInternal() => new WordListFormMemento { Size = Size };

		protected override void SetState(ParatextWindowMemento memento)
		{
			scrText = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
			// A restored window always uses the default source, with no filter and no book
			// portion, so LoadWords lists every word that source gives.
			source = new DefaultWordListSource();
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			LoadWords();
			UpdateWindowTitle();
		}

		private sealed class VerseItem
		{
			public VerseItem(VerseRef verseRef, int count)
			{
				VerseRef = verseRef;
				Count = count;
			}

			public VerseRef VerseRef { get; }
			private int Count { get; }
			/// <summary>
			/// A verse with 3 occurrences shows its reference followed by " (3)"; a verse with a
			/// single occurrence shows the reference alone.
			/// </summary>
			public override string ToString() => VerseRef + (Count > 1 ? " (" + Count + ")" : "");
		}

		#region Windows Form Designer generated code

		private TextBox txtFilter;
		private ListView lstWords;
		private ListBox lstVerses;

		private void InitializeComponent()
		{
			txtFilter = new TextBox { Dock = DockStyle.Top };
			txtFilter.TextChanged += (s, e) => LoadWords();
			var split = new SplitContainer { Dock = DockStyle.Fill };
			lstWords = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
			lstWords.Columns.Add("Word", 150);
			lstWords.Columns.Add("Count", 60);
			lstWords.SelectedIndexChanged += lstWords_SelectedIndexChanged;
			lstVerses = new ListBox { Dock = DockStyle.Fill };
			lstVerses.DoubleClick += lstVerses_DoubleClick;
			split.Panel1.Controls.Add(lstWords);
			split.Panel2.Controls.Add(lstVerses);
			Controls.Add(split);
			Controls.Add(txtFilter);
			ClientSize = new System.Drawing.Size(500, 400);
		}

		#endregion
	}
}
