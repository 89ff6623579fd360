using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Windows.Forms;
using Adaptor;
using Gecko;
using Gecko.DOM;
using Gecko.Events;
using quavitra;
using quavitra.Extensions;
using PtxUtils;
using UnicodeHelper;
using Adaptor.GeckoExtensions;
using PtxUtils.UI.Winforms;
using System.Runtime.InteropServices;

namespace Adaptor
{
	/// <summary>
	/// Gives each copy/paste implementation Before events that a subscriber can mark handled to
	/// stop the default action; the events start with an empty handler so raising them never needs
	/// a null check.
	/// </summary>
	public abstract class BaseHtmlCopyPaste
	{
		/// <summary>
		/// Raised before the OnCopy is called.  If not marked as handled then the
		/// OnCopy function is run, otherwise it will abort.
		/// </summary>
		public event HandledEventHandler BeforeCopy = (s, e) => { };

		/// <summary>
		/// Called before the OnCopy function is executed.
		/// </summary>
		/// <returns>True if the item has been handled and the OnCopy function is to be aborted.</returns>
		protected bool OnBeforeCopy()
		{
			var args = new HandledEventArgs();
			BeforeCopy(this, args);
			return args.Handled;
		}

		/// <summary>
		/// Raised before the OnCut is called.  If not marked as handled then the
		/// OnCut function is run, otherwise it will abort.
		/// </summary>
		public event HandledEventHandler BeforeCut = (s, e) => { };

		/// <summary>
		/// Called before the OnCut function is executed.
		/// </summary>
		/// <returns>True if the item has been handled and the OnCut function is to be aborted.</returns>
		protected bool OnBeforeCut()
		{
			var args = new HandledEventArgs();
			BeforeCut(this, args);
			return args.Handled;
		}

		/// <summary>
		/// Raised before the OnPaste is called.  If not marked as handled then the
		/// OnPaste function is run, otherwise it will abort.
		/// </summary>
		public event HandledEventHandler BeforePaste = (s, e) => { };

		/// <summary>
		/// Called before the OnPaste function is executed.
		/// </summary>
		/// <returns>True if the item has been handled and the OnPaste function is to be aborted.</returns>
		protected bool OnBeforePaste()
		{
			var args = new HandledEventArgs();
			BeforePaste(this, args);
			return args.Handled;
		}
	}

	/// <summary>
	/// Base implementation handles default copy paste text and Html copy paste text
	/// </summary>
	public class DefaultCopyPasteImplementation : BaseHtmlCopyPaste, IHtmlEditorCopyPaste
	{

		private const string ClipboardParatextLangId = "ParatextLanguageId";
		protected FirefoxHtmlEditor _browser;
		private bool _replaceNbspWithTilde = true;

		public void SetBrowser(FirefoxHtmlEditor browser)
		{
			if (browser == null) throw new ArgumentNullException("browser");
			_browser = browser;
		}

		public void SetReplaceNbspWithTilde(bool replaceNbspWithTilde)
		{
			_replaceNbspWithTilde = replaceNbspWithTilde;
		}

		public bool ReplaceNbspWithTilde()
		{
			return _replaceNbspWithTilde;
		}

		// Returns true if handled
		public virtual bool Copy()
		{
			// A handled BeforeCopy counts as success, so the caller sees true even though nothing
			// was copied.
			if (OnBeforeCopy()) return true;
			return CopySelectionToClipboard();
		}

