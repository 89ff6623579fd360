using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using SIL.WritingSystems;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Text box bound to a ScrText that normalizes text in both directions, auto-corrects typed
	/// input, and raises EnterPressed.
	/// </summary>
	public class HtmlScrTextBox : HtmlTextBoxFirefox, IHTMLEditDesigner
	{
		private readonly ScrControlHandler controlHandler;
		private bool allowAutoCorrect = false;
		public event EventHandler EnterPressed;

		public HtmlScrTextBox()
		{
			InitializeComponent();
			if (!this.ReallyInDesignMode)
			{
				// controlHandler stays null in design mode, so ScrText reads null there and the
				// setter cannot be used.
				controlHandler = new ScrControlHandler(this);
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public ScrText ScrText
		{
			get { return controlHandler?.ScrText; }
			set { controlHandler.ScrText = value; }
		}
		/// <summary>
		/// Gets or sets the units' canonical representations.
		/// </summary>
		public override String Text
		{
			get
			{
				if (ScrText != null)
					return ScrText.Normalize(base.Text);
				else
					return base.Text;
			}
			set
			{
				if (ScrText != null)
					base.Text = ScrText.Normalize(value);
				else
					base.Text = value;
			}
		}
		private void ScrTextBox_TextChanged(object sender, EventArgs e)
		{
			if (Multiline || SupportsShowWhitespace)
			{
				if (Text == "" && GetTextBoxElement() != null && GetBodyElement() != null)
				{
					//Firefox will only shrink an empty input if it's explicitly set.
					GetTextBoxElement().style.SetHeight(string.Format("{0}px", Height));
				}
			}
			// Auto-correction only runs after PreHandleEvent has seen a keypress, so programmatic
			// Text changes are not corrected.
			if (!allowAutoCorrect)
				return;

			string newText;
			int newSelectionIndex;
			// AutoReplace is only tried when invisible characters are allowed. AutoCorrect runs
			// whenever AutoReplace is skipped or makes no change.
			if ((ScrText != null && ScrText.Settings.AllowInvisibleChars &&
			     AutoReplaceAdapter.Adapter.AutoReplace(Text, SelectionStart, out newText, out newSelectionIndex)) ||
			    (ScrText != null && ScrText.AutoCorrect.AutoCorrect(Text, SelectionStart, out newText,
				    out newSelectionIndex)))
			{
				// The flag is cleared before assigning Text, so the TextChanged raised by that
				// assignment returns early instead of correcting again.
				allowAutoCorrect = false;
				this.Text = newText;
				this.Select(newSelectionIndex, 0);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// The key press is only suppressed when someone handles EnterPressed. Otherwise
				// Enter behaves normally.
				if (EnterPressed != null)
				{
					// prevent the windows 'ding' sound
					e.SuppressKeyPress = true;
					EnterPressed(this, EventArgs.Empty);
				}
			}

			base.OnKeyDown(e);
		}

		/// <summary>
		/// Reloads the document.
		/// </summary>
		protected override void Reload()
		{
			// Reload replaces the document, so the edit designer must be registered again
			// afterwards.
			base.Reload();
			// Make sure we're using the correct Editor Designer.
			if (!this.ReallyInDesignMode)
				this.HtmlEditorAdaptor.SetEditDesigner(this);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// HtmlScrTextBox
			// 
			this.TextChanged += new System.EventHandler(this.ScrTextBox_TextChanged);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Returning 1 (S_FALSE) lets the editor's default handling continue for every event.
		/// </summary>
		public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			if (pIEventObj.EventType == "keypress")
				allowAutoCorrect = true;
			// EventObject.returnValue is true (default) 
			return 1;
		}

		/// <summary>
		/// Post-processes the given event for the document.  
		/// </summary>
		public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			// EventObject.returnValue is true (default) 
			return 1;
		}

		/// <summary>
		/// Called when a keyboard accelerator (shortcut key) event occurs in the editor.
		/// </summary>
		/// <param name="inEvtDispId">ID of the event</param>
		/// <param name="pIEventObj">IE event object</param>
		/// <returns>S_OK to override default accelerator behavior; 
		/// S_FALSE to allow default accelerator behavior</returns>
		public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			// EventObject.returnValue is true (default) 
			return 1;
		}

		/// <summary>
		/// Post-processes the given event for the surppored Editor Interface. 
		/// </summary>
		public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			// EventObject.returnValue is true (default) 
			return 1;
		}
	}

	/// <summary>
	/// Host control to allow whitespace popup to be associated with a toolstripcontrol.
	/// </summary>
	public class HtmlScrTextBoxToolStripHost : ToolStripControlHost
	{
		public HtmlScrTextBoxToolStripHost()
			: base(new HtmlScrTextBox())
		{
			WhitespacePreviewPopup.AddPopup(this);
		}

		public override System.Drawing.Size Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				base.Size = value;
				// Keeps the hosted text box from shrinking below the size given to the host.
				if (this.Control != null)
				{
					this.Control.MinimumSize = value;
				}
			}
		}
	}
}
