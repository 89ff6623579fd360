using System;
using System.Collections.Generic;
using System.Linq;

using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;

using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// All of the logic (no GUI) needed for <see cref="BiblicalTermsGridControlBase"/>.
	/// </summary>
	internal abstract class BiblicalTermsGridControlBaseLogic<T>
	{
		#region Private fields
		private IBiblicalTermsZoomFactors zoomFactors;
		private bool transliterateLemmas;
		#endregion

		#region Public methods and properties
		public BiblicalTermsGridControlBaseLogic()
		{
			// Taken once here; later changes to the shared factors are seen only if the same
			// object is updated in place.
			zoomFactors = BiblicalTermsAccess.ZoomFactors;
		}

		public IBiblicalTermsZoomFactors ZoomFactors
		{
			get { return zoomFactors; }
		}

		public event ListChangedDelegate ListChanged;

		public int ItemCount
		{
			// Counts only items that passed AcceptItem, and is zero until the first reload with a
			// changed list.
			get { return visibleItems.Count; }
		}

		public bool TransliterateLemmas
		{
			get { return transliterateLemmas; }
			set
			{
				transliterateLemmas = value;
				// Transliteration alters only how items are drawn, so the list is not refiltered
				// or resorted.
				ReloadList(false);
			}
		}

		/// <summary>
		/// The project whose terms are displayed and used for filtering.
		/// </summary>
		public ScrText ScrText { get; private set; }

		/// <summary>
		/// Release resources held.
		/// </summary>
		public virtual void Dispose()
		{
			ScrText = null;
		}

		/// <summary>
		/// Calls must be made at the appropriate times to initialize the object.
		/// </summary>
		protected void Setup(ScrText newScrText)
		{
			// A null project would break filtering later, so it is rejected here.
			ScrText = newScrText ?? throw new ArgumentNullException("newScrText");
		}
		#endregion

		#region Protected and private methods and properties
		/// <summary>
		/// When overridden in a derived class, returns the unfiltered, unsorted items.
		/// </summary>
		protected abstract IEnumerable<T> AllItems { get; }
		protected readonly List<T> visibleItems = new List<T>();

		/// <summary>
		/// Repopulates the grid with terms that match the search criteria; can be optionally
		/// called in overrides if more things need to be refreshed
		/// </summary>
		public virtual void ReloadList(bool itemsInListChanged)
		{
			if (itemsInListChanged)
			{
				visibleItems.Clear();
				// Rebuilds the list from scratch, so stale entries never survive a reload; a
				// project or filter with no matching terms leaves it empty.
				visibleItems.AddRange(AllItems.Where(AcceptItem));
				// Must follow the refill, because SortItems orders the items already in
				// visibleItems.
				SortItems();
			}

			// Raised even when the items are unchanged, so views redraw for display-only changes;
			// the flag tells listeners whether row contents or count may differ.
			ListChanged?.Invoke(itemsInListChanged);
		}

		/// <summary>
		/// When overridden in derived classes, sorts <see cref="visibleItems"/>
		/// </summary>
		protected abstract void SortItems();

		/// <summary>
		/// When overridden in derived classes, returns true if the specified item should
		/// be included in the list
		/// </summary>
		protected abstract bool AcceptItem(T item);

		/// <summary>
		/// When overridden in derived classes, gets the term at the specified row
		/// </summary>
		public abstract Term GetTermAtRow(int rowIndex);
		#endregion
	}
}
