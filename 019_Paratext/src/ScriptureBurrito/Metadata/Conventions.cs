/*
 * Creating an instance calls Trace.Fail, so conventions are flagged as unsupported for import.
 */
using System.Diagnostics;

namespace Paratext.ScriptureBurrito.Metadata
{
    public sealed class Conventions
    {
        public Conventions()
        {
            Trace.Fail("We need to support conventions in order to import this Scripture Burrito");
        }
    }
}
