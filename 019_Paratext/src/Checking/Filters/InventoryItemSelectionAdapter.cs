/*
 * Supplies the inventory checks' filter choices: four fixed filters for all items or for approved,
 * unapproved or unknown status, no custom compound filters, and the mapping from items to verse
 * references and project id. Inventories are registered through ResetInventories and AddInventory.
 * Every factory filter holds this adapter's own list, so filters built earlier follow later
 * changes to it. Saved custom filters are turned back into factory filters by their first setting.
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
using SIL.Scripture;

namespace Paratext.Checking.Filters
{
	internal class InventoryItemSelectionAdapter : FilterSelectionAdapter<TextInventoryItem>
	{
		private readonly ScrText scrText;
		private readonly ChecksDataSource checksDataSource;
		private readonly Enum<CheckType> checkType;
		/// <summary>
		/// Shared by reference with every InventoryItemFilter this adapter creates.
		/// </summary>
		private readonly List<TextInventory> inventories = new List<TextInventory>();

		public InventoryItemSelectionAdapter(ScrText scrText, ChecksDataSource checksDataSource, Enum<CheckType> checkType)
			: base(scrText)
		{
			this.scrText = scrText;
			this.checksDataSource = checksDataSource;
			this.checkType = checkType;
		}

		public void ResetInventories()
		{
			// Clearing this list also empties it for filters already handed out.
			inventories.Clear();
		}

		public void AddInventory(TextInventory inventory)
		{
			inventories.Add(inventory);
		}

		protected override string CompoundFilterAdapterKey
		{
			get { return "Inventory"; }
		}

		public override bool AllowCustomCompoundFilters
		{
			get { return false; }
		}

		public override string CompoundFiltersTooltip
		{
			get { return Localizer.Str("InventoryItemSelectionAdapter_tooltip", "Inventory Filter"); }
		}

		public override string AllItemsDescription
		{
			get
			{
				// The label follows the check type, with a generic one for any other type.
				if (checkType == CheckType.Character)
					return Localizer.Str("InventoryItemSelectionAdapter_AllCharacters", "All characters");
				if (checkType == CheckType.Punctuation)
					return Localizer.Str("InventoryItemSelectionAdapter_AllPunctuation", "All punctuation");
				if (checkType == CheckType.MatchedPairs)
					return Localizer.Str("InventoryItemSelectionAdapter_AllPairs", "All unmatched pairs");
				return Localizer.Str("InventoryItemSelectionAdapter_AllItems", "All items");
			}
		}

		protected override FactoryLocationFilterType DefaultLocationFilter
		{
			get { return (FactoryLocationFilterType)6; }
		}

		public override LocationFilterHelpText HelpText
		{
			get { return new LocationFilterHelpText(); }
		}

		protected override IEnumerable<VerseRef> GetRefForItem(TextInventoryItem item)
		{
			// Every reference is turned into a verse using this project's versification, so one
			// item can yield many verses.
			return item.References.Select(details => new VerseRef(details.VerseBCV, scrText.Settings.Versification));
		}

		protected override HexId GetScrTextIdForItem(TextInventoryItem item)
		{
			// All items belong to this adapter's project, whatever the item.
			return scrText.Guid;
		}

		public override CompoundFilter<TextInventoryItem> ConvertToFilter(CustomCompoundFilter filter)
		{
			// A filter with no settings means all items; otherwise the first setting must hold the
			// filter type's integer value, int.Parse throws on anything non-numeric, and other
			// settings are ignored.
			if (filter.Settings.Count == 0)
				return GetFactoryFilter(InventoryItemFactoryFilterType.AllItems);
			return GetFactoryFilter((InventoryItemFactoryFilterType)int.Parse(filter.Settings[0].Value));
		}

		protected override IEnumerable<CompoundFilter<TextInventoryItem>> GetFactoryFilters()
		{
			// Yields the four factory filters in a fixed order, each built fresh on enumeration.
			yield return GetFactoryFilter(InventoryItemFactoryFilterType.AllItems);
			yield return GetFactoryFilter(InventoryItemFactoryFilterType.Approved);
			yield return GetFactoryFilter(InventoryItemFactoryFilterType.Unapproved);
			yield return GetFactoryFilter(InventoryItemFactoryFilterType.Unknown);
		}

		private CompoundFilter<TextInventoryItem> GetFactoryFilter(InventoryItemFactoryFilterType filterType)
		{
			switch (filterType)
			{
				case InventoryItemFactoryFilterType.AllItems:
					// All items is a compound filter with no components and an empty description.
					return new CompoundFilter<TextInventoryItem>(true, null, "",
						new FilterComponent<TextInventoryItem>[0]);
				case InventoryItemFactoryFilterType.Approved:
					return new CompoundFilter<TextInventoryItem>(true, null,
						Localizer.Str("InventoryItemSelectionAdapter_Approved", "Approved"),
						new FilterComponent<TextInventoryItem>[] { new InventoryItemFilter(scrText, checksDataSource, inventories, InventoryItemFactoryFilterType.Approved) });
				case InventoryItemFactoryFilterType.Unapproved:
					return new CompoundFilter<TextInventoryItem>(true, null,
						Localizer.Str("InventoryItemSelectionAdapter_Unapproved", "Unapproved"),
						new FilterComponent<TextInventoryItem>[] { new InventoryItemFilter(scrText, checksDataSource, inventories, InventoryItemFactoryFilterType.Unapproved) });
				case InventoryItemFactoryFilterType.Unknown:
					return new CompoundFilter<TextInventoryItem>(true, null,
						Localizer.Str("InventoryItemSelectionAdapter_Unknown", "Unknown"),
						new FilterComponent<TextInventoryItem>[] { new InventoryItemFilter(scrText, checksDataSource, inventories, InventoryItemFactoryFilterType.Unknown) });
				default:
					// Values outside the four known types, such as one parsed from a saved filter,
					// throw.
					throw new ArgumentException(string.Format("Invalid inventory filter type: {0}", filterType), nameof(filterType));
			}
		}
	}
}