		// Returns true if handled
		public virtual bool Paste()
		{
			if (OnBeforePaste()) return true;

			IDataObject iData = ClipboardEx.GetDataObject();
			if (iData == null) return false;

			// The language id is read before the text so it can travel with the pasted content; it
			// is null when the clipboard did not come from this editor.
			DataFormats.Format format = DataFormats.GetFormat(ClipboardParatextLangId);
			string contentLangId = iData.GetData(format.Name) as string;

			string str = ClipboardEx.GetText();
			if (str.Length == 0) return false;

			// Non-breaking spaces become tildes on paste, while copy turns them into plain spaces,
			// so the two directions are not inverses.
			if (_replaceNbspWithTilde)
				str = str.Replace('\u00A0', '~');

			// Paste needs a live window with a focused selection; without one nothing is inserted
			// and false is returned.
			if (_browser.Window == null
				|| _browser.Window.Selection == null
				|| _browser.Window.Selection.FocusNode == null)
				return false;

			if (!IsSelectionEditable(_browser.Window.Selection))
				return false;
			var selection = _browser.HtmlDocument2.GetSelection();
			if (selection == null)
				return false;

			// HtmlRangeObject dur to the gecko cursor not being able to be placed accurately
			// according to offset, we need to put a span of the paste text and then put the
			// cursor immediately after it to emulate the text being selected
			var pRange = (IHTMLTxtRange)selection.createRange();
			// Inserting as HTML and then selecting the range leaves the cursor just after the
			// pasted text.
			pRange.pasteHTML(GetHtml(str, contentLangId));
			pRange.select();

			return true;
		}

		/// <summary>
		/// Cuts the selected editor text to the clipboard.
		/// </summary>
		/// <returns>true if the action was handled, false otherwise</returns>
		public virtual bool Cut()
		{
			if (OnBeforeCut()) return true;

			// Copy happens first and delete only if it succeeded, so a failed clipboard write
			// never loses text.
			if (!IsSelectionEditable(_browser.Window.Selection)) return false;
			if (!CopySelectionToClipboard()) return false;
			DeleteSelection();

			return true;
		}

		public virtual void DeleteSelection()
		{
			GeckoSelection selection = _browser.Window.Selection;
			if (selection == null) return;

			var range = selection.GetSafeRange();
			range?.DeleteContents();
		}

		protected virtual string GetHtml(string insertingText, string contentLangId)
		{
			// Prefers the HTML clipboard format; when none can be extracted the plain text is
			// escaped so markup characters are inserted literally.
			var html = HtmlAdaptorUtils.GetConvertedHtmlStringFromClipboard();
			string htmlContent = HtmlAdaptorUtils.ExtractHtmlContentFromClipboardFormattedHtml(html, true);
			return htmlContent ?? SecurityElement.Escape(insertingText);
		}

		#region Private Methods

		private bool CopySelectionToClipboard()
		{

			// This first read only decides whether anything is selected at all; the text actually
			// placed on the clipboard is taken from the range below when one exists.
			var text = _replaceNbspWithTilde
				? _browser.GetSelectionText().Replace('\u00A0', ' ')
				: _browser.GetSelectionText();
			if (text.Length <= 0) return false;

			GeckoSelection selection = _browser.Window.Selection;
			if (selection == null) return false;

			IHTMLTxtRange selRange = _browser.HtmlDocument2.GetSelection().createRange() as IHTMLTxtRange;
			if (selRange != null && selRange.text != null)
			{
				text = selRange.text;
			}
			else
			{
				text = _browser.GetSelectionText();
				if (text.Length <= 0) return false;
			}
			if (_replaceNbspWithTilde)
				text = text.Replace('\u00A0', ' ');

			GeckoRange range = selection.GetSafeRange();
			if (range == null) return false;

			// The HTML copy comes from the DOM range while the plain text comes from the text
			// range, so both formats describe the same selection.
			var html = range.CloneContents().SerializeToHtml();

			var dataObj = new DataObject();
			dataObj.SetText(text);
			dataObj.SetData(DataFormats.Html, new MemoryStream(HtmlAdaptorUtils.FormatAsHtml(html)));
			// The language id is only written when set, letting paste into another editor
			// recognise where the content came from.
			if (!string.IsNullOrEmpty(_browser.ContentLangId))
			{
				DataFormats.Format format = DataFormats.GetFormat(ClipboardParatextLangId);
				dataObj.SetData(format.Name, _browser.ContentLangId);
			}

			return ClipboardEx.SetDataObject(dataObj);
		}

