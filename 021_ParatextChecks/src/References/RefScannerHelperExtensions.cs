/*
 * Treats a regex capture as matched whenever its captured text is non-empty.
 */
using System.Text.RegularExpressions;

namespace Paratext.Checks.References;

public static class RefScannerHelperExtensions
{
    public static bool Matched(this Capture capture)
    {
        return capture.Value.Length > 0;
    }
}
