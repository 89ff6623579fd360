/*
 * Shows the history of term rendering changes in a grid and lets the user revert them. Setup loads
 * the project's renderings, and AllItems wraps every recorded change plus an optional pending
 * change. The base class's ReloadList passes these through AcceptItem and then SortItems to fill
 * visibleItems, which row lookups index into. The changeTimes cache of each term's latest change
 * time is cleared on every reload, so the filter always compares against current data.
 * RevertChanges writes new entries under an update lock and then reloads the list.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Terms.Internal.UI;
using PtxUtils;
using Paratext.Data.Terms;
using PtxUtils.UI;
using Paratext.Data;
#endregion

namespace Paratext.Terms.Internal.RenderingDifferences
{
	internal class TermRenderingDifferencesControlLogic : BiblicalTermsGridControlBaseLogic<GridRenderingChange>
	{
		#region Construction

		/// <summary>
		/// Must run before any other member, since the filter, sort and row lookups all rely on
		/// renderings and BiblicalTerms being set.
		/// </summary>
		public void Setup(ScrText scrText, BiblicalTerms biblicalTerms, string newFilterTermId,
			GridRenderingChange newPendingChange)
		{
			Setup(scrText);
			renderings = TermRenderings.GetTermRenderings(scrText);
			BiblicalTerms = biblicalTerms;
			filterTermId = newFilterTermId?.Normalize();
			pendingChange = newPendingChange;
			// The original description is kept so CancelEdits can restore it if the user edited
			// the pending change's description.
			originalPendingDescription = newPendingChange?.Change.Description;
		}
		#endregion

		#region Properties

		public BiblicalTerms BiblicalTerms { get; private set; }

		public TermRenderings Renderings => renderings;

		/// <summary>
		/// Setting the search text reloads at once; null means no text filter.
		/// </summary>
		public string FilterSearchText
		{
			set
			{
				filterSearchText = value;
				ReloadList(true);
			}
		}

		public bool SortAscending { get; private set; } = true;

		public ColumnTypes SortColumn { get; private set; }

		#endregion

		#region Public methods

		public override Term GetTermAtRow(int rowIndex)
		{
			//Language is specified on the Cell
			return BiblicalTerms.Get(visibleItems[rowIndex].Rendering.Id);
		}

		/// <summary>
		/// The pending change, if any, is yielded last, after every stored change of every
		/// rendering.
		/// </summary>
		protected override IEnumerable<GridRenderingChange> AllItems
		{
			get
			{
				foreach (var rendering in renderings.Renderings)
				{
					foreach (var change in rendering.Changes)
					{
						yield return new GridRenderingChange(rendering, change);
					}
				}
				if (pendingChange != null)
					yield return pendingChange;
			}
		}

		#region private methods
		protected override void SortItems()
		{
			// Sort direction is applied by negating the comparison, so descending order just
			// reverses whichever column comparer was chosen.
			visibleItems.Sort((c1, c2) =>
			{
				int sortValue;
				switch (SortColumn)
				{
					case ColumnTypes.Date:
						sortValue = c1.Change.DateTime.CompareTo(c2.Change.DateTime);
						break;
					case ColumnTypes.User:
						sortValue = String.Compare(c1.Change.UserName, c2.Change.UserName, StringComparison.OrdinalIgnoreCase);
						break;
					case ColumnTypes.Term:
						sortValue = String.Compare(c1.Rendering.Id, c2.Rendering.Id, StringComparison.CurrentCultureIgnoreCase);
						break;
					case ColumnTypes.Gloss:
						sortValue = String.Compare(BiblicalTerms.Get(c1.Rendering.Id).Gloss, BiblicalTerms.Get(c2.Rendering.Id).Gloss,
							StringComparison.OrdinalIgnoreCase);
						break;
					default:
						// Columns without a comparer compare equal and keep no defined order.
						sortValue = 0;
						break;
				}
				if (!SortAscending)
					return -sortValue;
				return sortValue;
			});
		}

		/// <summary>
		/// With a term filter, every change of that term is shown; without one, only each term's
		/// latest change is shown. Items whose term is missing from BiblicalTerms are dropped
		/// either way.
		/// </summary>
		protected override bool AcceptItem(GridRenderingChange item)
		{
			if (filterTermId != null && item.Rendering.Id != filterTermId)
				return false;
			if (filterTermId == null && !IsMostRecentChange(item))
				return false;
			if (BiblicalTerms.GetIfPresent(item.Rendering.Id) == null)
				return false;
			if (filterSearchText == null)
				return true;
			// The search text matches case-insensitively against user, description, rendering
			// text, gloss, lemma without diacritics, and finally the date string.
			if (item.Change.UserName.IndexOf(filterSearchText, StringComparison.OrdinalIgnoreCase) != -1)
				return true;
			if (!String.IsNullOrEmpty(item.Change.Description) &&
				item.Change.Description.IndexOf(filterSearchText, StringComparison.OrdinalIgnoreCase) != -1)
				return true;
			if (item.Rendering.RenderingsInternal.IndexOf(filterSearchText, StringComparison.OrdinalIgnoreCase) != -1)
				return true;
			var term = BiblicalTerms.Get(item.Rendering.Id);
			if (term.Gloss.IndexOf(filterSearchText, StringComparison.OrdinalIgnoreCase) != -1)
				return true;
			if (StringUtils.RemoveDiacritics(term.LemmaText(TransliterateLemmas)).IndexOf(filterSearchText, StringComparison.OrdinalIgnoreCase) != -1)
				return true;

			return item.Change.DateStr.IndexOf(filterSearchText, StringComparison.OrdinalIgnoreCase) != -1;
		}
		#endregion

		/// <summary>
		/// Only the earliest selected change per term is reverted. For example, selecting a term's
		/// changes from Monday and Wednesday restores its state around Monday's change.
		/// </summary>
		public void RevertChanges(IEnumerable<GridRenderingChange> changes, bool toStateBeforeChange)
		{
			var idToEarliestChange = new Dictionary<string, GridRenderingChange>();
			foreach (var change in changes)
			{
				idToEarliestChange.TryGetValue(change.Rendering.Id, out var existing);
				if (existing == null || existing.Change.DateTime > change.Change.DateTime)
					idToEarliestChange[change.Rendering.Id] = change;
			}

			using (renderings.UpdateLock(true))
			{
				foreach (var gridChange in idToEarliestChange.Values)
				{
					var rendering = renderings.GetRendering(gridChange.Rendering.Id);
					// The Before or After text is split on "||", with empty pieces dropped and
					// each entry trimmed.
					var revertedRenderingEntries = (toStateBeforeChange
							? gridChange.Change.Before
							: gridChange.Change.After).Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries)
						.Select(ren =>
							ren.Trim()).ToList();
					// The revert is itself recorded as a new change, with the current entries as
					// its before-state, so it can be reverted in turn.
					rendering.Changes.Add(new TermRenderingChange(rendering.RenderingsEntries, revertedRenderingEntries,
						string.Format(NetLoc.Localizer.Str("TermRenderingDifferencesControlLogic_1", "Reverted change made by {0} on {1}"), gridChange.Change.UserName, gridChange.Change.DateTime.DateTime.ToString("yyyy-MM-dd HH:mm")), ScrText));
					rendering.RenderingsEntries = revertedRenderingEntries;
				}
			}

			ReloadList(true);
		}

		public void SetSort(ColumnTypes sortCol, bool ascending)
		{
			// Rendering and description columns have no comparer, so asking to sort by them
			// throws.
			if (sortCol == ColumnTypes.Rendering ||
				sortCol == ColumnTypes.Description)
			{
				throw new ArgumentException("Change and change description are not sortable");
			}

			SortColumn = sortCol;
			SortAscending = ascending;
			ReloadList(true);
		}

		public void Save()
		{
			renderings.Save();
		}

		public void CancelEdits()
		{
			renderings.CancelChanges();
			if (pendingChange != null)
				pendingChange.Change.Description = originalPendingDescription;
		}

		public GridRenderingChange GetItemAt(int rowIndex)
		{
			return visibleItems[rowIndex];
		}

		public override void ReloadList(bool itemsInListChanged)
		{
			changeTimes.Clear();
			base.ReloadList(itemsInListChanged);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Caches each term's latest change time so the filter scans that term's changes only once
		/// per reload.
		/// </summary>
		protected bool IsMostRecentChange(GridRenderingChange change)
		{
			if (!changeTimes.TryGetValue(change.Rendering.Id, out var lastChangeTime))
			{
				// The starting value is two days above DateTime.MinValue, so converting it with
				// the local offset stays within DateTimeOffset's range. Any real change is later
				// than this value.
				lastChangeTime = new DateTimeOffset(DateTime.MinValue.AddDays(2));
				foreach (var c in renderings.Renderings.Where(r => r.Id == change.Rendering.Id)
					.SelectMany(r => r.Changes))
				{
					if (c.DateTime > lastChangeTime)
					{
						lastChangeTime = c.DateTime;
					}
				}
				changeTimes[change.Rendering.Id] = lastChangeTime;
			}

			// Ties pass, so several changes sharing the latest time are all shown.
			return lastChangeTime.UtcDateTime <= change.Change.DateTime;
		}

		#endregion
		#region Member variables

		protected TermRenderings renderings;
		private GridRenderingChange pendingChange;
		private string originalPendingDescription;
		private string filterTermId;
		private string filterSearchText;
		private readonly Dictionary<string, DateTimeOffset> changeTimes = new Dictionary<string, DateTimeOffset>();
		#endregion
	}
}
