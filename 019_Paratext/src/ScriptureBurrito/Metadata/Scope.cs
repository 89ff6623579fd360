/*
 * Maps each string key to an array of strings.
 */
using System.Collections.Generic;

namespace Paratext.ScriptureBurrito.Metadata
{
    public sealed class Scope : Dictionary<string, string[]>
    { }
}