		private bool IsSelectionEditable(GeckoSelection selection)
		{
			// Both ends must be editable, so a selection that starts or ends in read-only content
			// is refused.
			if (selection == null)
				return false;
			if (!_browser.IsNodeEditable(selection.AnchorNode))
				return false;

			if (!_browser.IsNodeEditable(selection.FocusNode))
				return false;
			return true;
		}

		#endregion

	}

	/// <summary>
	/// This implementation limits the copy amount of raw text to a maximum of
	/// max Chars of the editor, rather then using the editors visible selection, however
	/// there will be no Html copied to the clipboard (so a user cannot paste this content
	/// back into the editor).
	/// 
	/// A minimum size is assumed to be set on the maxChars so the min amount is capped at
	/// 400.
	/// </summary>
	public class LimitedLengthCopyImplemenation : DefaultCopyPasteImplementation
	{
		const int minResourceCopyLimit = 400;

		/// <summary>
		/// Copies a raw text of maximum third of the editor
		/// 
		/// If a user clicks copy with no selection, the entire editor is generally selected
		/// we don't want this, so instead we are going to use the first third of the
		/// body only, i.e. unselect the entire body and work on the first third of the
		/// body
		/// </summary>
		/// <returns></returns>
		public override bool Copy()
		{
			// copy max third of the document that's been selected by default (i.e. always select only the first
			// 1/3 of the document).

			string text = _browser.GetSelectionText();
			// Short selections are copied unchanged; only selections longer than both 400
			// characters and a third of the body are trimmed.
			if (text.Length <= minResourceCopyLimit)
				return base.Copy();

			int bodyLen = _browser.GetBodyLength();
			// The cap is a third of the body but never under 400, so a 3000-character body allows
			// 1000 characters and a 600-character body allows 400.
			int wantedLen = System.Math.Max(bodyLen / 3, minResourceCopyLimit);

			if (text.Length <= wantedLen)
				return base.Copy();

			var range = _browser.HtmlDocument2.GetSelection()?.createRange() as HtmlRangeObjectAdaptor;
			if (range == null)
				return false;

			// Keeps the selection start and shortens it to the cap, then reselects so the base
			// copy sees the trimmed range.
			range.SetOffsetAndLength(range.Offset, wantedLen);
			range.select();

			return base.Copy();
		}

		public override bool Cut()
		{
			// cut not permitted in this instance
			return false;
		}

		public override bool Paste()
		{
			// paste not permitted in this word
			return false;
		}
	}

	/// <summary>
	/// Implementation for Html text boxes based on the Html selection.
	/// </summary>
	public class HtmlFormCopyPasteImplementation : BaseHtmlCopyPaste, IHtmlEditorCopyPaste
	{
		private FirefoxHtmlEditor _browser;
		private bool _replaceNbspWithTilde;

		public void SetBrowser(FirefoxHtmlEditor browser)
		{
			if (browser == null) throw new ArgumentNullException("browser");
			_browser = browser;
		}

		public void SetReplaceNbspWithTilde(bool replaceNbspWithTilde)
		{
			_replaceNbspWithTilde = replaceNbspWithTilde;
		}

		public bool ReplaceNbspWithTilde()
		{
			return _replaceNbspWithTilde;
		}

		public bool Copy()
		{
			if (OnBeforeCopy()) return true;

			var active = _browser.HtmlDocument2.GetActiveElement();
			if (active is IHTMLInputElement)
			{
				var input = (IHTMLInputElement)active;
				var range = input.createTextRange();

				var duplicatedRange = range.duplicate();
				// Moving both ends back by int.MinValue characters returns the negated distance to
				// the start of the input, giving the start and end offsets of the selection.
				int start = -duplicatedRange.moveStart("character", int.MinValue);
				int end = -duplicatedRange.moveEnd("character", int.MinValue);
				var length = end - start;
				if (length == 0)
					return false;

				// be sure the clipboard text is unicode with no trailing junk like it has now
				return ClipboardEx.SetText(range.text, TextDataFormat.UnicodeText);
			}
			// be sure the clipboard text is unicode with no trailing junk like it has now
			return ClipboardEx.SetText(_browser.GetSelectionText(), TextDataFormat.UnicodeText);
		}

