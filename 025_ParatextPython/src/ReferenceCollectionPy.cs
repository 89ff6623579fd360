/*
 * Wraps a references string for Python; the constructor always throws NotImplementedException.
 */
using System;

namespace Paratext.Python
{
    public sealed class ReferenceCollectionPy
    {
        public ReferenceCollectionPy(string referencesStr)
        {
            throw new NotImplementedException();
        }
    }
}
