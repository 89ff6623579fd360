/*
 * Filter component that accepts a text inventory item according to its approval status in any of a
 * list of inventories, with AllItems accepting everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using PtxUtils;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Checks;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Checking.Filters
{
	internal class InventoryItemFilter : FilterComponent<TextInventoryItem>
	{
		private ScrText scrText;
		private ChecksDataSource checksDataSource;
		private List<TextInventory> inventories;
		private InventoryItemFactoryFilterType filterType;

		public InventoryItemFilter(ScrText scrText, ChecksDataSource checksDataSource, List<TextInventory> inventories, InventoryItemFactoryFilterType filterType)
		{
			this.scrText = scrText;
			this.checksDataSource = checksDataSource;
			// The list is stored by reference, so inventories the owner clears or adds later
			// change what Accept sees; clones share it too.
			this.inventories = inventories;
			this.filterType = filterType;
		}

		public override FilterComponent<TextInventoryItem> Clone()
		{
			return new InventoryItemFilter(scrText, checksDataSource, inventories, filterType);
		}

		public override int Priority
		{
			get { return 1; }
		}

		public override bool Accept(TextInventoryItem item)
		{
			if (filterType == InventoryItemFactoryFilterType.AllItems)
				return true;

			// An item passes if any inventory reports the wanted status; with no inventories,
			// nothing but AllItems passes.
			foreach (TextInventory inventory in inventories)
			{
				TextInventory.ItemStatus status = inventory.GetStatus(item.Text);
				switch (filterType)
				{
					case InventoryItemFactoryFilterType.Approved:
						if (status == TextInventory.ItemStatus.good)
							return true;

						break;
					case InventoryItemFactoryFilterType.Unapproved:
						if (status == TextInventory.ItemStatus.bad)
							return true;

						break;
					case InventoryItemFactoryFilterType.Unknown:
						if (status == TextInventory.ItemStatus.unknown)
							return true;

						break;
				}
			}

			// Also reached for a filter type the switch doesn't handle.
			return false;
		}

		public override string Description
		{
			get { return Localizer.Str("InventoryItemFilter_Desc", "Inventory filter"); }
		}

		protected override bool Equals(FilterComponent<TextInventoryItem> other)
		{
			InventoryItemFilter cim = other as InventoryItemFilter;
			if (cim == null)
				return false;
			// Project and data source are compared by reference, inventories element by element in
			// order.
			return cim.scrText == scrText && cim.checksDataSource == checksDataSource && cim.inventories.SequenceEqual(inventories) && cim.filterType == filterType;
		}

	}
}
