/*
 * Shows concordance entries as an owner-drawn, multi-select list. Each row holds a book, chapter
 * and verse reference in aligned columns, followed by the wrapped verse text. In that text the
 * keyword is bold and coloured, and a cut highlight and model heading can be added. SetEntries
 * stores the text source and concordance, builds the reference columns, sorts a private copy of
 * the entries and loads them. The inner ListBox then calls MeasureItem and DrawItem for each row.
 * Both fill one off-screen rich text box through PopulateRichTextBox and render from it, so they
 * must agree on width and content. Mouse and selection events are passed on as DoubleClickWord and
 * SelectedEntriesChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Paratext.Data;

using CBUtilities;

using ConcordanceTool.Data;

namespace ConcordanceTool
{
	public class ConcEntryListBox : UserControl
	{
		private Font		verseFont;
		/// <summary>
		/// Never added to Controls; it is shared by measuring, drawing and double-click hit
		/// testing, so each use refills it through PopulateRichTextBox first.
		/// </summary>
		private RichTextBoxEx		richTextBox = new RichTextBoxEx();
		private TextSource textSource;
		private Data.Concordance	conc;

		/// <summary>
		/// Seeded from saved settings; SetEntries reads these settings again, so changes take
		/// effect on the next load.
		/// </summary>
		public ReferenceBookFormat	ReferenceBookFormat = (ReferenceBookFormat)Properties.Settings.Default.BookDisplayFormat;
		public string ChapterVerseDivider = Properties.Settings.Default.ChapterVerseDivider;

		public Color SelectionHighlightColor = Properties.Settings.Default.SelectionHighlightColor;
		public Color CutStringHighlightColor = Properties.Settings.Default.CutStringHighlightColor;

		private bool	trimVerses;
		private bool 	showCuts;
		private bool	showModelHeading;
		/// <summary>
		/// Kept in display order; SetEntries replaces a null list with an empty one, so this is not
		/// null after a load.
		/// </summary>
		private List<ConcEntry>	entries = new List<ConcEntry>();

		private ColumnedStringDrawer verseDrawer;
		private DoubleBufferedListBox listBox;
		private System.ComponentModel.IContainer components;

		public delegate void DoubleClickWordEventHandler(object sender, DoubleClickWordEventArgs e);
		public event DoubleClickWordEventHandler DoubleClickWord;

		public event EventHandler SelectedEntriesChanged;

		public ConcEntryListBox()
		{
			InitializeComponent();

			NetLoc.ParatextLocalizer.Ctrl(this);

			verseFont = listBox.Font;
			DoubleBuffered = true;
		}

		public bool TrimVerses
		{
			get { return trimVerses; }
			set {}
		}

		public SelectionMode SelectionMode
		{
			get { return listBox.SelectionMode; }
			set { listBox.SelectionMode = value; }
		}

		#region sorting

		public enum SortBys { VerseRef, KeyWord, ModelHeading };

		private SortBys				sortBy = SortBys.VerseRef;

		/// <summary>
		/// Setting this re-runs SetEntries on the current entries so the new order shows at once;
		/// with no entries only the field changes and the next SetEntries applies it.
		/// </summary>
		public SortBys SortBy
		{
			get { return sortBy; }
			set
			{
				sortBy = value;
				if (entries != null && entries.Count > 0)
					SetEntries(textSource, conc, entries);
			}
		}

		public bool ShowModelHeading
		{
			get { return showModelHeading; }
			set
			{
				showModelHeading = value;
				// Re-adding the items makes the owner-drawn list call MeasureItem again,
				// so row heights include the appended heading.
				listBox.Items.Clear();
				listBox.Items.AddRange(entries.ToArray());
			}
		}

		/// <summary>
		/// Cut highlighting only changes background colour, not line wrapping, so a repaint is
		/// enough and row heights need not be measured again.
		/// </summary>
		public bool ShowCuts
		{
			get { return showCuts; }
			set { showCuts = value; listBox.Refresh(); }
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				if (richTextBox != null)
					richTextBox.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.listBox = new DoubleBufferedListBox();
			this.SuspendLayout();

			// ListBox
			this.listBox.Dock = DockStyle.Fill;
			this.listBox.DrawMode = DrawMode.OwnerDrawVariable;
			this.listBox.IntegralHeight = false;
			this.listBox.Location = new System.Drawing.Point(0, 0);
			this.listBox.Name = "listBox";
			this.listBox.ScrollAlwaysVisible = true;
			this.listBox.SelectionMode = SelectionMode.MultiSimple;
			this.listBox.Size = new System.Drawing.Size(150, 150);
			this.listBox.TabIndex = 0;
			this.listBox.DrawItem += new DrawItemEventHandler(this.listBox_DrawItem);
			this.listBox.MeasureItem += new MeasureItemEventHandler(this.listBox_MeasureItem);
			this.listBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBox_MouseDown);
			this.listBox.SelectedValueChanged += new System.EventHandler(listBox_SelectedValueChanged);
			this.listBox.KeyDown += new KeyEventHandler(listBox_KeyDown);

			// This
			this.Controls.Add(this.listBox);
			this.DoubleBuffered = true;
			this.Name = "ConcEntryListBox";
			this.Resize += new System.EventHandler(this.ConcEntryListBox_Resize);

			this.ResumeLayout(false);
		}

		/// <summary>
		/// A null list empties and disables the control; otherwise the font, reference format and
		/// colours are refreshed and the reference columns rebuilt before the sorted copy is
		/// loaded, because loading items triggers MeasureItem, which reads the column width.
		/// </summary>
		public void SetEntries(TextSource textSource, Data.Concordance conc, List<ConcEntry> entries)
		{
			this.textSource = textSource;
			this.conc = conc;

			listBox.Items.Clear();

			if (entries == null)
				this.entries = new List<ConcEntry>();
			else
			{
				verseFont = conc.Format.DisplayFont;
				ReferenceBookFormat = (ReferenceBookFormat)Properties.Settings.Default.BookDisplayFormat;
				ChapterVerseDivider = Properties.Settings.Default.ChapterVerseDivider;
				SelectionHighlightColor = Properties.Settings.Default.SelectionHighlightColor;
				SetupVerseDrawer();
				// Sorting a copy leaves the caller's list in its own order.
				this.entries = new List<ConcEntry>(entries);
				var ecmp = new EntryComparer(conc.Canon);
				if (sortBy == SortBys.VerseRef)
					this.entries.Sort(ecmp);
				else if (sortBy == SortBys.KeyWord)
					this.entries.Sort((ea, eb) => { var x = conc.StringComparer.Compare(ea.SelText, eb.SelText); if (x != 0) return x; return ecmp.Compare(ea, eb); });
				else if (sortBy == SortBys.ModelHeading)
					this.entries.Sort((ea, eb) => { var x = new TitleComparer(conc).Compare(ea.ModelTopic, eb.ModelTopic); if (x != 0) return x; return ecmp.Compare(ea, eb); });
				listBox.Items.AddRange(this.entries.ToArray());
			}
			Enabled = entries != null;
		}

		/// <summary>
		/// Clearing and re-adding the items forces every row to be measured again with the new
		/// font.
		/// </summary>
		public Font VerseFont
		{
			get { return verseFont; }
			set
			{
				verseFont = value;
				listBox.Items.Clear();
				if (entries != null)
				{
					SetupVerseDrawer();
					listBox.Items.AddRange(entries.ToArray());
				}
			}
		}

		public List<ConcEntry> Entries
		{
			// Returns a copy, so callers cannot reorder or change the displayed list.
			get { return new List<ConcEntry>(entries); }
		}


		public List<ConcEntry> SelectedEntries
		{
			get
			{
				var selectedEntries = new List<ConcEntry>();

				foreach (ConcEntry concEntry in listBox.SelectedItems)
					selectedEntries.Add(concEntry);

				return selectedEntries;
			}
		}

		/// <summary>
		/// BeginUpdate and EndUpdate hold back repainting until every row is set, rather than
		/// redrawing once for each row.
		/// </summary>
		public void SelectAll(bool state)
		{
			listBox.BeginUpdate();
			for (int i = 0; i < listBox.Items.Count; ++i)
				listBox.SetSelected(i, state);
			listBox.EndUpdate();
		}

		/// <summary>
		/// The setter clears the selection first, so only the requested row stays selected even in
		/// multi-select mode; -1 or an index at or past the item count leaves nothing selected.
		/// </summary>
		public int SelectedIndex
		{
			get { return listBox.SelectedIndex; }
			set
			{
				listBox.SelectedIndex = -1;
				if (value != -1 && value < listBox.Items.Count)
					listBox.SetSelected(value, true);
			}
		}

		/// <summary>
		/// Rebuilds the reference columns before repainting, so font or book-format changes are
		/// applied to the widths.
		/// </summary>
		public override void Refresh()
		{
			SetupVerseDrawer();
			base.Refresh();
		}

		/// <summary>
		/// Returns early until a concordance is set. The book column is laid out from every book
		/// name in the canon so that any reference fits, and the chapter column is right-justified.
		/// </summary>
		private void SetupVerseDrawer()
		{
			if (conc == null)
				return;

			verseDrawer = new ColumnedStringDrawer();

			Graphics graphics = CreateGraphics();

			List<string> bookAbbreviations = new List<string>();
			foreach (string bkid in conc.Canon.Books)
				bookAbbreviations.Add(textSource.BookInfoSource.GetBookName(bkid, ReferenceBookFormat));

			verseDrawer.AddColumn(graphics, verseFont,
				ColumnedStringDrawer.Justification.Left,
				bookAbbreviations.ToArray());

			verseDrawer.AddColumn(graphics, verseFont,
				ColumnedStringDrawer.Justification.Right,
				"188");

			verseDrawer.AddColumn(graphics, verseFont,
				ColumnedStringDrawer.Justification.Left,
				ChapterVerseDivider + "188");
		}

		private void listBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index == -1)
				return;

			Graphics graphics = e.Graphics;

			e.DrawBackground();

			ConcEntry entry = (ConcEntry)listBox.Items[e.Index];
			StringFormat stringFormat = StringFormat.GenericTypographic;

			string book = textSource.BookInfoSource.GetBookNameFromRef(entry.VerseRef, ReferenceBookFormat);
			// Characters 3–5 of VerseRef are parsed as the chapter and 6–8 as the verse, which
			// drops leading zeros: "012" becomes "12", and "005" with a divider of ':' becomes
			// ":5".
			string chapter = String.Format("{0}", Int16.Parse(entry.VerseRef.Substring(3,3)));
			string verse = String.Format("{0}{1}", ChapterVerseDivider, Int16.Parse(entry.VerseRef.Substring(6, 3)));

			verseDrawer.Draw(graphics, e.Bounds.X, e.Bounds.Y, e.ForeColor,
							 book, chapter, verse);

			// Text starts right of the reference columns; the 1-pixel offsets keep it off the gray
			// separator line drawn at the row's bottom edge.
			Rectangle textBounds = new Rectangle(
				e.Bounds.X + (int)verseDrawer.Width, e.Bounds.Y + 1,
				e.Bounds.Width - (int)verseDrawer.Width, e.Bounds.Height - 1);

			PopulateRichTextBox(entry, ((e.State & DrawItemState.Selected) != 0));

			if (trimVerses && entry.SelStart != ConcEntry.None)
				richTextBox.DrawContextLines(entry.SelStart + entry.SelLen / 2,
					graphics, textBounds);
			else
				richTextBox.DrawAllLines(graphics, textBounds);

			// Draw gray line between items.
			graphics.DrawLine(Pens.Gray, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1,
				e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1);

			e.DrawFocusRectangle();
		}

		/// <summary>
		/// The whole verse is first reset to black on white in the verse font, so formatting left
		/// from the previous row cannot leak into this one.
		/// </summary>
		private void PopulateRichTextBox(ConcEntry entry, bool selected)
		{
			richTextBox.Text = textSource.GetVerse(entry.VerseRef);
			richTextBox.SelectAll();
			richTextBox.SelectionColor = System.Drawing.Color.Black;
			richTextBox.SelectionFont = verseFont;
			richTextBox.SelectionBackColor = System.Drawing.Color.White;

			if (showCuts && entry.CutStart != ConcEntry.None)
			{
				richTextBox.Select(entry.CutStart, entry.CutLen);
				richTextBox.SelectionBackColor = Properties.Settings.Default.CutStringHighlightColor;
			}

			// Applied after the cut highlight, so the keyword's colour and bold font sit on top of
			// any cut background.
			if (entry.SelStart != ConcEntry.None)
			{
				richTextBox.Select(entry.SelStart, entry.SelLen);
				richTextBox.SelectionColor = SelectionHighlightColor;
				richTextBox.SelectionFont = new Font(verseFont, FontStyle.Bold);
			}

			// The heading is appended after the highlights, so SelStart and CutStart still index
			// into the verse text alone.
			if (showModelHeading)
			{
				richTextBox.Select(richTextBox.TextLength, 0);
				richTextBox.SelectionColor = System.Drawing.Color.Gray;
				richTextBox.SelectedText = " - " + entry.ModelTopic;
			}
		}

		private void listBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			if (e.Index == -1)
				return;

			// Matches the text width DrawItem uses, so the measured wrapping agrees with what is
			// drawn.
			int width = listBox.ClientSize.Width - (int)verseDrawer.Width;
			ConcEntry entry = (ConcEntry)listBox.Items[e.Index];

			// The +2, +3 below seems to help us compute line heights a bit more accurately
			// and remove some empty space between some lines.
			PopulateRichTextBox(entry, false);
			if (trimVerses && entry.SelStart != ConcEntry.None)
				e.ItemHeight = richTextBox.MeasureContextLines(entry.SelStart + entry.SelLen / 2, e.Graphics, width) + 2;
			else
				e.ItemHeight = richTextBox.MeasureAllLines(e.Graphics, width) + 3;
		}

		private void listBox_MouseDown(object sender, MouseEventArgs e)
		{
			Graphics g = listBox.CreateGraphics();

			// Right-clicking an unselected row replaces the selection with that row, while
			// right-clicking a selected row keeps a multi-row selection intact.
			if (e.Button == MouseButtons.Right && listBox.Items.Count > 0)
			{
				int pos = listBox.IndexFromPoint(e.X, e.Y);
				if (pos != -1 && !listBox.GetSelected(pos))
				{
					listBox.ClearSelected();
					listBox.SetSelected(pos, true);
				}
			}

			if (e.Clicks == 2 && e.Button == MouseButtons.Left)
			{
				int clicked = listBox.IndexFromPoint(e.X, e.Y);
				if (clicked == ListBox.NoMatches)
					return;
				ConcEntry entry = (ConcEntry)listBox.Items[clicked];
				if (entry == null)
					return;

				Rectangle itemRect = listBox.GetItemRectangle(clicked);
				var textBounds = new Rectangle(
					itemRect.Left + (int)verseDrawer.Width, itemRect.Top,
					itemRect.Width - (int)verseDrawer.Width, itemRect.Height);
				if (!trimVerses)
				{
					PopulateRichTextBox(entry, false);

					var point = new Point(e.X - textBounds.X, e.Y - textBounds.Y);

					// Sizing the box to the row's text area makes it wrap the same way as the
					// drawn row, so the click point maps to the right character.
					richTextBox.Size = textBounds.Size;
					int index = richTextBox.GetCharIndexFromPosition(point);
					if (index != -1)
					{
						string verse = textSource.GetVerse(entry.VerseRef);
						CharacterRange[] wordRanges = textSource.GetWordRanges(entry.VerseRef);
						// Raises DoubleClickWord for each word range that contains the clicked
						// character, passing that word's start, length and the verse.
						for (int i = 0; i < wordRanges.Length; ++i)
						{
							if (wordRanges[i].First <= index &&
								wordRanges[i].First + wordRanges[i].Length > index &&
								DoubleClickWord != null)
							{
								DoubleClickWord(this, new DoubleClickWordEventArgs(entry,
									wordRanges[i].First, wordRanges[i].Length, verse));
							}
						}
					}
				}
			}
		}


		private void ConcEntryListBox_Resize(object sender, System.EventArgs e)
		{
			listBox.Invalidate();
		}

		private void listBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Forwards list keystrokes to this control's own KeyDown, so handlers attached to the
			// user control see them.
			this.OnKeyDown(e);
		}

		private void listBox_SelectedValueChanged(object sender, EventArgs e)
		{
			if (SelectedEntriesChanged != null)
				SelectedEntriesChanged(this, EventArgs.Empty);
		}

	}


	/// <summary>
	/// Index and Len give the double-clicked word's character range within Verse.
	/// </summary>
	public class DoubleClickWordEventArgs : EventArgs
	{
		public ConcEntry Entry;
		public int Index;
		public int Len;
		public string Verse;

		public DoubleClickWordEventArgs(ConcEntry entry, int index, int len, string verse)
		{
			Entry = entry;
			Index = index;
			Len = len;
			Verse = verse;
		}
	}

	/// <summary>
	/// Turns on double buffering for the inner list to reduce flicker during owner drawing.
	/// </summary>
	class DoubleBufferedListBox : ListBox
	{
		public DoubleBufferedListBox()
		{
			DoubleBuffered = true;
		}
	}
}
