using System;
using Adaptor;
using quavitra;
using PtxUtils.Progress;
using System.Threading;

namespace Paratext.FormattedEditor
{
	/// <summary>
	/// Helper class to save the scroll position of an editor and then restore it when
	/// it is safe to do so.
	/// </summary>
	public sealed class ScrollPositionRestorer
	{
		private readonly IHtmlEditorAdaptor editor;
		private readonly int scrollPos;
		private readonly bool useAlternateScrollPos;

		public ScrollPositionRestorer(IHtmlEditorAdaptor editor)
		{
			this.editor = editor;
			this.scrollPos = 0;
			if (editor != null && editor.HtmlDocument2 != null && editor.HtmlDocument2.GetBody() != null)
			{
				this.scrollPos = GetVerticalScrollPosition(editor, out useAlternateScrollPos);
			}
		}

		/// <summary>
		/// Reads body scrollTop first and falls back to the document element when it is 0. The flag
		/// records which one holds the position.
		/// </summary>
		public static int GetVerticalScrollPosition(IHtmlEditorAdaptor editor, out bool useAlternateScrollPos)
		{
			int scrollPos;
			useAlternateScrollPos = false;
			scrollPos = ((IHTMLElement2)editor.HtmlDocument2.GetBody()).GetScrollTop();
			if (scrollPos == 0)
			{
				var doc3 = editor.HtmlDocument2 as IHTMLDocument3;
				if (doc3 != null)
				{
					scrollPos = ((IHTMLElement2) doc3.documentElement()).GetScrollTop();
					useAlternateScrollPos = scrollPos != 0;
				}
			}
			return scrollPos;
		}

		/// <summary>
		/// Restore is delayed until idle on the UI thread because an immediate set is undone by the
		/// repaint.
		/// </summary>
		public void Restore()
		{
			if (this.editor == null)
				return;

			// cannot do it now because content gets dragged down by the editor as it repaints putting us
			// in the wrong place.  Yuk.
			// even doing it in an idle event didn't seem to work because the scrollpos got adjust back to 0
			// even after PT tells the editor to restore the scroll pos. Nasty.

			// Executing on the UI thread...always the best idea with the HtmlEditor.
			editor.Perform(new Action(()=>
			{
				ProgressUtils.InvokeLaterOnIdle(new ThreadStart(DoRestore));
			}));
		}

		/// <summary>
		/// A position of 0 captured without a body still gets written to the body if one exists
		/// now.
		/// </summary>
		internal void DoRestore()
		{
			if (editor.HtmlDocument2 == null)
				// apparently things have changed enough that we cannot set the scroll pos any more
				return;

			if (useAlternateScrollPos)
			{
				var doc = editor.HtmlDocument2 as IHTMLDocument3;
				var elem = ((IHTMLElement2) doc.documentElement()) as IHTMLElement2;

				if (elem != null)
				{
					elem.SetScrollTop(scrollPos);
				}
			}
			else if (editor.HtmlDocument2.GetBody() != null)
				((IHTMLElement2) editor.HtmlDocument2.GetBody()).SetScrollTop(scrollPos);
		}
	}
}
