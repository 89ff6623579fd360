using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.Base.Plugins
{
    /// <summary>
    /// Exposed as an IEnumerable, so each enumeration may redo the implementer's work.
    /// </summary>
    public interface IEnhancedResourceProvider
    {
        /// <summary>
        /// Get a list of all available Bibles (dictionaries are not included.)
        /// </summary>
        IEnumerable<ResourceScrText> AvailableBibles { get; }
    }
}
