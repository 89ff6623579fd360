/*
 * Enumerates three change kinds: Unknown, Insertion and Update.
 */
namespace Paratext.Checking.Reference
{
    public enum TocChangeType
    {
        Unknown,
        Insertion,
        Update
    }
}
