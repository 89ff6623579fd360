/*
 * Searches a lexicon's lexemes by headword, lexical form, alternate form or gloss in a chosen
 * language and lists the sorted matches in a virtual HTML list. The constructor builds one
 * LanguageInfo for the scripture language and one for each lexicon language that has a matching
 * project, each holding its own collator and string searcher. Changing the text or the language
 * calls PerformSearch, which indexes lexemes into the searchers, then searches, sorts and
 * refreshes the list. Indexing and searching stop early while a key press is waiting, and
 * indexedLexemeCount lets a later call resume indexing where it stopped. After the dialog closes,
 * callers read SelectedLexeme, CreateRequested and LexemeForm.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.LexicalContracts;
using PtxUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Linguistics
{
	/// <summary>
	/// Find Lexeme form
	/// </summary>
	public partial class FindLexemeForm : Form
	{
		/// <summary>
		/// Passed as both the lower and upper filter bound to PeekMessage, so only key-down
		/// messages are looked at.
		/// </summary>
		private const uint WM_KEYDOWN = 0x0100;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool PeekMessage(
			ref Win32Message msg, IntPtr hWnd, uint wFilterMin, uint wFilterMax, uint wFlag);

		// Win32 Message structure
		public struct Win32Message
		{
			/// <summary>
			/// The fields follow the Win32 MSG layout in order, and C# structs are laid out
			/// sequentially by default, so this order must not change.
			/// </summary>
			public IntPtr hwnd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public int pt_x;
			public int pt_y;
		}

		private readonly LanguageInfo scrLangInfo;
		private readonly string scrLanguageName;
		/// <summary>
		/// Phrases are left out here; lexemes are indexed in array order.
		/// </summary>
		private readonly Lexeme[] lexemes;
		/// <summary>
		/// Index of the next lexeme to add to the searchers; it persists across searches, so an
		/// interrupted IndexLexemes resumes there and no lexeme is added twice.
		/// </summary>
		private int indexedLexemeCount;
		private bool associatedLexiconExists;
		private bool createRequested;
		/// <summary>
		/// Matches the list rows one to one: row i renders results[i], and SelectedLexeme reads
		/// from it.
		/// </summary>
		private readonly List<Lexeme> results;
		/// <summary>
		/// Keyed by language id; glosses in languages missing from this map are neither indexed nor
		/// displayed.
		/// </summary>
		private readonly Dictionary<string, LanguageInfo> languages;

		/// <summary>
		/// Hidden default constructor
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		FindLexemeForm()
		{
			InitializeComponent();

			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Create a Search Lexicon form
		/// </summary>
		/// <param name="initialText"></param>
		/// <param name="scrText"></param>
		/// <param name="lexicon"></param>
		public FindLexemeForm(string initialText, ScrText scrText, LexiconV2 lexicon)
			: this()
		{
			scrLanguageName = scrText.DisplayLanguageName;
			scrLangInfo = new LanguageInfo(
				scrText.Settings.LanguageID.Id,
				scrText.DisplayLanguageName,
				ParatextStringCollator.CreateStringCollator(scrText));
			// The scripture language is the first combo item, so SelectedIndex = 0 below selects
			// it.
			langComboBox.Items.Add(scrLangInfo);

			languages = new Dictionary<string, LanguageInfo>();
			associatedLexiconExists = scrText.Settings.AssociatedLexicalProject.IsValid;

			languages[scrText.Settings.LanguageID.Id] = scrLangInfo;
			var scrTexts = ScrTextCollection.ScrTextsWithUniqueLanguages(false)
				.ToDictionary(st => st.Settings.LanguageID.Id);
			foreach (string lang in lexicon.ValidLanguages)
			{
				if (scrTexts.TryGetValue(lang, out var st))
				{
					LanguageInfo info = new LanguageInfo(st.Settings.LanguageID.Id,
						st.DisplayLanguageName, ParatextStringCollator.CreateStringCollator(scrText));
					languages[st.Settings.LanguageID.Id] = info;
					langComboBox.Items.Add(info);
				}
			}

			// Theme tokens such as (color:text_normal) are replaced with the current theme's
			// colors before the CSS is applied.
			resultsList.Css =
				Theme.Current.ReplaceTokens(@" 
td { border-bottom: 1px solid (color:background_darker_gray); }
tr.unselected { color: (color:text_normal); background: (color:background_window); }
tr.selected { color: (color:text_normal); background: (color:background_yellow); }
.header { font-family: Arial; font-weight: bold; background-color: (color:background_gray); font-size: 8pt; }"
				+ CSSCreator.CreateLanguagesCss(FontFamily.Families.Select(x => x.Name), null, false, true), true);

			StringBuilder headerHtml = new StringBuilder();
			headerHtml.AppendFormat("<td width=\"34%\" class=\"header\">{0}</td>",
				Localizer.Str("FindLexemeForm_1", "Headword").EscapeHtml());
			headerHtml.AppendFormat("<td width=\"33%\" class=\"header\">{0}</td>",
				Localizer.Str("FindLexemeForm_2", "Allomorphs").EscapeHtml());
			headerHtml.AppendFormat("<td width=\"33%\" class=\"header\">{0}</td>",
				Localizer.Str("FindLexemeForm_3", "Glosses").EscapeHtml());
			resultsList.HeaderHtml = headerHtml.ToString();

			lexemes = lexicon.Lexemes.Where(l => l.Type != LexemeType.Phrase).ToArray();
			results = new List<Lexeme>();
			// Setting the index raises SelectedIndexChanged, which sets the font and runs a first
			// search; setting Text then raises TextChanged, which searches again and updates the
			// Create button.
			langComboBox.SelectedIndex = 0;
			findTextBox.Text = initialText;
			// Selects the whole initial text so typing replaces it.
			findTextBox.Select(0, findTextBox.Text.Length);
		}

		/// <summary>
		/// Get the selected lexeme
		/// </summary>
		public Lexeme SelectedLexeme
		{
			get { return (resultsList.SelectedIndex != -1) ? results[resultsList.SelectedIndex] : null; }
		}

		/// <summary>
		/// The user requested a new entry to be created.
		/// </summary>
		public bool CreateRequested => createRequested;

		/// <summary>
		/// The find text as typed, available to callers as the form for a new entry when
		/// CreateRequested is set.
		/// </summary>
		public string LexemeForm
		{
			get { return findTextBox.Text; }
		}

		private void langComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var langInfo = (LanguageInfo)langComboBox.SelectedItem;
			var lang = ScrTextCollection.GetLanguage(langInfo.LanguageId, false);
			findTextBox.Font = new Font(lang.FontName, lang.FontSize);
			findTextBox.RightToLeft = lang.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
			PerformSearch();
		}

		private void findTextBox_TextChanged(object sender, EventArgs e)
		{
			PerformSearch();
			// Create needs both non-empty text and a valid associated lexical project.
			btnCreate.Enabled = findTextBox.Text.Length > 0 && associatedLexiconExists;
		}

		private void PerformSearch()
		{
			// If indexing stopped for a key press, the message was left in the queue, so the
			// ShouldAbort check below also returns true.
			IndexLexemes();

			if (ShouldAbort())
				return;

			var langInfo = (LanguageInfo)langComboBox.SelectedItem;
			// The query is lowercased, and each searcher matches it against any part of the
			// strings it has indexed.
			List<Lexeme> list = langInfo.Searcher.Search(findTextBox.Text.ToLowerInvariant()).ToList();

			if (ShouldAbort())
				return;

			// Orders by citation form, or lexical form when there is none, using the language's
			// collator; ties go by homograph number, so two "bank" entries numbered 2 and 1 end up
			// as 1, 2.
			list.Sort((x, y) =>
				{
					int res = langInfo.Collator.Compare(x.CitationForm ?? x.LexicalForm, y.CitationForm ?? y.LexicalForm);
					return (res != 0) ? res : x.HomographNumber.CompareTo(y.HomographNumber);
				});

			if (ShouldAbort())
				return;

			// Reached only if nothing aborted, so an interrupted search leaves the previous
			// results on screen.
			results.Clear();
			results.AddRange(list);
			resultsList.ItemCount = results.Count;
			okButton.Enabled = resultsList.SelectedIndex != -1;
		}

		private void IndexLexemes()
		{
			int i = 0;
			for (; indexedLexemeCount < lexemes.Length; indexedLexemeCount++)
			{
				// The queue is checked at i = 0, 50, 100 and so on, which keeps PeekMessage calls
				// rare; breaking leaves indexedLexemeCount at the lexeme not yet indexed.
				if (i++ % 50 == 0 && ShouldAbort())
					break;

				Lexeme lexeme = lexemes[indexedLexemeCount];
				// Empty citation forms are skipped, but the lexical form and every alternate form
				// are always indexed under the scripture language.
				if (!string.IsNullOrEmpty(lexeme.CitationForm))
					scrLangInfo.Searcher.Add(lexeme, lexeme.CitationForm);
				scrLangInfo.Searcher.Add(lexeme, lexeme.LexicalForm);
				foreach (string alternateForm in lexeme.AlternateForms)
					scrLangInfo.Searcher.Add(lexeme, alternateForm);
				foreach (LanguageText gloss in lexeme.Senses.SelectMany(s => s.Glosses))
				{
					LanguageInfo langInfo;
					// Each gloss goes into the searcher of its own language.
					if (languages.TryGetValue(gloss.Language, out langInfo))
						langInfo.Searcher.Add(lexeme, gloss.Text);
				}
			}
		}

		private void resultsList_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			Lexeme lexeme = results[e.Index];
			StringBuilder sb = new StringBuilder();
			sb.Append("<td width=\"34%\" valign=\"top\">");
			sb.AppendFormat("<div><span class=\"language_{0}\">{1}", scrLanguageName,
				e.EscapeHtml(lexeme.DisplayString));
			// The homograph number appears as a subscript only when it is nonzero.
			if (lexeme.HomographNumber != 0)
				sb.AppendFormat("<sub>{0}</sub>", lexeme.HomographNumber);
			sb.Append("</span></div></td>");
			sb.Append("<td width=\"33%\" valign=\"top\">");
			sb.Append("<div>");
			bool first = true;
			foreach (var alt in lexeme.AlternateForms)
			{
				if (!first)
					sb.Append(", ");
				sb.AppendFormat("<span class=\"language_{0}\">{1}</span>", scrLanguageName, e.EscapeHtml(alt));
				first = false;
			}
			sb.Append("</div></td>");
			sb.Append("<td width=\"33%\" valign=\"top\">");
			sb.Append("<div>");
			first = true;
			// Uses the same language filter as IndexLexemes, so only the glosses that can be
			// searched are shown.
			foreach (var gloss in lexeme.Senses.SelectMany(s => s.Glosses).Where(g => languages.ContainsKey(g.Language)))
			{
				if (!first)
					sb.Append(", ");
				sb.AppendFormat("<span class=\"language_{0}\">{1}</span>",
					languages[gloss.Language].LanguageId, e.EscapeHtml(gloss.Text));
				first = false;
			}
			sb.Append("</div></td>");
			e.Html = sb.ToString();
		}

		private void resultsList_SelectedIndexChanged(object sender, EventArgs e)
		{
			okButton.Enabled = resultsList.SelectedIndex != -1;
		}

		private void resultsList_ItemChosen(object sender, EventArgs e)
		{
			// Closes with OK only when a row is actually selected.
			if (resultsList.SelectedIndex != -1)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private static bool ShouldAbort()
		{
			// Returns true while a WM_KEYDOWN is waiting in this thread's queue; flag 0 leaves the
			// message there, so the text box still receives the key.
			Win32Message msg = new Win32Message();
			return PeekMessage(ref msg, IntPtr.Zero, WM_KEYDOWN, WM_KEYDOWN, 0);
		}

		private void btnCreate_Click(object sender, EventArgs e)
		{
			// The flag tells callers to create a new entry from LexemeForm instead of using
			// SelectedLexeme.
			DialogResult = DialogResult.OK;
			createRequested = true;
		}

		/// <summary>
		/// Per-language search state: ToString gives the combo box display name, the collator
		/// orders results, and the searcher matches any part of the indexed strings.
		/// </summary>
		private class LanguageInfo
		{
			private readonly string languageId;
			private readonly string name;
			private readonly IComparer<string> collator;
			private readonly StringSearcher<Lexeme> searcher;

			public LanguageInfo(string languageId, string name, IComparer<string> collator)
			{
				this.languageId = languageId;
				this.name = name;
				this.collator = collator;
				// The searcher is built with the same collator that sorts the results.
				searcher = new StringSearcher<Lexeme>(SearchType.AnyPart, collator);
			}

			public string LanguageId => languageId;

			public IComparer<string> Collator => collator;

			public StringSearcher<Lexeme> Searcher => searcher;

			public override string ToString()
			{
				return name;
			}
		}
	}
}
