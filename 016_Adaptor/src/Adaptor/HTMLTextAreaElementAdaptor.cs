/*
 * Supports textarea editing for callers that count line breaks as "\r\n", while Gecko counts a
 * line break as a single "\n". HTMLTextAreaElementAdaptor adds "\r" when reading the inner text,
 * and createTextRange hands out an HtmlTextAreaRangeObjectAdaptor. That range snapshots the Gecko
 * selection when it is built. It stores each end as a Gecko offset plus the number of newlines
 * before it, and their sum is the caller-facing position. The move methods change only these
 * cached values, and select writes the Gecko offsets back to the textarea.
 */
using Gecko;
using Gecko.DOM;
using Gecko.WebIDL;
using quavitra;
using System;

namespace Adaptor
{
	public class HTMLTextAreaElementAdaptor : HTMLElementAdaptor, quavitra.IHTMLTextAreaElement
	{
		internal HTMLTextAreaElementAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement) : base(adaptor, wrappedElement)
		{
		}

		#region IHTMLTextAreaElement Members

		string IHTMLTextAreaElement.type
		{
			get { throw new NotImplementedException(); }
		}

		string IHTMLTextAreaElement.value
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		string IHTMLTextAreaElement.name
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		object IHTMLTextAreaElement.status
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		bool IHTMLTextAreaElement.disabled
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		IHTMLFormElement IHTMLTextAreaElement.form
		{
			get { throw new NotImplementedException(); }
		}

		string IHTMLTextAreaElement.defaultValue
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		object IHTMLTextAreaElement.onchange
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		object IHTMLTextAreaElement.onselect
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		bool IHTMLTextAreaElement.readOnly
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		int IHTMLTextAreaElement.rows
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		int IHTMLTextAreaElement.cols
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		string IHTMLTextAreaElement.wrap
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		void IHTMLTextAreaElement.select()
		{
			throw new NotImplementedException();
		}

		IHTMLTxtRange IHTMLTextAreaElement.createTextRange()
		{
			// Each call builds a new range that snapshots the textarea's current selection, so
			// separate ranges do not share state.
			return new HtmlTextAreaRangeObjectAdaptor(m_firefoxHtmlEditor, this);
		}
		#endregion

		#region IHTMLElement Members

