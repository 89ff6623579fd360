using System;
using System.Windows.Forms;
using Gecko.DOM;

namespace quavitra
{
	/// <summary>
	/// The text and selection of the input element of an HTML text control. Until the control's page is ready they
	/// are kept here, and Apply writes them into the element.
	/// </summary>
	internal class HtmlInputText
	{
		private readonly Func<bool> _ready;
		private readonly Func<GeckoTextControlElement> _element;
		private string _cachedText = string.Empty;
		private int _cachedSelectionStart;
		private int _cachedSelectionLength;

		public HtmlInputText(Func<bool> ready, Func<GeckoTextControlElement> element)
		{
			_ready = ready;
			_element = element;
		}

		public string Text
		{
			get { return _ready() ? _element().Value : _cachedText; }
			set
			{
				if (_ready())
					_element().Value = value;
				else
					_cachedText = value;
			}
		}

		public int SelectionStart
		{
			get { return _ready() ? (int)_element().SelectionStart : _cachedSelectionStart; }
			set
			{
				if (!_ready())
				{
					_cachedSelectionStart = value;
					return;
				}
				var element = _element();
				var length = SelectionLength;
				element.SelectionStart = (uint)Math.Max(0, Math.Min(value, element.Value.Length));
				element.SelectionEnd = (uint)Math.Min(element.SelectionStart + length, element.Value.Length);
			}
		}

		public int SelectionLength
		{
			get { return _ready() ? (int)(_element().SelectionEnd - _element().SelectionStart) : _cachedSelectionLength; }
			set
			{
				if (!_ready())
				{
					_cachedSelectionLength = value;
					return;
				}
				var element = _element();
				element.SelectionEnd = (uint)Math.Min(element.SelectionStart + Math.Max(0, value), element.Value.Length);
			}
		}

		public void Select(int start, int length)
		{
			SelectionStart = start;
			SelectionLength = length;
		}

		/// <summary>Writes the kept text and selection into the element once the page is ready.</summary>
		public void Apply()
		{
			_element().Value = _cachedText;
			Select(_cachedSelectionStart, _cachedSelectionLength);
		}

		/// <summary>The key of an HTML key event with its modifier keys.</summary>
		public static Keys KeysOf(IHTMLEventObj e)
		{
			return (Keys)e.keyCode | (e.CtrlKey ? Keys.Control : Keys.None) | (e.ShiftKey ? Keys.Shift : Keys.None) |
				(e.AltKey ? Keys.Alt : Keys.None);
		}
	}
}
