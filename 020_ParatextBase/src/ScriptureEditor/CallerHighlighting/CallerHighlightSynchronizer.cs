/*
 * Keeps one caller highlight in step across several synchronizables. On each focus or selection
 * change it reads the caller id from the last-focused one, and only when that id differs from the
 * cached one does it push it to all of them. Dispose detaches the event handlers again.
 */
using System;
using System.Collections.Generic;

namespace Paratext.Base.ScriptureEditor.CallerHighlighting
{
	/// <summary>
	/// Takes a collection of `CallerHighlightSynchronizable`s, and then
	/// handles the subscribing and unsubscribing the appropriate events,
	/// in addition to notifying of the changes.
	/// </summary>
	class CallerHighlightSynchronizer: IDisposable
	{
		readonly List<CallerHighlightSynchronizable> synchronizables;
		CallerHighlightSynchronizable focused;
		string callerId = "";
		/// <summary>
		/// Copies the sequence, so later changes to the passed collection are not seen. An empty
		/// sequence makes the first-item indexing below throw.
		/// </summary>
		public CallerHighlightSynchronizer(IEnumerable<CallerHighlightSynchronizable> synchronizables)
		{
			this.synchronizables = new List<CallerHighlightSynchronizable>(synchronizables);
			foreach (var synchronizable in this.synchronizables)
			{
				synchronizable.FocusNotify += synchronizable_FocusNotify;
				synchronizable.SelectionChanged += synchronizable_SelectionChanged;
			}
			focused = this.synchronizables[0];
		}

		void synchronizable_SelectionChanged(object sender, EventArgs e)
		{
			UpdateHighlight();
		}

		void synchronizable_FocusNotify(object sender, FocusNotifyEventArgs e)
		{
			focused = (CallerHighlightSynchronizable)sender;
			UpdateHighlight();
		}

		void UpdateHighlight()
		{
			var callerId = focused.SelectionCallerId;
			// The cache keeps a selection move within the same note from re-highlighting every
			// synchronizable.
			if (this.callerId == callerId)
				return;

			this.callerId = callerId;
			foreach (var synchronizable in synchronizables)
			{
				synchronizable.HighlightCaller(this.callerId);
			}
		}

		public void Dispose()
		{
			foreach (var synchronizable in synchronizables)
			{
				synchronizable.FocusNotify -= synchronizable_FocusNotify;
				synchronizable.SelectionChanged -= synchronizable_SelectionChanged;
			}
		}
	}
}
