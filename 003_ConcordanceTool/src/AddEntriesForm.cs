using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using CBUtilities;
using ConcordanceTool.Data;
using CBUtilities.Data;
using Paratext.Data;
using Paratext.Base.CommonForms;
using PtxUtils;
using NetLoc;

using SIL.Scripture;

namespace ConcordanceTool
{
	/// <summary>
	/// Dialog for searching the text and adding matching verses to a concordance topic.
	/// </summary>
	public class AddEntriesForm : Form
	{
		#region Event for Entries to be Added
		/// <summary>
		/// Event handler to a method that will add the selected entries to a the main concordance.
		/// </summary>
		public delegate void EntriesAddedEventHandler(object sender, EntriesAddedEventArgs e);

		/// <summary>
		/// Called whenever the user selected verses to added to the main concordance.
		/// </summary>
		public event EntriesAddedEventHandler EntriesAdded;

		#endregion

		#region Data Members
		private Concordance conc;
		private TextSource textSource;
		/// <summary>Concordance topic to which entries will be added</summary>
		private ConcTopic topic;
		private static BookSet defaultSearchBookSet;
		private static string defaultSearchBookSetText;
		private BookSet searchBookSet;

		private System.ComponentModel.IContainer components;
		private ConcEntryListBox uiEntriesListBox;
		private System.Windows.Forms.Button uiAdd;
		private System.Windows.Forms.Button uiClose;
		private System.Windows.Forms.Button uiSearch;
		private System.Windows.Forms.GroupBox uiResultGroupBox;
		private System.Windows.Forms.Button uiSelectAll;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label uiTopicLabel;
		private PtxUtils.UI.EnterTextBox uiSearchString;
		private System.Windows.Forms.ComboBox uiSearchType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button uiUnselectAll;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox uiSearchRange;
		private System.Windows.Forms.LinkLabel uiSelectRange;
		private System.Windows.Forms.LinkLabel uiResetSearchRange;
		#endregion

