/*
 * Search filter box that raises SearchPerformed either at once on Enter or one second after typing
 * stops. Its background color shows whether the filter is empty, matched something, or matched
 * nothing. Each text change restarts the timer. A tick fires the event only when the text differs
 * from the last searched text, so Enter followed by a pending tick cannot search twice. Callers
 * set SearchCount after searching to update the color. ToolStripSearchScrTextBox hosts the box in
 * tool strips, forwards its search and size events, and raises NextControl on a plain Tab key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Themes;
using PtxUtils.UI;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Extension of ScrTextBox in which only one event (SearchPerformed) is handled.
	/// If the event handler for SearchPerformed is called asynchronously, it should check to see the
	/// search text has changed while it was waiting to run.
	/// </summary>
	public class SearchScrTextBox : HtmlScrTextBox
	{
		System.Windows.Forms.Timer uiTimer;
		private System.ComponentModel.IContainer components;
		private readonly PromptHelper promptHelper;
		/// <summary>
		/// Each color falls back to a fixed value when no theme is current.
		/// </summary>
		private readonly Color foundHits = Theme.Current?.GetColor("background_green") ?? Color.Black;
		private readonly Color noHits = Theme.Current?.GetColor("background_orange") ?? Color.Black;
		private readonly Color noFilter = Theme.Current?.GetColor("background_window") ?? Color.White;
		/// <summary>
		/// Starts at 0, so non-empty text shows the no-hits color until a caller sets a count.
		/// </summary>
		private int searchCount;
		/// <summary>
		/// This is the text the last time we did a SearchPerformed action.
		/// It is used to avoid duplicate events if the user e.g. presses Enter.
		/// </summary>
		private string lastSearchPerformedTextValue;

		public event EventHandler SearchPerformed;

		public SearchScrTextBox() : base()
		{
			InitializeComponent();
			this.promptHelper = PromptHelper.CreatePrompt(this, "Filter Text".Localize("Hint for filter text box"),
				Theme.Current?.GetColor("text_dimmed") ?? Color.Gray, Theme.Current?.GetColor("background_window") ?? Color.White, ContentAlignment.MiddleLeft, true);
		}

		public int SearchCount
		{
			get { return searchCount; }
			set
			{
				searchCount = value;
				// Empty text gives noFilter; otherwise a count of 0 gives noHits and anything else
				// foundHits, e.g. text "abc" with 3 hits is green.
				BackColor = SearchText != "" ? SearchCount == 0 ? noHits : foundHits : noFilter;
			}
		}

		public string SearchText { get { return Text; } set { Text = value; } }

		public void SetTooltipText(string tooltip)
		{
			promptHelper.TooltipText = tooltip;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			this.uiTimer.Interval = 1000;
			this.uiTimer.Tick += uiTimer_Tick;
			this.TextChanged += SearchScrTextBox_TextChanged;
			EnterPressed += SearchScrTextBox_EnterPressed;
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			// Runs outside the disposing check, so the timer is stopped on both dispose paths.
			this.uiTimer.Stop();
			base.Dispose(disposing);
		}

		void SearchScrTextBox_EnterPressed(object sender, EventArgs e)
		{
			this.uiTimer.Stop();
			// Enter always raises the event, even for unchanged text; recording the text keeps a
			// later tick from repeating the same search.
			lastSearchPerformedTextValue = Text;
			if (SearchPerformed != null)
				SearchPerformed(this, EventArgs.Empty);
		}

		void uiTimer_Tick(object sender, EventArgs e)
		{
			this.uiTimer.Stop();
			// For example, typing "ab", pressing Enter, then pausing gives one search, because the
			// tick sees "ab" already searched.
			if (lastSearchPerformedTextValue == Text)
				return;
			lastSearchPerformedTextValue = Text;
			if (SearchPerformed != null)
				SearchPerformed(this, EventArgs.Empty);
		}

		void SearchScrTextBox_TextChanged(object sender, EventArgs e)
		{
			this.uiTimer.Stop();
			// Stopping before starting restarts the one-second countdown, so only the final pause
			// in typing triggers a search.
			this.uiTimer.Start();
			// Uses the previous SearchCount until the caller reports the new result count.
			BackColor = SearchText != "" ? SearchCount == 0 ? noHits : foundHits : noFilter;
		}
	}

	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
		ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.StatusStrip)]
	public class ToolStripSearchScrTextBox : ToolStripControlHost
	{
		public ToolStripSearchScrTextBox()
			: base(new SearchScrTextBox())
		{
			SearchScrTextBoxControl.SearchPerformed += SearchScrTextBoxControl_SearchPerformed;
			// Re-raises the hosted control's size changes through this item's own SizeChanged
			// event, with the item as sender.
			Control.SizeChanged += delegate {
				if (SizeChanged != null)
					SizeChanged(this, EventArgs.Empty);
			};
			// When the hosted box has no HTML editor adaptor, Tab handling is not wired.
			if (SearchScrTextBoxControl.HtmlEditorAdaptor != null)
				SearchScrTextBoxControl.HtmlEditorAdaptor.HtmlEvent += HtmlEditorOnHtmlEvent;
			WhitespacePreviewPopup.AddPopup(this);
		}

	    void HtmlEditorOnHtmlEvent(object o, quavitra.HtmlEventArgs htmlEventArgs)
		{
            var ev = htmlEventArgs.Event;
			if (ev == null)
				return;
			if (ev.EventType == "keydown")
			{
				// should be equivalent for our purposes, I think, to javascript.ctrlLeft
				// another interesting one: altLeft, which will be true when either
				// left or right Alt key is down.
				if (ev.CtrlKey || ev.AltKey)
					return;
				// Key code 9 is Tab; Ctrl+Tab or Alt+Tab returned earlier, so only a plain Tab
				// moves on.
				if (ev.keyCode != 9)
					return;
				if (NextControl != null)
					NextControl(this, EventArgs.Empty);
			}
		}

		public event EventHandler SearchPerformed;
		public event EventHandler SizeChanged;
		public event EventHandler NextControl;

		/// <summary>
		/// Reads 0 and ignores writes when the hosted control is not a SearchScrTextBox.
		/// </summary>
		public int SearchCount { get { return SearchScrTextBoxControl?.SearchCount ?? 0; } set { if (SearchScrTextBoxControl != null) SearchScrTextBoxControl.SearchCount = value; } }
		[Browsable(false)]
		[ReadOnly(true)]
		public string SearchText { get { return SearchScrTextBoxControl?.SearchText; } set { if (SearchScrTextBoxControl != null) SearchScrTextBoxControl.SearchText = value; } }
		[Browsable(false)]
		[ReadOnly(true)]
		public ScrText ScrText { set { ((SearchScrTextBox)Control).ScrText = value; } }
		public SearchScrTextBox SearchScrTextBoxControl { get { return Control as SearchScrTextBox; } }

		/// <summary>
		/// Re-raises the search with this tool strip item as sender, so handlers see the item
		/// rather than the inner box.
		/// </summary>
		void SearchScrTextBoxControl_SearchPerformed(object sender, EventArgs e)
		{
			if (SearchPerformed != null)
				SearchPerformed(this, EventArgs.Empty);
		}
	}
}
