/*
 * Enumerates where a selected name came from: none, USFM, settings, or another source.
 */
namespace Paratext.Checking.Reference
{
    public enum SelectedNameSource
    {
        None,
        Usfm,
        Settings,
        Other
    }
}