		protected override string innerTextInternal
		{
			get
			{
				GeckoTextAreaElement geckoTextAreaElement = (GeckoTextAreaElement) m_wrappedElement;
				// Each "\n" becomes "\r\n". For example, "a\nb" (3 characters) reads as "a\r\nb"
				// (4 characters).
				return geckoTextAreaElement.Value.Replace("\n","\r\n");
			}
			set
			{
				GeckoTextAreaElement geckoTextAreaElement = (GeckoTextAreaElement) m_wrappedElement;
				// The value is written unchanged, with no line-ending conversion.
				geckoTextAreaElement.Value = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Edit &lt;textarea&gt; elements.
	/// </summary>
	public class HtmlTextAreaRangeObjectAdaptor : IHTMLTxtRange
	{
		/// <summary>
		/// The two offsets below are indexes into Gecko's "\n" text. The two line fields count the
		/// newlines before each offset. Offset plus line count gives the "\r\n" position that
		/// callers use.
		/// </summary>
		private FirefoxHtmlEditor _adaptor;
		private HTMLTextAreaElementAdaptor _textAreaAdaptor;
		private Lazy<HTMLTextAreaElement> _textArea;
		private int _selectionStart;
		private int _selectionEnd;
		private int _selectionStartLine;
		private int _selectionEndLine;

		public HtmlTextAreaRangeObjectAdaptor(FirefoxHtmlEditor adaptor, HTMLTextAreaElementAdaptor textAreaAdaptor)
		{
			_adaptor = adaptor;
			_textAreaAdaptor = textAreaAdaptor;
			// The lambda captures the constructor arguments. The very next line forces the value,
			// so the WebIDL wrapper is in fact built during construction.
			_textArea = new Lazy<HTMLTextAreaElement>(() => { return new HTMLTextAreaElement(adaptor.Window.DomWindow, (nsISupports)textAreaAdaptor.m_wrappedElement.DomObject); });
			_selectionStart = (int) _textArea.Value.SelectionStart.Value;
			_selectionEnd = (int)_textArea.Value.SelectionEnd.Value;
			var text = GetTextLinuxEndings();
			// Example: text "ab\ncd" with Gecko start 4 (at "d"). "ab\nc" holds one newline, so
			// the line count is 1 and the caller sees position 5.
			_selectionStartLine = CountNewlines(text, 0, _selectionStart);
			_selectionEndLine = CountNewlines(text, 0, _selectionEnd);
		}

		protected int SelectionStart
		{
			get
			{
				return _selectionStart + _selectionStartLine;
			}

			set
			{
				// Mozilla and Windows track positions differently because Windows counts
				// carriage returns, and Mozilla doesn't.
				// Callers use positions relative to Windows line endings "\r\n", while the text area
				// reports positions relative to "\n", so we keep track of the line count as well.
				_selectionStartLine = ComputeLineNumber(GetTextLinuxEndings(), value);
				// Trace: for text "ab\ncd" and value 5, ComputeLineNumber passes one "\n" and
				// returns 1. The stored Gecko offset is therefore 4.
				_selectionStart = value - _selectionStartLine;

				// Keeps start no greater than end by dragging the end along, together with its
				// line count, so the two stay consistent.
				if (_selectionStart > _selectionEnd)
				{
					_selectionEnd = _selectionStart;
					_selectionEndLine = _selectionStartLine;
				}
			}
		}

		protected int SelectionEnd
		{
			get
			{
				return _selectionEnd + _selectionEndLine;
			}

			set
			{
				// Please see SelectionStart for details on "+=LineCnt" 
				_selectionEndLine = ComputeLineNumber(GetTextLinuxEndings(), value);
				_selectionEnd = value - _selectionEndLine;
				// Mirrors the start setter: an end moved before the start pulls the start back
				// along with its line count.
				if (_selectionEnd < _selectionStart)
				{
					_selectionStart = _selectionEnd;
					_selectionStartLine = _selectionEndLine;
				}
			}
		}

		#region IHTMLTxtRange Members

		public string htmlText
		{
			get { throw new NotImplementedException(); }
		}

		public string text
		{
			get
			{
				// The substring is cut with Gecko offsets and then widened to "\r\n". For example,
				// offsets 1 to 4 of "ab\ncd" give "b\nc", which is returned as "b\r\nc".
				var theText = GetTextLinuxEndings().Substring(_selectionStart, _selectionEnd - _selectionStart);
				return theText.Replace("\n", "\r\n");
			}

			set { throw new NotImplementedException(); }
		}

		public IHTMLElement parentElement()
		{
			throw new NotImplementedException();
		}

		public IHTMLTxtRange duplicate()
		{
			throw new NotImplementedException(); 
		}

		public void temp5()
		{
			throw new NotImplementedException();
		}

		public void temp6()
		{
			throw new NotImplementedException();
		}

		public void temp7()
		{
			throw new NotImplementedException();
		}

		public void collapse(bool start)
		{
			throw new NotImplementedException();
		}

		public void temp9()
		{
			throw new NotImplementedException();
		}

		public int move(string unit, int countInt)
		{
			if (unit != "character")
				throw new NotImplementedException();

			// We must move by UI lengths, not by xpcom lengths (which are off by the number of newlines)
			int amount = MoveWithinValidRegion(countInt, SelectionStart);

			// seems to move both ends, like "follow the caret" in Firefox?
			SelectionStart += amount;
			// Collapses the end onto the new start. Both the offset and the line count are copied
			// so that the end's caller-facing position matches the start's.
			_selectionEnd = _selectionStart;
			_selectionEndLine = _selectionStartLine;

			return amount;
		}

		public int moveStart(string unit, int countInt)
		{
			if (unit != "character")
				throw new NotImplementedException();

			// We must move by UI lengths, not by xpcom lengths (which are off by the number of newlines)
			int amount = MoveWithinValidRegion(countInt, SelectionStart);

			// The getter yields the "\r\n" position and the amount is added to it. The setter then
			// splits the sum back into a Gecko offset and a line count.
			SelectionStart += amount;

			return amount;
		}

		public int moveEnd(string unit, int countInt)
		{
			if (unit != "character")
				throw new NotImplementedException();

			// We must move by UI lengths, not by xpcom lengths (which are off by the number of newlines)
			int amount = MoveWithinValidRegion(countInt, SelectionEnd);

			SelectionEnd += amount;

			return amount;
		}

		public void select()
		{
			// Only the Gecko offsets are written. The textarea's real selection stays unchanged
			// until this is called.
			_textArea.Value.SelectionStart = (uint) _selectionStart;
			_textArea.Value.SelectionEnd = (uint) _selectionEnd;
		}

		public void pasteHTML(string html)
		{
			throw new NotImplementedException();
		}

		public void moveToElementText(IHTMLElement element)
		{
			throw new NotImplementedException();
		}

		public void setEndPoint(string how, quavitra.IHTMLTxtRange sourceRange)
		{
			throw new NotImplementedException();
		}

		public int compareEndPoints(string how, quavitra.IHTMLTxtRange sourceRange)
		{
			throw new NotImplementedException();
		}

		public void temp18()
		{
			throw new NotImplementedException();
		}

		public void temp19()
		{
			throw new NotImplementedException();
		}

		public string getBookmark()
		{
			throw new NotImplementedException();
		}

		public bool moveToBookMark(string bookmark)
		{
			throw new NotImplementedException();
		}

		public void temp22()
		{
			throw new NotImplementedException();
		}

		public void temp23()
		{
			throw new NotImplementedException();
		}

		public void temp24()
		{
			throw new NotImplementedException();
		}

		public void temp25()
		{
			throw new NotImplementedException();
		}

		public void temp26()
		{
			throw new NotImplementedException();
		}

		public void temp27()
		{
			throw new NotImplementedException();
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			throw new NotImplementedException();
		}

		public void temp29()
		{
			throw new NotImplementedException();
		}

		#endregion

		private string GetTextLinuxEndings()
		{
			return _textArea.Value.Value;
		}

		/// <summary>
		/// Clamps count so that cursor plus the result stays between 0 and numChars, where each
		/// newline counts twice. Example: "ab\ncd" gives numChars 6. With cursor 5 and count 3, 5
		/// &gt; 6 - 3, so the result is 1. With cursor 2 and count -5, 2 &lt; 5, so the result is
		/// -2.
		/// </summary>
		protected int MoveWithinValidRegion(long count, int cursor)
		{
			var text = GetTextLinuxEndings();
			int numChars = text.Length;
			// UI doesn't know about carriage returns, so compensate  
			numChars += CountNewlines(text, 0, numChars);

			if (cursor < -count)
				return -cursor;

			if (cursor > numChars - count)
				return numChars - cursor;
			return (int)count;
		}

		protected static int CountNewlines(string text, int start, int end)
		{
			// Substring throws ArgumentOutOfRangeException if end is beyond the text or before
			// start.
			return System.Text.RegularExpressions.Regex.Matches(text.Substring(start, end - start), "\n").Count;
		}

		/// <summary>
		/// Walks the Gecko text until the offset plus the newlines seen so far reaches windowsPos.
		/// A windowsPos past the "\r\n" length indexes beyond the text and throws
		/// IndexOutOfRangeException. The move methods first clamp with MoveWithinValidRegion.
		/// </summary>
		protected static int ComputeLineNumber(string text, int windowsPos)
		{
			var mozPos = 0;
			var lineCnt = 0;
			while (mozPos + lineCnt < windowsPos)
			{
				if (text[mozPos++] == '\n')
				{
					lineCnt += 1;
				}
			}
			return lineCnt;
		}
	}

}
