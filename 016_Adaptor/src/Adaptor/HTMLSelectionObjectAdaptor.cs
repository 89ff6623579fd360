/*
 * Wraps the browser's current selection and produces range adaptors from it. The anchor and
 * end-point offsets are captured once, at construction. The first successful createRange is
 * cached, and later calls return clones of it. A reset callback registered on the editor sets
 * _stale, after which createRange returns an unpositioned range and SelectionType reports "None".
 */
using System;
using System.Windows.Forms;
using Adaptor.GeckoExtensions;
using Gecko;
using Gecko.DOM;
using quavitra;

namespace Adaptor
{
	public class HTMLSelectionObjectAdaptor : IHTMLSelectionObject
	{
		private readonly FirefoxHtmlEditor m_geckoWebBrowser;
		private readonly int m_anchorOffset;
		private readonly int m_endPointOffset;
		private readonly GeckoSelection m_selection;
		private HtmlRangeObjectAdaptor m_cachedRange;
		protected bool _stale;

		public HTMLSelectionObjectAdaptor(FirefoxHtmlEditor browser)
		{
			m_geckoWebBrowser = browser;
			// These offsets are read only here, so later changes to the selection are not
			// reflected in this object.
			m_geckoWebBrowser.GetAnchorAndEndPointOffsets(out m_anchorOffset, out m_endPointOffset);
			m_selection = browser.Window.Selection;

			// The callback only sets _stale; it neither clears the cached range nor re-reads the
			// offsets.
			m_geckoWebBrowser.WeaklyRegisterForReset(
				this,
				(firefox, obj) =>
				{
					_stale = true;
				});
		}

		internal void ClearCachedRange()
		{
			m_cachedRange = null;
		}

		public object createRange()
		{
			// Once stale, a fresh range is returned without positioning it, and nothing is cached.
			if (_stale)
				return new HtmlRangeObjectAdaptor(m_geckoWebBrowser, false, this);

			if (m_cachedRange != null)
				return m_cachedRange.Clone();

			using (new AutoJSContext(m_geckoWebBrowser.Window, true))
			{
				var adapted = new HtmlRangeObjectAdaptor(m_geckoWebBrowser, false, this);

				var start = m_anchorOffset;
				// For example, anchor 3 and end point 7 give start 3 and length 4.
				var length = m_endPointOffset - m_anchorOffset;

				// A collapsed caret inside a read-only block yields a zero-length range at offset
				// 0, and that range is not cached.
				if (length == 0 && m_geckoWebBrowser.IsSelectionInReadonlyBlock())
				{
					adapted.SetOffsetAndLength(0, 0);
					return adapted;
				}

				// With no ranges the result is null, and because nothing is cached the next call
				// checks again.
				if (m_selection.RangeCount == 0)
					return null;

				adapted.UnCheckedSetRange(m_selection.GetSafeRange()?.CloneRange(), start, length);

				// The cached adaptor is kept, and each caller receives Clone() of it rather than
				// the cached instance itself.
				m_cachedRange = adapted;
				return m_cachedRange.Clone();
			}
		}

		public void Empty()
		{
			m_selection.RemoveAllRanges();
			ClearCachedRange();

			// Setting _stale here makes later createRange and SelectionType calls take their stale
			// paths.
			_stale = true;
		}

		public void Clear()
		{
			throw new NotImplementedException();
		}

		public string SelectionType
		{
			get
			{
				if (_stale)
					return "None";

				return GetSelectionType(m_selection, m_endPointOffset != m_anchorOffset);
			}
		}

		/// <summary>
		/// Gives "Control" when an image sits at the focus, checked in order: the focus node
		/// itself, its first child when FocusOffset is 0 or 1, or else the child just before
		/// FocusOffset. Otherwise it gives "Text" for a non-collapsed selection and "None" for a
		/// collapsed one.
		/// </summary>
		public static string GetSelectionType(GeckoSelection selection, bool selectionIsRange)
		{
			var node = selection.FocusNode;
			if (node is GeckoImageElement)
				return "Control";
			else if (node is GeckoHtmlElement && selection.FocusOffset <= 1)
			{
				var geckoNodeCollection = node.FirstChild;
				if (geckoNodeCollection is GeckoImageElement)
					return "Control";
			}
			else if (node is GeckoHtmlElement && selection.FocusOffset > 0 && selection.FocusOffset <= node.ChildNodes.Length)
			{
				// For example, FocusOffset 3 reads ChildNodes[2], the child just before the focus
				// point.
				var n = node.ChildNodes[(uint)(selection.FocusOffset - 1)];
				if (n is GeckoImageElement)
					return "Control";
			}

			return selectionIsRange ? "Text" : "None";
		}
	}
}