		public bool Paste()
		{
			if (OnBeforePaste()) return true;

			string text = ClipboardEx.GetText();
			if (text.Length > 0)
			{
				var active = _browser.HtmlDocument2.GetActiveElement();
				if (!(active is IHTMLInputElement))
					return false;

				if (active.HasAttribute("readonly"))
					return false;

				var input = (IHTMLInputElement)active;
				var maxLength = input.maxLength;
				if (maxLength >= 0)
				{
					string currentText = input.value;
					// Pasted text is cut down to the room the maxlength leaves; for example
					// maxlength 10 with 7 characters present keeps the first 3 clipboard
					// characters, and a full box keeps none.
					if ((text.Length + currentText.Length) > maxLength)
						text = currentText.Length >= maxLength
								   ? ""
								   : text.Substring(0, (maxLength - currentText.Length));
				}

				// In Firefox 10 if the input box has type=number then createTextRange() generates a
				//   System.Runtime.InteropServices.COMException: Cannot call REGISTERTEXTRANGE for this provider.
				IHTMLTxtRange range;
				try
				{
					range = input.createTextRange();
				}
				catch (Exception)
				{
					// When no text range can be made the whole value is replaced by the clipboard
					// text rather than inserted at the cursor.
					input.value = text;
					return true;
				}

				range.text = text;
				// Moving the start past the inserted text collapses the range so the cursor ends
				// after it.
				range.moveStart("character", text.Length);
				range.select();
				return true;
			}

			return false;
		}


		public bool Cut()
		{
			if (OnBeforeCut()) return true;

			var active = _browser.HtmlDocument2.GetActiveElement();
			if (active == null)
				return false;

			if (active.HasAttribute("readonly"))
				return false;

			if (!Copy())
				return false;

			DeleteSelection();

			return true;
		}

		public void DeleteSelection()
		{
			var active = _browser.HtmlDocument2.GetActiveElement();
			if (!(active is IHTMLInputElement))
				return;

			var input = (IHTMLInputElement)active;
			var range = input.createTextRange();

			// The length is taken before the text is cleared, because it is needed afterwards to
			// move the end back.
			var charCount = range.Length();
			range.text = String.Empty;
			range.moveEnd("character", -charCount);
			range.select();
		}

	}

	/// <summary>
	/// Copy paste implementation that allows copy paste of HtmlTextBox classes.
	/// 
	/// HtmlTextBox requires a different implementation then the browser as it needs
	/// to bypass the WM_PASTE windows hooking.
	/// </summary>
	public class HtmlTextBoxCopyPasteImplementation : BaseHtmlCopyPaste, IHtmlEditorCopyPaste
	{
		private HtmlTextBox _textBox;
		private bool _replaceNbspWithTilde = true;

		public HtmlTextBoxCopyPasteImplementation(HtmlTextBox textBox)
		{
			this._textBox = textBox;
		}

		// dont care, because the text box is the one with the value
		public void SetBrowser(FirefoxHtmlEditor browser)
		{
		}

		public bool Copy()
		{
			if (OnBeforeCopy()) return true;

			if (_textBox.SelectionLength == 0)
				return false;

			return ClipboardEx.SetText(_textBox.Text.SubstringSafe(_textBox.SelectionStart, _textBox.SelectionLength), TextDataFormat.UnicodeText);
		}

