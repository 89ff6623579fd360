using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CBUtilities;
using ConcordanceTool.Data;
using ConcordanceTool.Properties;

namespace ConcordanceTool.CutStrings
{
	/// <summary>
	/// Control for manually (or automatically) cutting strings.
	/// </summary>
	public partial class ManualCutControl : UserControl
	{
		private string str;
		private int selStart, selLen, cutStart, cutLen;
		private List<int> breakpoints;
		private Font displayFont, entryContextFont;
		private double maxCutWidth;
		private UniscribeMeasurer measurer;
		private RichTextBoxEx uiVerse = new RichTextBoxEx();
		private List<double> beforeDistances;
		private List<CharacterRange> beforeRanges;
		private List<double> afterDistances;
		private List<CharacterRange> afterRanges;

		/// <summary>
		/// Constructor for a ManualCutCommand.
		/// </summary>
		public ManualCutControl()
		{
			InitializeComponent();
			// Localizes the control's text after the designer has created it.
			NetLoc.ParatextLocalizer.Ctrl(this);

			measurer = new UniscribeMeasurer();

			// uiVerse is never added to Controls. It is drawn by hand in Paint, so its size has to
			// track this control.
			uiVerse.Width = Width;
			uiVerse.Height = Height;
		}

		public int CutStart {
			get { return cutStart; }
		}

		public int CutLen {
			get { return cutLen; }
		}

		/// <summary>
		/// Setter for the entry (context) font.
		/// </summary>
		public Font EntryContextFont
		{
			set
			{
				this.entryContextFont = value;
				FindRanges();
			}
		}

		/// <summary>
		/// Setter for the base verse font.
		/// </summary>
		public Font DisplayFont
		{
			set
			{
				this.displayFont = value;
				FindRanges();
			}
		}

		/// <summary>
		/// Clear all of the strings in this.
		/// </summary>
		public void Clear()
		{
			// A null str makes every mouse handler and FindRanges do nothing until Setup is called
			// again.
			str = null;
		}

		/// <summary>
		/// Setup after the data has been filled in.
		/// </summary>
		private void Setup(string str, double maxCutWidth, int selStart, int selLen, int cutStart, int cutLen, List<int> breakpoints)
		{
			this.str = str;
			this.maxCutWidth = maxCutWidth;
			this.selStart = selStart;
			this.selLen = selLen;
			this.cutStart = cutStart;
			this.cutLen = cutLen;
			this.breakpoints = breakpoints;

			// The ranges are rebuilt before highlighting, because the mouse handlers read them.
			FindRanges();

			uiVerse.Text = str;
			uiVerse.SelectAll();
			uiVerse.SelectionColor = Color.Black;
			uiVerse.SelectionFont = displayFont;

			HighlightCutString(cutStart, cutLen);
		}

		/// <summary>
		/// Setup the control with the given entry.
		/// </summary>
		public void Setup(ConcEntry entry, TextSource textSource, double maxCutWidth)
		{
			string str = textSource.GetVerse(entry.VerseRef);
			CharacterRange[] wordRanges = textSource.GetWordRanges(entry.VerseRef);
			List<int> breakpoints = new List<int>();

			for (int i = 0; i < entry.SelStart; i++)
			{
				// Check if it is in the word range.
				bool inRange = false;
				foreach (CharacterRange cr in wordRanges)
				{
					// The test is i > First, so a word's first character is not treated as inside
					// the word and can become a break. Breaks land at word starts on this side.
					if (i > cr.First && i <= cr.First + cr.Length)
					{
						inRange = true;
						break;
					}
				}
				if (!inRange && !Char.IsWhiteSpace(str[i]))
					// inside word, take no breaks.
					breakpoints.Add(i);
			}

			// The selection's own edges are always breakpoints, so the list is never empty.
			breakpoints.Add(entry.SelStart);

			breakpoints.Add(entry.SelStart + entry.SelLen);
			
			// Starts one past the selection end, since that index was added just above. The test
			// uses str[i - 1], so breaks land just after a word ends.
			for (int i = entry.SelStart + entry.SelLen + 1; i <= str.Length; i++)
			{
				// Check if it is in the word range.
				bool inRange = false;
				foreach (CharacterRange cr in wordRanges)
				{
					if (i >= cr.First && i < cr.First + cr.Length)
					{
						inRange = true;
						break;
					}
				}
				if (!inRange && !Char.IsWhiteSpace(str[i - 1]))
					// inside word, take no breaks.
					breakpoints.Add(i);
			}

			// breakpoints ends up sorted ascending, which FindRanges and DetermineNewCutString
			// rely on.
			Setup(str, maxCutWidth, entry.SelStart, entry.SelLen, entry.CutStart, entry.CutLen, breakpoints);
		}

