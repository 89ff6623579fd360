/*
 * Enumerates four filter modes: all items, approved, unapproved and unknown.
 */
namespace Paratext.Checking.Filters
{
    public enum InventoryItemFactoryFilterType
    {
        AllItems,
        Approved,
        Unapproved,
        Unknown
    }
}
