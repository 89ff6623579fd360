/*
 * Enumerates three layout kinds: Standard, Legacy and Shared.
 */
namespace Paratext
{
    public enum LayoutType
    {
        Standard,
        Legacy,
        Shared
    }
}