		public bool Paste()
		{
			if (OnBeforePaste()) return true;

			if (_textBox.ReadOnly || !_textBox.Enabled)
				return false;

			string text = ClipboardEx.GetText();
			if (text.Length > 0)
			{
				var fullText = _textBox.Text;
				// The selection start is clamped to the text so an out-of-range value cannot make
				// Remove throw.
				var selStart = Math.Max(0, Math.Min(fullText.Length, _textBox.SelectionStart));
				var remainingText = fullText.Remove(selStart, Math.Min(_textBox.SelectionLength, fullText.Length - selStart));
				// Space left is MaxLength minus the text that remains after the selection is
				// removed; with MaxLength 20, 18 characters and 3 selected, up to 5 characters are
				// inserted.
				var remainingLen = _textBox.MaxLength - remainingText.Length;
				var insertLen = Math.Min(remainingLen, text.Length);
				if (insertLen > 0)
				{
					_textBox.Text = remainingText.Insert(selStart, text.Substring(0, insertLen));
					_textBox.SelectionStart = selStart + insertLen;
					_textBox.SelectionLength = 0;
					return true;
				}
			}

			return false;
		}


		public bool Cut()
		{
			// Unlike the other implementations, the copy runs before BeforeCut is raised, so a
			// handled BeforeCut still leaves the text on the clipboard.
			if (_textBox.ReadOnly || !_textBox.Enabled || !Copy())
				return false;

			if (OnBeforeCut()) return true;

			DeleteSelection();
			return true;
		}

		public void DeleteSelection()
		{
			if (_textBox.ReadOnly || !_textBox.Enabled)
				return;

			var selStart = _textBox.SelectionStart;
			_textBox.Text = _textBox.Text.Remove(_textBox.SelectionStart, _textBox.SelectionLength);
			_textBox.SelectionStart = selStart;
			_textBox.SelectionLength = 0;
		}

		public void SetReplaceNbspWithTilde(bool replaceNbspWithTilde)
		{
			_replaceNbspWithTilde = replaceNbspWithTilde;
		}

		public bool ReplaceNbspWithTilde()
		{
			return _replaceNbspWithTilde;
		}
	}

	/// <summary>
	/// Implementation that allows copy paste for HtmlEditableComboBox's
	/// </summary>
	public class HtmlEditableComboBoxCopyPasteImplementation : BaseHtmlCopyPaste, IHtmlEditorCopyPaste
	{
		private HtmlEditableComboBox _comboBox;
		private bool _replaceNbspWithTilde = true;

		public HtmlEditableComboBoxCopyPasteImplementation(HtmlEditableComboBox comboBox)
		{
			this._comboBox = comboBox;
		}

		// dont care, because the text box is the one with the value
		public void SetBrowser(FirefoxHtmlEditor browser)
		{
		}

		public bool Copy()
		{
			if (OnBeforeCopy()) return true;

			if (_comboBox.SelectionLength == 0)
				return false;

			return ClipboardEx.SetText(_comboBox.Text.Substring(_comboBox.SelectionStart, _comboBox.SelectionLength), TextDataFormat.UnicodeText);
		}

		public bool Paste()
		{
			// A disabled combo box is refused before BeforePaste is raised, so subscribers are not
			// told about that attempt.
			if (!_comboBox.Enabled)
				return false;
			if (OnBeforePaste()) return true;

			string text = ClipboardEx.GetText();
			if (text.Length <= 0)
				return false;
			var selStart = _comboBox.SelectionStart;
			// RawText is edited here while DeleteSelection edits Text; the new text is set without
			// altering the drop-down options.
			var newText = _comboBox.RawText.Remove(selStart, _comboBox.SelectionLength);
			_comboBox.SetTextWithOutChangingComboOptions(newText.Insert(selStart, text));
			_comboBox.SelectionStart = selStart + text.Length;
			_comboBox.SelectionLength = 0;
			return true;
		}


		public bool Cut()
		{
			if (!_comboBox.Enabled || !Copy())
				return false;
			// The copy already happened when BeforeCut is raised; a handled BeforeCut only skips
			// the delete.
			if (OnBeforeCut()) return true;

			DeleteSelection();
			return true;
		}

