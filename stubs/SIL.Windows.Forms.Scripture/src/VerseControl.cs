// Stand-in for the outside scripture controls library: the book/chapter/verse picker. A text box takes a typed or
// pasted reference ("MAT 5:3"); three drop-downs pick the book, chapter and verse; keys move by verse, chapter and book.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SIL.Scripture;

namespace SIL.Windows.Forms.Scripture
{
	public class VerseControl : UserControl
	{
		private readonly TextBox referenceBox = new TextBox { Width = 80, Margin = new Padding(0, 0, 2, 0) };
		private readonly ComboBox bookBox = new ComboBox { Width = 18, DropDownWidth = 160, DropDownStyle = ComboBoxStyle.DropDownList,
			DrawMode = DrawMode.OwnerDrawFixed, Margin = new Padding(0) };
		private readonly ComboBox chapterBox = new ComboBox { Width = 18, DropDownWidth = 50, DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(0) };
		private readonly ComboBox verseBox = new ComboBox { Width = 18, DropDownWidth = 50, DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(0) };
		private readonly ToolTip toolTip = new ToolTip();
		private readonly ToolStripMenuItem copyItem = new ToolStripMenuItem("Copy");
		private readonly ToolStripMenuItem pasteItem = new ToolStripMenuItem("Paste");
		private VerseRef verseRef = new VerseRef(1, 1, 1);
		private BookSet booksPresentSet;
		private bool showEmptyBooks = true;

		public VerseControl()
		{
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			var panel = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false,
				Margin = new Padding(0), Padding = new Padding(0) };
			panel.Controls.AddRange(new Control[] { referenceBox, bookBox, chapterBox, verseBox });
			Controls.Add(panel);

