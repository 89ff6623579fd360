/*
 * A combo box whose editable text is an HTML editor, tied through a ScrControlHandler to a
 * scripture text. Text read or written, and each item added, passes through that text's Normalize
 * when one is set. The box hooks itself in as the editor's edit designer: a keypress sets
 * allowAutoCorrect, and a later navigation to "textchanged.php" is cancelled and turned into an
 * auto-replace or auto-correct attempt. If no correction happens, an ordinary TextChanged is
 * raised instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using PtxUtils;
using quavitra;

namespace Paratext.Base.ScriptureEditor
{
	public class HtmlScrComboBox : HtmlEditableComboBox, IHTMLEditDesigner, ISupportInitialize
	{
		/// <summary>
		/// Created in the constructor and never replaced, so the ScrText setter can use it without
		/// a null check.
		/// </summary>
		private readonly ScrControlHandler controlHandler;
		/// <summary>
		/// Set by a keypress and cleared after a correction is applied, so the text set by that
		/// correction does not trigger another one before the user types again.
		/// </summary>
		private bool allowAutoCorrect;

		public event EventHandler EnterPressed;

		public HtmlScrComboBox ()
		{
			InitializeComponent ();
			controlHandler = new ScrControlHandler (this);
			HtmlEditorAdaptor?.SetEditDesigner (this);
		}

		/// <summary>The designer sets the box's properties between these: its layout waits until they are all set.</summary>
		void ISupportInitialize.BeginInit() => SuspendLayout();

		void ISupportInitialize.EndInit() => ResumeLayout();

		[Browsable (false)]
		[ReadOnly (true)]
		public ScrText ScrText
		{
			get { return controlHandler?.ScrText; }
			set { controlHandler.ScrText = value; }
		}

		public bool DisableAutoCorrect { get; set; }

		public override bool OptionsAreRTL => ScrText?.RightToLeft ?? false;

		#region Overrides

		protected override void OnKeyDown (KeyEventArgs e)
		{
			// Return is swallowed only when a handler is attached; otherwise it reaches the base
			// box as usual.
			if (e.KeyCode == Keys.Return && EnterPressed != null)
			{
				e.SuppressKeyPress = true;
				EnterPressed (this, EventArgs.Empty);
			}

			base.OnKeyDown (e);
		}

		public override string Text
		{
			get { return NormalizeText (base.Text); }
			set { base.Text = NormalizeText (value); }
		}

		private string NormalizeText (string text)
		{
			if (ScrText != null)
				return controlHandler.ScrText.Normalize (text, false);
			return text;
		}

		/// <summary>
		/// Duplicates are detected after normalizing, so two strings that normalize the same add
		/// only one item.
		/// </summary>
		public void SetItems (List<string> items)
		{
			foreach (string str in items)
			{
				string normalized = NormalizeText (str);
				if (!Items.Contains (normalized))
					Items.Add (normalized);
			}
		}

		/// <summary>
		/// Gets a list of items in the drop down for this combo box.
		/// </summary>
		/// <param name="maxCount">Maximum number of items to return.</param>
		/// <returns>List of items of type string which should be in the Items of the drop down.</returns>
		public List<string> GetItems (int maxCount)
		{
			// The current text goes first, then the other items in their existing order, cut to
			// maxCount. Example: Text "b", Items a, b, c, maxCount 2 gives b, a.
			List<string> list = new List<string> ();
			if (Text.Length > 0)
				list.Add (Text);
			list.AddRange (Items.Cast<string> ()
				.Where (s => s != Text)
				.Select (s => NormalizeText (s)));
			while (list.Count > maxCount)
				list.RemoveAt (maxCount);
			return list;
		}
		#endregion

		#region Windows Forms Designer generated code

		private void InitializeComponent ()
		{
			SuspendLayout ();
			ResumeLayout (false);
		}

		#endregion

		protected override void HtmlComboBox_BeforeNavigate (Object s,
			BeforeNavigateEventArgs e)
		{
			var url = e.Target;

			// Cancelling stops the browser from actually navigating; the URL only signals that the
			// text changed.
			if (StringUtils.ParseUrl (url, "textchanged.php", out _))
			{
				e.Cancel = true;
				if (!HandleTextChanged ())
					OnTextChanged (EventArgs.Empty);
			}
			else
			{
				base.HtmlComboBox_BeforeNavigate (s, e);
			}
		}

		private bool HandleTextChanged ()
		{
			if (DisableAutoCorrect || !allowAutoCorrect || ScrText == null)
				return false;

			string newText;
			int newSelStart;
			// Auto-replace is tried first, and only when the project allows invisible characters;
			// auto-correct runs only if it made no change.
			if ((ScrText.Settings.AllowInvisibleChars &&
				AutoReplaceAdapter.Adapter.AutoReplace (RawText, SelectionStart, out newText, out newSelStart)) ||
				ScrText.AutoCorrect.AutoCorrect (RawText, SelectionStart, out newText, out newSelStart))
			{
				allowAutoCorrect = false;
				SetTextWithOutChangingComboOptions (newText);
				// A zero-length selection at newSelStart leaves the caret where the corrector
				// placed it.
				Select (newSelStart, 0);

				return true;
			}
			return false;
		}

		public int PreHandleEvent (int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			// Returns 1 for every event and only records keypresses, so a text change not caused
			// by typing is never corrected.
			if (pIEventObj.EventType == "keypress")
				allowAutoCorrect = true;
			return 1;
		}

		public int PostHandleEvent (int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return 1;
		}

		public int TranslateAccelerator (int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return 1;
		}

		public int PostEditorEventNotify (int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return 1;
		}
	}
}