		public void DeleteSelection()
		{
			if (!_comboBox.Enabled)
				return;

			var selStart = _comboBox.SelectionStart;
			_comboBox.SetTextWithOutChangingComboOptions(_comboBox.Text.Remove(_comboBox.SelectionStart, _comboBox.SelectionLength));
			_comboBox.SelectionStart = selStart;
			_comboBox.SelectionLength = 0;
		}
		public void SetReplaceNbspWithTilde(bool replaceNbspWithTilde)
		{
			_replaceNbspWithTilde = replaceNbspWithTilde;
		}

		public bool ReplaceNbspWithTilde()
		{
			return _replaceNbspWithTilde;
		}

	}

	/// <summary>
	/// Implementation that allows copy paste for HtmlDataGridView's
	/// </summary>
	public class HtmlDataGridViewCopyPasteImplementation : IHtmlEditorCopyPaste
	{
		private HtmlDataGridView _dataGridView;
		private FirefoxHtmlEditor _browser;
		private bool _replaceNbspWithTilde = true;

		public HtmlDataGridViewCopyPasteImplementation(HtmlDataGridView dataGridView)
		{
			this._dataGridView = dataGridView;
		}

		public void SetBrowser(FirefoxHtmlEditor browser)
		{
			_browser = browser;
		}

		public bool Copy()
		{
			var currentInputElement = _dataGridView.GetCurrentSelectedTextBox();
			if (currentInputElement == null)
				return false;

			// Selection offsets are unsigned, so the length is cast to int and a non-positive
			// result means nothing is selected.
			int selectionLength = (int)(currentInputElement.SelectionEnd - currentInputElement.SelectionStart);
			if (selectionLength <= 0)
				return false;

			var txt = currentInputElement.Value;

			return ClipboardEx.SetText(txt.Substring((int)currentInputElement.SelectionStart, selectionLength), TextDataFormat.UnicodeText);
		}

		public bool Paste()
		{
			var currentInputElement = _dataGridView.GetCurrentSelectedTextBox();
			if (currentInputElement == null)
				return false;

			var clipboardText = ClipboardEx.GetText();
			if (clipboardText.Length <= 0)
				return false;

			var currentText = currentInputElement.Value;
			int selectionLength = (int)(currentInputElement.SelectionEnd - currentInputElement.SelectionStart);
			var pos = currentInputElement.SelectionStart;
			if (selectionLength > 0)
			{
				currentText = currentText.Remove((int)currentInputElement.SelectionStart, selectionLength);
			}

			currentText = currentText.Insert((int)currentInputElement.SelectionStart, clipboardText);
			currentInputElement.Value = currentText;
			// Only the selection end is moved; the start stays at the old position, so the pasted
			// text ends up selected.
			currentInputElement.SelectionEnd = pos + (uint)clipboardText.Length;
			return true;
		}

		public bool Cut()
		{
			if (!Copy())
				return false;

			DeleteSelection();
			return true;
		}

		public void DeleteSelection()
		{
			var currentInputElement = _dataGridView.GetCurrentSelectedTextBox();
			if (currentInputElement == null)
				return;

			var currentText = currentInputElement.Value;
			int selectionLength = (int)(currentInputElement.SelectionEnd - currentInputElement.SelectionStart);
			if (selectionLength <= 0)
				return;

			currentText = currentText.Remove((int)currentInputElement.SelectionStart, selectionLength);
			currentInputElement.Value = currentText;
			currentInputElement.SelectionEnd = currentInputElement.SelectionStart;
		}
		public void SetReplaceNbspWithTilde(bool replaceNbspWithTilde)
		{
			_replaceNbspWithTilde = replaceNbspWithTilde;
		}

		public bool ReplaceNbspWithTilde()
		{
			return _replaceNbspWithTilde;
		}

		/// <summary>
		/// This implementation has no Before events; subscribing or unsubscribing has no effect and
		/// nothing is ever raised.
		/// </summary>
		public event HandledEventHandler BeforeCopy
		{
			add { return; }
			remove { return; }
		}

		public event HandledEventHandler BeforeCut
		{
			add { return; }
			remove { return; }
		}

		public event HandledEventHandler BeforePaste
		{
			add { return; }
			remove { return; }
		}
	}
}