			referenceBox.ContextMenuStrip = new ContextMenuStrip();
			referenceBox.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { copyItem, pasteItem });
			copyItem.Click += (s, e) => CopyReference();
			pasteItem.Click += (s, e) => PasteReference();
			referenceBox.KeyDown += ReferenceBox_KeyDown;
			referenceBox.Leave += (s, e) => CommitTypedReference();
			referenceBox.GotFocus += (s, e) => TextBoxGotFocus?.Invoke(this, e);
			bookBox.DrawItem += BookBox_DrawItem;
			bookBox.SelectionChangeCommitted += (s, e) => SelectBook(((BookItem)bookBox.SelectedItem).BookNum);
			chapterBox.SelectionChangeCommitted += (s, e) => SelectChapter((int)chapterBox.SelectedItem);
			verseBox.SelectionChangeCommitted += (s, e) => SelectVerse((int)verseBox.SelectedItem);
			FillBooks();
			ShowReference();
		}

		#region Events
		/// <summary>Raised when the user changes the reference (not when VerseRef is set by code)</summary>
		public event PropertyChangedEventHandler VerseRefChanged;

		/// <summary>Raised when pasted text is not a reference</summary>
		public event EventHandler InvalidReferencePasted;

		/// <summary>Raised when the reference text box gets the focus</summary>
		public event EventHandler TextBoxGotFocus;
		#endregion

		#region Properties
		/// <summary>The reference shown. Setting it changes the display without raising VerseRefChanged.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VerseRef VerseRef
		{
			get => verseRef.Clone();
			set
			{
				verseRef = value.Clone();
				if (!AllowVerseSegments)
					verseRef.Simplify();
				ShowReference();
			}
		}

		/// <summary>The books that have text; the others are shown as empty books or left out (see ShowEmptyBooks)</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BookSet BooksPresentSet
		{
			get => booksPresentSet;
			set
			{
				booksPresentSet = value;
				FillBooks();
				ShowReference();
			}
		}

		/// <summary>True to list books without text too (drawn with EmptyBooksColor and EmptyBooksFont)</summary>
		public bool ShowEmptyBooks
		{
			get => showEmptyBooks;
			set
			{
				showEmptyBooks = value;
				FillBooks();
				ShowReference();
			}
		}

		public Color EmptyBooksColor { get; set; } = SystemColors.GrayText;

		public Font EmptyBooksFont { get; set; }

		/// <summary>True to go to the last chapter and verse when a book or chapter is picked, instead of the first</summary>
		public bool AdvanceToEnd { get; set; }

		/// <summary>True to keep a segment of a typed verse ("3a")</summary>
		public bool AllowVerseSegments { get; set; }

		/// <summary>Gives the name a book id is listed under (the id itself if null)</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<string, string> GetLocalizedBookName { get; set; }

		public string ToolTipBookSelector
		{
			get => toolTip.GetToolTip(bookBox);
			set => toolTip.SetToolTip(bookBox, value);
		}

		public string ToolTipChapterSelector
		{
			get => toolTip.GetToolTip(chapterBox);
			set => toolTip.SetToolTip(chapterBox, value);
		}

		public string ToolTipVerseSelector
		{
			get => toolTip.GetToolTip(verseBox);
			set => toolTip.SetToolTip(verseBox, value);
		}

		public void SetContextMenuLabels(string copyLabel, string pasteLabel)
		{
			copyItem.Text = copyLabel;
			pasteItem.Text = pasteLabel;
		}
		#endregion

		#region Moving
		public void NextVerse()
		{
			VerseRef vref = StartOfMove();
			if (vref.NextVerse(ShownBooks))
				SetUserReference(vref);
		}

		public void PrevVerse()
		{
			VerseRef vref = StartOfMove();
			if (vref.PreviousVerse(ShownBooks))
				SetUserReference(vref);
		}

		public void NextChapter()
		{
			VerseRef vref = StartOfMove();
			if (vref.NextChapter(ShownBooks))
				SetUserReference(vref);
		}

		public void PrevChapter()
		{
			VerseRef vref = StartOfMove();
			if (vref.PreviousChapter(ShownBooks))
				SetUserReference(vref);
		}

		public void NextBook()
		{
			VerseRef vref = StartOfMove();
			if (vref.NextBook(ShownBooks))
				SetUserReference(vref);
		}

		public void PrevBook()
		{
			VerseRef vref = StartOfMove();
			if (vref.PreviousBook(ShownBooks))
				SetUserReference(vref);
		}

		/// <summary>The current reference without range or segment, where moves start from</summary>
		private VerseRef StartOfMove()
		{
			VerseRef vref = verseRef.Clone();
			vref.Simplify();
			return vref;
		}

		public void CopyReference()
		{
			Clipboard.SetText(verseRef.ToString());
		}

		/// <summary>Goes to the reference on the clipboard, or raises InvalidReferencePasted if it holds none</summary>
		public void PasteReference()
		{
			if (!TrySetTypedReference(Clipboard.GetText()))
				InvalidReferencePasted?.Invoke(this, EventArgs.Empty);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Control | Keys.Down: NextVerse(); return true;
				case Keys.Control | Keys.Up: PrevVerse(); return true;
				case Keys.F8: NextChapter(); return true;
				case Keys.Control | Keys.F8: PrevChapter(); return true;
				case Keys.F9: NextBook(); return true;
				case Keys.Control | Keys.F9: PrevBook(); return true;
				case Keys.Control | Keys.B:
					bookBox.Focus();
					bookBox.DroppedDown = true;
					return true;
				case Keys.Control | Keys.C when referenceBox.SelectionLength == 0:
					CopyReference();
					return true;
				case Keys.Control | Keys.V:
					PasteReference();
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		#region User changes
		private void SelectBook(int bookNum)
		{
			var vref = new VerseRef(bookNum, 1, 1, verseRef.Versification);
			if (AdvanceToEnd)
			{
				vref.ChapterNum = vref.LastChapter;
				vref.VerseNum = vref.LastVerse;
			}
			SetUserReference(vref);
		}

		private void SelectChapter(int chapter)
		{
			var vref = new VerseRef(verseRef.BookNum, chapter, 1, verseRef.Versification);
			if (AdvanceToEnd)
				vref.VerseNum = vref.LastVerse;
			SetUserReference(vref);
		}

		private void SelectVerse(int verse)
		{
			SetUserReference(new VerseRef(verseRef.BookNum, verseRef.ChapterNum, verse, verseRef.Versification));
		}

		private void ReferenceBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				CommitTypedReference();
				e.SuppressKeyPress = true;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				ShowReference();
				e.SuppressKeyPress = true;
			}
		}

		/// <summary>Goes to the typed reference; text that is not a reference is replaced by the current one</summary>
		private void CommitTypedReference()
		{
			if (!TrySetTypedReference(referenceBox.Text))
				ShowReference();
		}

		private bool TrySetTypedReference(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return false;
			VerseRef vref;
			try
			{
				vref = new VerseRef(text.Trim(), verseRef.Versification);
			}
			catch (VerseRefException)
			{
				return false;
			}
			if (!vref.Valid)
				return false;
			SetUserReference(vref);
			return true;
		}

		private void SetUserReference(VerseRef vref)
		{
			if (!AllowVerseSegments)
				vref.Simplify();
			bool changed = !vref.Equals(verseRef);
			verseRef = vref;
			ShowReference();
			if (changed)
				VerseRefChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VerseRef)));
		}
		#endregion

		#region Display
		/// <summary>The books that can be moved to: those present, or every book if none are given</summary>
		private BookSet ShownBooks => booksPresentSet == null || booksPresentSet.Count == 0 ? Canon.ScriptureBooks : booksPresentSet;

		private bool IsPresent(int bookNum) => booksPresentSet == null || booksPresentSet.Count == 0 || booksPresentSet.IsSelected(bookNum);

		private void FillBooks()
		{
			bookBox.Items.Clear();
			foreach (int bookNum in Canon.ScriptureBooks.SelectedBookNumbers.Union(ShownBooks.SelectedBookNumbers).OrderBy(b => b))
			{
				if (showEmptyBooks || IsPresent(bookNum))
					bookBox.Items.Add(new BookItem(this, bookNum));
			}
		}

		private void ShowReference()
		{
			referenceBox.Text = verseRef.BookNum == 0 ? "" : verseRef.ToString();
			bookBox.SelectedItem = bookBox.Items.Cast<BookItem>().FirstOrDefault(b => b.BookNum == verseRef.BookNum);
			chapterBox.Items.Clear();
			if (verseRef.BookNum > 0)
			{
				chapterBox.Items.AddRange(Enumerable.Range(1, Math.Max(verseRef.LastChapter, 1)).Cast<object>().ToArray());
				chapterBox.SelectedItem = verseRef.ChapterNum;
			}
			verseBox.Items.Clear();
			if (verseRef.BookNum > 0 && verseRef.ChapterNum > 0)
			{
				verseBox.Items.AddRange(Enumerable.Range(1, Math.Max(verseRef.LastVerse, 1)).Cast<object>().ToArray());
				verseBox.SelectedItem = verseRef.VerseNum;
			}
		}

		private void BookBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				var item = (BookItem)bookBox.Items[e.Index];
				bool empty = !IsPresent(item.BookNum);
				bool selected = (e.State & DrawItemState.Selected) != 0;
				Color color = selected ? SystemColors.HighlightText : empty ? EmptyBooksColor : e.ForeColor;
				TextRenderer.DrawText(e.Graphics, item.ToString(), empty && EmptyBooksFont != null ? EmptyBooksFont : e.Font,
					e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			}
			e.DrawFocusRectangle();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTip.Dispose();
			base.Dispose(disposing);
		}

		private sealed class BookItem
		{
			private readonly VerseControl owner;

			public BookItem(VerseControl owner, int bookNum)
			{
				this.owner = owner;
				BookNum = bookNum;
			}

			public int BookNum { get; }

			public override string ToString()
			{
				string id = Canon.BookNumberToId(BookNum);
				return owner.GetLocalizedBookName?.Invoke(id) ?? id;
			}
		}
		#endregion
	}
}
