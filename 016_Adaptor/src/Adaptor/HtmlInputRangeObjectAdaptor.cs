/*
 * Represents a selection inside an input element as a pair of cached offsets into the field's
 * value, with no line-ending translation. The constructor copies Gecko's current selection. The
 * move methods clamp each step with MoveWithinValidRegion and update only the cache. The text
 * accessors read and replace the selected span through HTMLInputAdaptor.value, and select writes
 * the cached offsets back to the Gecko element. Start is kept no greater than end by the
 * SelectionStart and SelectionEnd setters.
 */
using System;
using Gecko;
using Gecko.DOM;
using Gecko.Interop;
using quavitra;

namespace Adaptor
{
	/// <summary>
	/// Edit &lt;input&gt; elements.
	/// </summary>
	public class HtmlInputRangeObjectAdaptor : IHTMLTxtRange
	{
		private FirefoxHtmlEditor _adaptor;
		private HTMLInputAdaptor _inputAdaptor;
		private GeckoInputElement _input;
		private int _selectionStart;
		private int _selectionEnd;

		public HtmlInputRangeObjectAdaptor(FirefoxHtmlEditor adaptor, HTMLInputAdaptor inputAdaptor)
		{
			_adaptor = adaptor;
			_inputAdaptor = inputAdaptor;
			// Re-wraps the underlying DOM element for the editor's window. The cast throws if the
			// result is not a GeckoInputElement.
			_input = (GeckoInputElement) inputAdaptor.m_wrappedElement.DOMHtmlElement.Wrap(adaptor.Window.DomWindow, GeckoElement.CreateDomElementWrapper);

			try
			{
				_selectionStart = (int) _input.SelectionStart;
				_selectionEnd = (int)_input.SelectionEnd;
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// Only this error code is absorbed, which leaves both offsets at 0. Any other
				// COMException propagates out of the constructor.
				const int NS_ERROR_FAILURE = unchecked((int)0x80004005);
				if (e.ErrorCode != NS_ERROR_FAILURE)
					throw;
			}
		}

		protected int SelectionStart
		{
			get
			{
				return _selectionStart;
			}

			set
			{
				_selectionStart = value;
				// Moving the start past the end drags the end along with it. For example, start 7
				// with end 3 gives end 7.
				if (_selectionStart > _selectionEnd)
				{
					_selectionEnd = _selectionStart;
				}
			}
		}

		protected int SelectionEnd
		{
			get
			{
				return _selectionEnd;
			}

			set
			{
				_selectionEnd= value;
				if (_selectionEnd < _selectionStart)
				{
					_selectionStart = _selectionEnd;
				}
			}
		}

		private string GetFieldValue()
		{
			return _inputAdaptor.value;
		}

		private void SetFieldValue(string val)
		{
			_inputAdaptor.value = val;
		}

		protected int MoveWithinValidRegion(long count, int cursor)
		{
			string val = GetFieldValue();
			int numChars = val.Length;

			// Example: a value "hello" has 5 characters. With cursor 4 and count 3, 4 > 5 - 3, so
			// only 1 is returned.
			if (cursor < -count)
				return -cursor;

			if (cursor > numChars - count)
				return numChars - cursor;
			return (int)count;
		}

		#region IHTMLTxtRange Members

		public string htmlText
		{
			get
			{
				return text;
			}
		}

		public string text
		{

			get
			{
				// An empty span returns null, not an empty string.
				if (_selectionEnd - _selectionStart <= 0) return null; 

				return GetFieldValue().Substring(_selectionStart, _selectionEnd - _selectionStart);
			}

			set
			{
				// Replaces only the selected span; the cached end offset is then moved to the
				// end of the inserted text.
				SetFieldValue(GetFieldValue().Remove(_selectionStart, _selectionEnd - _selectionStart).Insert(_selectionStart, value));
				// Example: on "hello" with start 2 and end 4, setting "XYZ" gives "heXYZo" and end
				// 5.
				_selectionEnd = _selectionStart + value.Length;
			}
		}

		public IHTMLElement parentElement()
		{
			throw new NotImplementedException();
		}

		public IHTMLTxtRange duplicate()
		{
			// The copy takes this range's cached offsets, so moves made on this range that
			// have not been written back by select() are carried over.
			HtmlInputRangeObjectAdaptor newRange = new HtmlInputRangeObjectAdaptor(_adaptor, _inputAdaptor);
			// The new range's constructor first reads Gecko's live selection, and these lines then
			// overwrite it.
			newRange._selectionStart = _selectionStart;
			newRange._selectionEnd = _selectionEnd;
			return newRange;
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
			if (start)
			{
				// Both branches go through the property setters, so the start-not-after-end rule
				// is kept.
				SelectionEnd = SelectionStart;
			}
			else
			{
				SelectionStart = SelectionEnd;
			}

		}

		public void temp9()
		{
			throw new NotImplementedException();
		}

		public int move(string unit, int Count)
		{
			if (unit != "character")
				throw new NotImplementedException();

			int amount = MoveWithinValidRegion(Count, this.SelectionStart);

			// seems to move both ends, like "follow the caret" in Firefox?
			SelectionStart += amount;
			// The end is set directly because it equals the new start, so no ordering check is
			// needed.
			_selectionEnd = _selectionStart;

			return amount;
		}

		public int moveStart(string unit, int count)
		{
			if (unit != "character")
				throw new NotImplementedException();

			int amount = MoveWithinValidRegion(count, this.SelectionStart);
			SelectionStart += amount;

			return amount;
		}

		public int moveEnd(string unit, int count)
		{
			if (unit != "character")
				throw new NotImplementedException();

			int amount = MoveWithinValidRegion(count, this.SelectionEnd);
			SelectionEnd += amount;

			return amount;
		}

		public void select()
		{
			// The offsets are never negative here: MoveWithinValidRegion keeps moves at 0 or
			// above, and the constructor only stores Gecko's unsigned values.
			_input.SelectionStart = (uint)_selectionStart;
			_input.SelectionEnd = (uint)_selectionEnd;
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
	}
}