		/// <summary>
		/// Find and cache the ranges of legal cut strings around this.
		/// </summary>
		private void FindRanges()
		{
			if (str == null)
				// This checks if stuff has been initialized.
				return;

			// Find all break intervals that are within a reasonable distance before the selected word.
			beforeRanges = new List<CharacterRange>();
			beforeDistances = new List<double>();

			foreach (int i in breakpoints)
			{
				if (i <= selStart)
				{
					// Each side is checked against the whole maxCutWidth. The combined limit is
					// enforced in DetermineNewCutString.
					double distance = measurer.MeasureString(str.Substring(i, selStart - i), entryContextFont);
					if (distance <= maxCutWidth)
					{
						// Before-ranges run from the break to the end of the selection, and
						// after-ranges run from the selection start. Both lists stay in ascending
						// index order.
						beforeRanges.Add(new CharacterRange(i, selStart + selLen - i));
						beforeDistances.Add(distance);
					}
				}
			}

			// Do the reverse for after the selected word.
			afterRanges = new List<CharacterRange>();
			afterDistances = new List<double>();

			foreach (int i in breakpoints)
			{
				if (i >= selStart + selLen)
				{
					double distance = measurer.MeasureString(str.Substring(selStart + selLen, i - (selStart + selLen)), entryContextFont);
					if (distance <= maxCutWidth)
					{
						afterRanges.Add(new CharacterRange(selStart, i - selStart));
						afterDistances.Add(distance);
					}
				}
			}
		}

		private void HighlightCutString(CharacterRange cutRange)
		{
			HighlightCutString(cutRange.First, cutRange.Length);
		}

		/// <summary>
		/// Highlight the given cut string.
		/// </summary>
		private void HighlightCutString(int cutStart, int cutLen)
		{
			uiVerse.SelectAll();
			uiVerse.SelectionBackColor = uiVerse.BackColor;
			if (cutStart != -1)
			{
				// A cutStart of -1 means there is no cut, so only the selection is styled.
				uiVerse.Select(cutStart, cutLen);
				uiVerse.SelectionBackColor = Settings.Default.CutStringHighlightColor;
			}
			uiVerse.Select(selStart, selLen);
			uiVerse.SelectionColor = Color.DarkRed;
			uiVerse.SelectionFont = new Font(displayFont, FontStyle.Bold);
			// Collapses the selection so the RichTextBox selection does not show in the drawn
			// output.
			uiVerse.Select(0, 0);
		}

		/// <summary>
		/// Determine what the new cut string range should be, if a user clicked at the given index.
		/// </summary>
		private CharacterRange DetermineNewCutString(int index)
		{
			int before, after;
			// A click left of the selection's midpoint moves the start break, and a click to the
			// right moves the end break.
			if (index < selStart + (selLen / 2))
			{
				before = -1;

				// Pick the last breakpoint where the range contains the index value.
				for (int i = beforeRanges.Count - 1; i >= 0; i--)
				{
					if (beforeRanges[i].First <= index)
					{
						before = i;
						break;
					}
				}

				after = -1;
				if (before != -1)
				{
					for (int i = 0; i < afterRanges.Count; i++)
					{
						// The end is extended as far as the combined width allows, but not past
						// the current cut end when one exists.
						if (afterDistances[i] + beforeDistances[before] <= maxCutWidth
							&& (cutLen == -1 || afterRanges[i].First + afterRanges[i].Length <= cutStart + cutLen))
							after = i;
						else
							break;
					}
				}
			}
			else
			{
				before = beforeRanges.Count - 1;
				if (cutStart != -1)
				{
					for (int i = beforeRanges.Count - 1; i >= 0; i--)
					{
						if (beforeRanges[i].First <= cutStart)
						{
							before = i;
							break;
						}
					}
				}

				after = -1;
				if (before != -1)
				{
					for (int i = 0; i < afterRanges.Count; i++)
					{
						if (afterDistances[i] + beforeDistances[before] <= maxCutWidth)
							after = i;
						else
							break;
						// Stops at the first end break that reaches the click, so that break is
						// included.
						if (afterRanges[i].First + afterRanges[i].Length >= index)
							break;
					}
				}
			}

			// A pair of -1 values means no legal cut. Applied on click, it clears the cut.
			if (before == -1 || after == -1)
				return new CharacterRange(-1, -1);
			return new CharacterRange(beforeRanges[before].First, afterRanges[after].First + afterRanges[after].Length - beforeRanges[before].First);
		}

		#region UI drawing and event handlong stuff

		private void ManualCutControl_Paint(object sender, PaintEventArgs e)
		{
			uiVerse.Draw(0, -1, e.Graphics, new Rectangle(0, 0, Width, Height));
		}

		private void ManualCutControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (str == null)
				return;
			int strIndex = uiVerse.GetCharIndexFromPosition(e.Location);
			if (strIndex == -1)
				return;

			HighlightCutString(DetermineNewCutString(strIndex));

			this.Invalidate();
		}

		private void ManualCutControl_MouseLeave(object sender, EventArgs e)
		{
			if (str == null)
				return;
			// Restores the committed cut after hover previews.
			HighlightCutString(cutStart, cutLen);

			this.Invalidate();
		}

		private void ManualCutControl_Resize(object sender, EventArgs e)
		{
			uiVerse.Width = Width;
			uiVerse.Height = Height;
		}

		private void ManualCutControl_MouseDown(object sender, MouseEventArgs e)
		{
			if (str == null)
				return;
			if (e.Button != MouseButtons.Left)
				return;
			int strIndex = uiVerse.GetCharIndexFromPosition(e.Location);
			if (strIndex == -1)
				return;

			CharacterRange cr = DetermineNewCutString(strIndex);
			this.cutStart = cr.First;
			this.cutLen = cr.Length;
			HighlightCutString(cutStart, cutLen);

			OnCutChanged();

			this.Invalidate();
		}

		public event EventHandler CutChanged;

		protected void OnCutChanged()
		{
			if (this.CutChanged != null)
				this.CutChanged(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			// uiVerse is not in components, so it is disposed separately.
			if (disposing && uiVerse != null)
				uiVerse.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