		#region Constructors and Destructor
		/// <summary>
		/// This constructor leaves conc, textSource and topic unset. Only the public constructor
		/// sets them.
		/// </summary>
		private AddEntriesForm()
		{
			InitializeComponent();

			// Localize the default controls on the form (labels, tooltips,
			// message boxes).
			ParatextLocalizer.Ctrl(this);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="AddEntriesForm"/> class. This
		/// form will prompt the user for a search string and when performed, all Scripture
		/// verses containing the search string not currently in the topic will be listed.
		/// If after the query, the user selects some of the verses, they will be added to
		/// the topic. This is so a user can grow a concordance exclusively based on keyword
		/// searches leading them iteratively from one word to the next.
		/// </summary>
		/// <param name="conc">The main concordance for the data, formatting, and current
		/// lists of verses.</param>
		/// <param name="textSource">Main Scripture text data source</param>
		/// <param name="topic">New concordance topic set up by the user (this is where
		/// the entries will be added).</param>
		/// ------------------------------------------------------------------------------------
		public AddEntriesForm(Concordance conc, TextSource textSource, ConcTopic topic)
		{
			InitializeComponent();

			// Localize the default controls on the form (labels, tooltips,
			// message boxes).
			ParatextLocalizer.Ctrl(this);

			this.conc = conc;
			this.textSource = textSource;
			this.topic = topic;

			uiEntriesListBox.TrimVerses = false;
			uiEntriesListBox.ReferenceBookFormat = (ReferenceBookFormat)Properties.Settings.Default.BookDisplayFormat;
			uiEntriesListBox.ChapterVerseDivider = conc.Format.ChapterVerseDivider;
			Font font = conc.Format.DisplayFont;
			uiSearchString.Font = font;
			uiEntriesListBox.VerseFont = font;
			uiTopicLabel.Font = new Font(conc.Format.DisplayFontName,
				conc.Format.DisplayFontSize, FontStyle.Bold);
			uiTopicLabel.Text = topic.Title;
			// The heading title is the first search string. Setting it raises TextChanged, which
			// enables Search when the title is not empty.
			uiSearchString.Text = topic.Title;
			// Starts on "Contains".
			uiSearchType.SelectedIndex = 0;
			// The remembered book set is static and shared by every instance of the form. It is
			// reused only when it was saved for the same text; otherwise the search covers every
			// book in the canon.
			if (defaultSearchBookSet != null && defaultSearchBookSetText == conc.TextName)
				searchBookSet = defaultSearchBookSet;
			else
				searchBookSet = conc.Canon.BookSet;
			uiSearchRange.Text = searchBookSet.Summary(null);
		}
		#endregion

		#region Other methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Searches for the keyword string in the text data source and for matches, adds
		/// all matches to uiEntriesListBox. Summaries such as how many matches were found
		/// are also updated.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiSearch_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			// First build a list of verse references currently in the topic.
			List<string> currReferences = new List<string>();
			// Verses already under the heading are left out of the results, so each search lists
			// only new candidates.
			foreach (ConcEntry entry in topic.Entries)
				currReferences.Add(entry.VerseRef);

			bool limitReached = false;
			bool warned = false;
			List<ConcEntry> entries = new List<ConcEntry>();
			// enumerate verse references containing the string to be found.
			foreach (string strRef in
				textSource.GetVerseRefsContaining(searchBookSet, uiSearchString.Text, IndexData.CultureInfo))
			{
				// Make sure this verse is not already one of the topic's verse references
				if (!currReferences.Contains(strRef))
				{
					string verse = textSource.GetVerse(strRef);
					CharacterRange[] words = textSource.GetWordRanges(strRef);
					CharacterRange range = FindSearchString(strRef, verse, words);
					if (range.Length > 0)
					{
						// The stored highlight covers whole words even when "Contains" matched
						// only part of a word.
						range = ExpandSelectionToWordBoundary(range, verse, textSource.GetWordRanges(strRef));
						ConcEntry entry = new ConcEntry();
						entry.VerseRef = strRef;
						entry.VerseHash = textSource.GetVerseHash(strRef);
						entry.SelStart = range.First;
						entry.SelLen = range.Length;
						entry.SelText = verse.Substring(range.First, range.Length);
						entries.Add(entry);

						// The prompt appears once, when the count reaches 1000. Answering Yes sets
						// warned, so the search then runs to the end with no further prompts.
						// Answering No stops at exactly 1000 results.
						if (entries.Count >= 1000 && !warned)
						{
							if (MessageBox.Show(this, Localizer.Str("AddEntriesForm_1",
								"More than 1000 results. Continue searching for more?"), "",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
							{
								limitReached = true;
								break;
							}
							warned = true;
						}
					}
				}
			}
			
			// Sort the entries by VerseRef.
			entries.Sort(new EntryComparer(conc.Canon));

			// Show the matches in the entries list.
			uiEntriesListBox.SetEntries(textSource, conc, entries);
			if (entries.Count == 0)
			{
				MessageBox.Show(Localizer.Str("AddEntriesForm_2",
					"No matches found"), Localizer.Str(
					"AddEntriesForm_3", "Search"),
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			// The result group stays disabled while there are no results, so select and add cannot
			// act on an empty list.
			uiResultGroupBox.Enabled = (entries.Count > 0);
			// After an early stop the count shown is a lower bound, hence the "More than" wording.
			if (limitReached)
			{
				uiResultGroupBox.Text = string.Format(Localizer.Str("AddEntriesForm_4",
					"More than {0} verses found"), entries.Count);
			}
			else
				uiResultGroupBox.Text = string.Format(Localizer.Str("AddEntriesForm_5",
					"{0} verses found"), entries.Count);
			Cursor = Cursors.Default;
		}
		#endregion

		#region Private Methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Searches a verse for the current search string provided the user specified search
		/// qualifiers along with the search string (e.g. start at beginngin of word, match
		/// entire word, or match any part of the word).
		/// </summary>
		/// <param name="verse">The verse to be searched</param>
		/// <returns>A CharacterRange object containing the location and length of the string
		/// to be highlighted. If no match, then the length will be zero.</returns>
		/// ------------------------------------------------------------------------------------
		private CharacterRange FindSearchString(string verseRef, string verse, CharacterRange[] words)
		{
			// The offsets returned here are applied to the original verse and its word ranges, so
			// they rely on lowering keeping every character at its index.
			string searchString = uiSearchString.Text.ToLower(IndexData.CultureInfo);
			// The index follows the combo box order: 0 Contains, 1 Whole word, 2 Begins with, 3
			// Ends with.
			int searchType = uiSearchType.SelectedIndex;

			// Search for the string in the verse.
			verse = verse.ToLower(IndexData.CultureInfo);
			int i = -1;
			// The search string and the verse are both lowered with the index culture, so the
			// ordinal IndexOf is case-insensitive. Each occurrence is tried in turn, and the first
			// one that passes the rule for the chosen search type wins. The guard on i stops the
			// scan once the last character has been passed.
			while (i < verse.Length - 1 && (i = verse.IndexOf(searchString, i + 1, StringComparison.Ordinal)) != -1)
			{
				// Build a range object to hold where the string is in the verse and its length.
				CharacterRange range = new CharacterRange(i, searchString.Length);

				// "Begins with": the search string must be at the start of a word.
				if (searchType == 2)
				{
					foreach (CharacterRange cr in words)
					{
						if (cr.First == i)
							return range;
					}
				}
				else if (searchType == 3)
				{
					foreach (CharacterRange cr in words)
					{
						// For "Ends with", this occurrence must end exactly where some word ends.
						if (cr.First + cr.Length == i + searchString.Length)
							return range;
					}
				}
				else if (searchType == 0)
					return range;
				else if (searchType == 1)
				{
					// For "Whole word", the occurrence must start where a word starts and end
					// where a word ends.
					bool foundStart = false;
					foreach (CharacterRange cr in words)
					{
						if (cr.First == i)
							foundStart = true;
					}
					if (foundStart)
					{
						foreach (CharacterRange cr in words)
						{
							if (cr.First + cr.Length == i + searchString.Length)
								return range;
						}
					}
				}
			}

			// A zero length means no match, and the caller tests for that.
			return new CharacterRange(0, 0);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Expands the selection to the nearest word boundary.
		/// </summary>
		/// <param name="selection">The selection to be expanded</param>
		/// <param name="verse">The verse containing the selection.</param>
		/// <param name="words">The verse's word list.</param>
		/// <returns>The new selection expanded to the nearest word boundary.</returns>
		/// ------------------------------------------------------------------------------------
		private CharacterRange ExpandSelectionToWordBoundary(CharacterRange selection,
			string verse, CharacterRange[] words)
		{
			// For "the beginning" with words (0,3) and (4,9), a match on "gin" at (6,3) becomes
			// (4,9), which is the whole word "beginning". The loops assume the word ranges are in
			// ascending order.
			int firstChar = selection.First;
			int len = selection.Length;

			// Expand selection backwards to beggining of first partial word.
			for (int i = words.Length - 1; i >= 0; i--)
			{
				// Takes the last word starting at or before the selection and moves the start back
				// to it. If no word qualifies, the start is left unchanged.
				if (words[i].First <= firstChar)
				{
					// See if there are any partial words in the selection.
					len += firstChar - words[i].First;
					firstChar = words[i].First;
					break;
				}
			}

			// Expand selection forwards to end of last partial word.
			for (int i = 0; i < words.Length; i++)
			{
				// Takes the first word ending at or after the selection's end and stretches the
				// length to that end. If no word qualifies, the length is left unchanged.
				if (words[i].First + words[i].Length >= firstChar + len)
				{
					len += words[i].First + words[i].Length - (firstChar + len);
					break;
				}
			}

			return new CharacterRange(firstChar, len);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Enables/disables the Add button
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiEntriesListBox_SelectedEntriesChanged(object sender, EventArgs e)
		{
			// Only enable the add button if some select verses were selected.
			uiAdd.Enabled = (uiEntriesListBox.SelectedEntries.Count > 0);
			uiAdd.Text = string.Format(Localizer.Str("AddEntriesForm_6",
				"Add {0} Selected Verses"), uiEntriesListBox.SelectedEntries.Count);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the cut range to the word that was double clicked.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiEntriesListBox_DoubleClickWord(object sender, DoubleClickWordEventArgs e)
		{
			// The highlight moves to the word that was double-clicked. SelText is taken from the
			// unlowered verse text in the event.
			e.Entry.SelStart = e.Index;
			e.Entry.SelLen = e.Len;
			e.Entry.SelText = e.Verse.Substring(e.Index, e.Len);
			// Redraws the list so the moved highlight shows.
			uiEntriesListBox.Refresh();
		}
		#endregion

		#region Event Handlers
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the KeyDown event of the uiSearchString control.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiSearchString_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				// Return runs the search, just as clicking the Search button does.
				uiSearch.PerformClick();
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the TextChanged event of the uiSearchString control.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiSearchString_TextChanged(object sender, EventArgs e)
		{
			uiSearch.Enabled = (uiSearchString.Text.Length > 0);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Click event of the select all button. Selects all verses in the list.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiSelectAll_Click(object sender, EventArgs e)
		{
			uiEntriesListBox.SelectAll(true);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Click event of the add button. Adds the selected verses to the topic
		/// and removes them from the list of matches.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiAdd_Click(object sender, EventArgs e)
		{
			// tell our parent window about the entries to be added.
			EntriesAdded(this, new EntriesAddedEventArgs(topic, uiEntriesListBox.SelectedEntries));

			// now remove the newly added verses from the list of matches.
			List<ConcEntry> entries = uiEntriesListBox.Entries;
			foreach (ConcEntry entry in uiEntriesListBox.SelectedEntries)
				entries.Remove(entry);
			// Rebuilding the list leaves it without the added verses, so they cannot be added
			// twice from this result set.
			uiEntriesListBox.SetEntries(textSource, conc, entries);

			// and disable the add button.
			uiAdd.Enabled = false;
			// The count is dropped from the label because the verses that were selected are no
			// longer in the list.
			uiAdd.Text = Localizer.Str("AddEntriesForm_7", "Add Selected Verses");
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Eat the character generated by the return key.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiSearchString_KeyPress(object sender, KeyPressEventArgs e)
		{
			// KeyDown has already run the search on Return, and this stops the matching '\r'
			// character from reaching the text box.
			if (e.KeyChar == '\r')
				e.Handled = true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Click event of the clear button. This makes sure all the verses in
		/// the list are unselected. The selected status is what tells which verses to
		/// include in the set.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiUnselectAll_Click(object sender, EventArgs e)
		{
			uiEntriesListBox.SelectAll(false);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Invoke the Scripture book chooser dialog box and allow the user to select or
		/// unselect any the books.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiSelectRange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			using (BookChooserForm dlg = new BookChooserForm(Localizer.Str(
				"AddEntriesForm_8", "Select books to search"), conc.Canon.BookSet,
				searchBookSet, null, false, true))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					searchBookSet = dlg.SelectedPassages;

				// The summary is refreshed even when the dialog is cancelled, and then it shows
				// the unchanged set.
				uiSearchRange.Text = searchBookSet.Summary(null);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Remember the book set last used so it can be suggested when the user comes back.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void AddEntriesForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The book set is remembered together with the text name, so the constructor can tell
			// whether it belongs to the text being opened.
			defaultSearchBookSet = searchBookSet;
			defaultSearchBookSetText = conc.TextName;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Resets the search range to all books of the text.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void uiResetSearchRange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Resetting only affects later searches; results already listed stay as they are.
			searchBookSet = conc.Canon.BookSet;
			uiSearchRange.Text = searchBookSet.Summary(null);
		}

		#endregion

		#region IDisposable & Co. implementation
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[SuppressMessage("Gendarme.Rules.BadPractice", "DisposableFieldsShouldBeDisposedRule", Justification="components is initialized in InitializeComponent")]
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddEntriesForm));
			this.uiAdd = new System.Windows.Forms.Button();
			this.uiClose = new System.Windows.Forms.Button();
			this.uiSearch = new System.Windows.Forms.Button();
			this.uiResultGroupBox = new System.Windows.Forms.GroupBox();
			this.uiEntriesListBox = new ConcordanceTool.ConcEntryListBox();
			this.uiSelectAll = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.uiTopicLabel = new System.Windows.Forms.Label();
			this.uiSearchType = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.uiUnselectAll = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.uiSearchString = new PtxUtils.UI.EnterTextBox();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.label3 = new System.Windows.Forms.Label();
			this.uiSearchRange = new System.Windows.Forms.TextBox();
			this.uiSelectRange = new System.Windows.Forms.LinkLabel();
			this.uiResetSearchRange = new System.Windows.Forms.LinkLabel();
			this.uiResultGroupBox.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.flowLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiAdd
			// 
			this.uiAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiAdd.AutoSize = true;
			this.uiAdd.Enabled = false;
			this.uiAdd.Location = new System.Drawing.Point(424, 2);
			this.uiAdd.Margin = new System.Windows.Forms.Padding(2);
			this.uiAdd.Name = "uiAdd";
			this.uiAdd.Size = new System.Drawing.Size(116, 21);
			this.uiAdd.TabIndex = 4;
			this.uiAdd.Text = "Add Selected Verses";
			this.uiAdd.UseVisualStyleBackColor = true;
			this.uiAdd.Click += new System.EventHandler(this.uiAdd_Click);
			// 
			// uiClose
			// 
			this.uiClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiClose.AutoSize = true;
			this.uiClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uiClose.Location = new System.Drawing.Point(544, 2);
			this.uiClose.Margin = new System.Windows.Forms.Padding(2);
			this.uiClose.Name = "uiClose";
			this.uiClose.Size = new System.Drawing.Size(59, 21);
			this.uiClose.TabIndex = 5;
			this.uiClose.Text = "Close";
			this.uiClose.UseVisualStyleBackColor = true;
			// 
			// uiSearch
			// 
			this.uiSearch.AutoSize = true;
			this.uiSearch.Enabled = false;
			this.uiSearch.Location = new System.Drawing.Point(526, 19);
			this.uiSearch.Margin = new System.Windows.Forms.Padding(2);
			this.uiSearch.Name = "uiSearch";
			this.uiSearch.Size = new System.Drawing.Size(77, 23);
			this.uiSearch.TabIndex = 2;
			this.uiSearch.Text = "Search";
			this.uiSearch.UseVisualStyleBackColor = true;
			this.uiSearch.Click += new System.EventHandler(this.uiSearch_Click);
			// 
			// uiResultGroupBox
			// 
			this.uiResultGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel3.SetColumnSpan(this.uiResultGroupBox, 4);
			this.uiResultGroupBox.Controls.Add(this.uiEntriesListBox);
			this.uiResultGroupBox.Enabled = false;
			this.uiResultGroupBox.Location = new System.Drawing.Point(2, 78);
			this.uiResultGroupBox.Margin = new System.Windows.Forms.Padding(2);
			this.uiResultGroupBox.Name = "uiResultGroupBox";
			this.uiResultGroupBox.Padding = new System.Windows.Forms.Padding(2);
			this.uiResultGroupBox.Size = new System.Drawing.Size(601, 400);
			this.uiResultGroupBox.TabIndex = 6;
			this.uiResultGroupBox.TabStop = false;
			// 
			// uiEntriesListBox
			// 
			this.uiEntriesListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiEntriesListBox.Location = new System.Drawing.Point(2, 15);
			this.uiEntriesListBox.Margin = new System.Windows.Forms.Padding(2);
			this.uiEntriesListBox.Name = "uiEntriesListBox";
			this.uiEntriesListBox.SelectedIndex = -1;
			this.uiEntriesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.uiEntriesListBox.ShowCuts = false;
			this.uiEntriesListBox.ShowModelHeading = false;
			this.uiEntriesListBox.Size = new System.Drawing.Size(597, 383);
			this.uiEntriesListBox.SortBy = ConcordanceTool.ConcEntryListBox.SortBys.VerseRef;
			this.uiEntriesListBox.TabIndex = 3;
			this.uiEntriesListBox.TrimVerses = false;
			this.uiEntriesListBox.VerseFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiEntriesListBox.SelectedEntriesChanged += new System.EventHandler(this.uiEntriesListBox_SelectedEntriesChanged);
			this.uiEntriesListBox.DoubleClickWord += new ConcordanceTool.ConcEntryListBox.DoubleClickWordEventHandler(this.uiEntriesListBox_DoubleClickWord);
			// 
			// uiSelectAll
			// 
			this.uiSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiSelectAll.AutoSize = true;
			this.uiSelectAll.Location = new System.Drawing.Point(2, 2);
			this.uiSelectAll.Margin = new System.Windows.Forms.Padding(2);
			this.uiSelectAll.Name = "uiSelectAll";
			this.uiSelectAll.Size = new System.Drawing.Size(75, 21);
			this.uiSelectAll.TabIndex = 8;
			this.uiSelectAll.Text = "Select All";
			this.uiSelectAll.UseVisualStyleBackColor = true;
			this.uiSelectAll.Click += new System.EventHandler(this.uiSelectAll_Click);
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.SetColumnSpan(this.flowLayoutPanel1, 4);
			this.flowLayoutPanel1.Controls.Add(this.label2);
			this.flowLayoutPanel1.Controls.Add(this.uiTopicLabel);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(2, 2);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(138, 13);
			this.flowLayoutPanel1.TabIndex = 9;
			// 
			// label2
			// 
			this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(2, 0);
			this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(130, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Adding verses to heading:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// uiTopicLabel
			// 
			this.uiTopicLabel.AutoSize = true;
			this.uiTopicLabel.Location = new System.Drawing.Point(136, 0);
			this.uiTopicLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.uiTopicLabel.Name = "uiTopicLabel";
			this.uiTopicLabel.Size = new System.Drawing.Size(0, 13);
			this.uiTopicLabel.TabIndex = 1;
			// 
			// uiSearchType
			// 
			this.uiSearchType.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiSearchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiSearchType.FormattingEnabled = true;
			this.uiSearchType.Items.AddRange(new object[] {
            "Contains",
            "Whole word",
            "Begins with",
            "Ends with"});
			this.uiSearchType.Location = new System.Drawing.Point(50, 20);
			this.uiSearchType.Margin = new System.Windows.Forms.Padding(2);
			this.uiSearchType.Name = "uiSearchType";
			this.uiSearchType.Size = new System.Drawing.Size(112, 21);
			this.uiSearchType.TabIndex = 12;
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(2, 24);
			this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(44, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Search:";
			// 
			// uiUnselectAll
			// 
			this.uiUnselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.uiUnselectAll.AutoSize = true;
			this.uiUnselectAll.Location = new System.Drawing.Point(81, 2);
			this.uiUnselectAll.Margin = new System.Windows.Forms.Padding(2);
			this.uiUnselectAll.Name = "uiUnselectAll";
			this.uiUnselectAll.Size = new System.Drawing.Size(73, 21);
			this.uiUnselectAll.TabIndex = 15;
			this.uiUnselectAll.Text = "Unselect All";
			this.uiUnselectAll.UseVisualStyleBackColor = true;
			this.uiUnselectAll.Click += new System.EventHandler(this.uiUnselectAll_Click);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.uiSelectAll, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.uiUnselectAll, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.uiAdd, 2, 0);
			this.tableLayoutPanel2.Controls.Add(this.uiClose, 3, 0);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(9, 496);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(605, 25);
			this.tableLayoutPanel2.TabIndex = 16;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel3.ColumnCount = 4;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.Controls.Add(this.uiSearchString, 2, 1);
			this.tableLayoutPanel3.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel3.Controls.Add(this.uiSearchType, 1, 1);
			this.tableLayoutPanel3.Controls.Add(this.uiResultGroupBox, 0, 3);
			this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel1, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.uiSearch, 3, 1);
			this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel2, 0, 2);
			this.tableLayoutPanel3.Location = new System.Drawing.Point(11, 11);
			this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 4;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.Size = new System.Drawing.Size(605, 480);
			this.tableLayoutPanel3.TabIndex = 17;
			// 
			// uiSearchString
			// 
			this.uiSearchString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiSearchString.Location = new System.Drawing.Point(166, 20);
			this.uiSearchString.Margin = new System.Windows.Forms.Padding(2);
			this.uiSearchString.Name = "uiSearchString";
			this.uiSearchString.Size = new System.Drawing.Size(356, 20);
			this.uiSearchString.TabIndex = 11;
			this.uiSearchString.TextChanged += new System.EventHandler(this.uiSearchString_TextChanged);
			this.uiSearchString.KeyDown += new System.Windows.Forms.KeyEventHandler(this.uiSearchString_KeyDown);
			this.uiSearchString.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.uiSearchString_KeyPress);
			// 
			// flowLayoutPanel2
			// 
			this.flowLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.flowLayoutPanel2.AutoSize = true;
			this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.SetColumnSpan(this.flowLayoutPanel2, 4);
			this.flowLayoutPanel2.Controls.Add(this.label3);
			this.flowLayoutPanel2.Controls.Add(this.uiSearchRange);
			this.flowLayoutPanel2.Controls.Add(this.uiSelectRange);
			this.flowLayoutPanel2.Controls.Add(this.uiResetSearchRange);
			this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 47);
			this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			this.flowLayoutPanel2.Size = new System.Drawing.Size(605, 26);
			this.flowLayoutPanel2.TabIndex = 14;
			// 
			// label3
			// 
			this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 6);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Search in:";
			// 
			// uiSearchRange
			// 
			this.uiSearchRange.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiSearchRange.Location = new System.Drawing.Point(64, 3);
			this.uiSearchRange.Name = "uiSearchRange";
			this.uiSearchRange.ReadOnly = true;
			this.uiSearchRange.Size = new System.Drawing.Size(186, 20);
			this.uiSearchRange.TabIndex = 1;
			// 
			// uiSelectRange
			// 
			this.uiSelectRange.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiSelectRange.AutoSize = true;
			this.uiSelectRange.Location = new System.Drawing.Point(256, 6);
			this.uiSelectRange.Name = "uiSelectRange";
			this.uiSelectRange.Size = new System.Drawing.Size(81, 13);
			this.uiSelectRange.TabIndex = 2;
			this.uiSelectRange.TabStop = true;
			this.uiSelectRange.Text = "Select Range...";
			this.uiSelectRange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiSelectRange_LinkClicked);
			// 
			// uiResetSearchRange
			// 
			this.uiResetSearchRange.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiResetSearchRange.AutoSize = true;
			this.uiResetSearchRange.Location = new System.Drawing.Point(343, 6);
			this.uiResetSearchRange.Name = "uiResetSearchRange";
			this.uiResetSearchRange.Size = new System.Drawing.Size(70, 13);
			this.uiResetSearchRange.TabIndex = 3;
			this.uiResetSearchRange.TabStop = true;
			this.uiResetSearchRange.Text = "Reset Range";
			this.uiResetSearchRange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiResetSearchRange_LinkClicked);
			// 
			// AddEntriesForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(623, 531);
			this.Controls.Add(this.tableLayoutPanel3);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "AddEntriesForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Search to Add Verses to the Concordance";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AddEntriesForm_FormClosed);
			this.uiResultGroupBox.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.flowLayoutPanel2.ResumeLayout(false);
			this.flowLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
