using System;
using System.Windows.Forms;
using Gecko;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;

namespace Adaptor
{
	public class FirefoxSelectionListener : nsISelectionListener, IDisposable
	{
		private readonly FirefoxHtmlEditor _adaptor;
		private readonly GeckoSelection _selection;
		private EventHandler _selectionChanged;
		private bool _disposed;

		public FirefoxSelectionListener(FirefoxHtmlEditor adaptor, GeckoSelection selection)
		{
			_adaptor = adaptor;
			_selection = selection;
			((nsISelectionPrivate)_selection.DomSelection).AddSelectionListener(this);
		}

		public void NotifySelectionChanged(nsIDOMDocument doc, nsISelection sel, short reason)
		{
			// Only the low four bits of reason are checked; a change with none of them set is
			// ignored.
			if ((reason & 0xF) == 0) return;
			// Passing the previous handler lets repeated changes within 50 ms coalesce into one
			// deferred selectionchange.
			_selectionChanged = ProgressUtils.InvokeLaterOnIdle(() =>
			{
				// The callback runs later, so it must recheck disposal of both the listener and
				// the editor.
				if (_disposed) return;
				if (_adaptor.IsDisposed) return;
				UserIdleMonitor.ExternalReset();
				_adaptor.InvokeHtmlEvent("selectionchange");
			}, _selectionChanged, 50);
		}

		public void Dispose()
		{
			// After the owning panel is disposed, removing the listener may report
			// that the underlying COM component has already been disposed; that is disregarded.
			try
			{
				_disposed = true;
				// The listener is not removed once Xpcom is no longer initialized.
				if (!Xpcom.IsInitialized) return;
				((nsISelectionPrivate)_selection?.DomSelection)?.RemoveSelectionListener(this);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}
	}

	/// <summary>
	/// This class is responsible for keeping track of which HtmlRangeObjectAdaptor represents
	/// the current window.Selection range
	/// </summary>
    public class SingleHtmlRangeObjectDocumentSelection
    {
		// We need to wrap a single window.Selection.ToRange and since all wrapper objects have to be unique
		// per selection, we need a singleton to wrap.
		private HtmlRangeObjectAdaptor _theDocumentSelection = null;
		public void Set(HtmlRangeObjectAdaptor newRangeObjectThatIsTheSelection)
		{
			_theDocumentSelection = newRangeObjectThatIsTheSelection;
		}
		public bool IsDocumentSelection(HtmlRangeObjectAdaptor htmlRangeObjectAdaptor)
		{
			// Compares by reference, so only the exact instance that was Set counts as the
			// document selection.
			return htmlRangeObjectAdaptor == _theDocumentSelection;
		}
	}

	/// <summary>
	/// This class manages Gecko's selection.
	/// It's trickier than you might think because the selection can be blown away when the focus
	/// changes and when changes are made.  So code like this won't work as expected:
	/// obj.focus();
	/// document.ExecCommand("some-command");
	/// If we simply set the focus on the object and then set the selection to be that object and then issue the command AFTER that,
	/// it won't do anything: almost any change to an element will completely destroy the selection.
	/// So it has to be set afterwards.
	///
	/// To accomodate this, this class allows selection changes to be deferred until after after the command is executed. 
	/// </summary>
	internal class SelectionUpdaterManager
	{
		private int m_updateCount;
		private GeckoHtmlElement m_needsFocus;
		private readonly FirefoxHtmlEditor m_adaptor;
		private bool _settingFocus;

		public SelectionUpdaterManager(FirefoxHtmlEditor adaptor)
		{
			m_adaptor = adaptor;
		}

		public void BeginUpdateSelection()
		{
			m_updateCount++;
			// Calls nest; only the outermost Begin clears the ranges and starts batching.
			if (m_updateCount != 1)
				return; // the start was already done on the outtermost nesting of our multiple calls

			GeckoSelection sel = m_adaptor.Window.Selection;

			// whomever we're nested inside may have put some selection in place that we need to undo
			sel.RemoveAllRanges();
			sel.StartBatchChanges();
		}

		public void EndUpdateSelection()
		{
			m_updateCount--;
			if (m_updateCount != 0)
				return;	// there was nesting, end only matters at the outtermost level

			// The window may be gone by the outermost End; batching is then left without
			// EndBatchChanges being called.
			if (m_adaptor.Window == null) return;

			GeckoSelection sel = m_adaptor.Window.Selection;

			sel.EndBatchChanges(); // ensures that any merged selections ranges are merged

			// if we tried to set the focus on anything during the transaction, do that now.
			// Setting the focus in the middle of the transaction makes tool tips go away.
			if (m_needsFocus != null)
			{
				try
				{
					if (_settingFocus) {
						// On a re-entrant call this returns early and leaves m_needsFocus set for
						// a later End.
						return;
					}
					_settingFocus = true;  // Prevent re-entrant settings of focus
					// Check to see if the window is active to avoid placing the insertion point away from
					// any focused edit boxes.
					var form = m_adaptor.FindForm();
					// Focus is applied only while the hosting form holds focus; otherwise the
					// pending request is dropped.
					if(form != null && form.ContainsFocus)
						m_adaptor.WebBrowserFocus.SetFocusedElementAttribute((nsIDOMElement)m_needsFocus.DomObject);
				}
				finally 
				{
					_settingFocus = false;
				}
				m_needsFocus = null;
			}
		}

		public void SetFocus(GeckoHtmlElement elementThatNeedsToBeFocused)
		{
			// Outside any batch, focus is applied at once; inside one, only the most recent
			// request is kept.
			if (m_updateCount == 0)
			{
				try
				{
					if(_settingFocus)
					{
						return;
					}
					_settingFocus = true;  // Prevent re-entrant settings of focus
					m_adaptor.WebBrowserFocus.SetFocusedElementAttribute((nsIDOMElement)elementThatNeedsToBeFocused.DomObject);
				}
				finally
				{
					_settingFocus = false;
				}
			}
			else
			{
				//store it so that when we leave the outtermost BeginUpdate/EndUpdate set,
				//we can put the focus back on it
				m_needsFocus = elementThatNeedsToBeFocused;
			}
		}
	}
}
