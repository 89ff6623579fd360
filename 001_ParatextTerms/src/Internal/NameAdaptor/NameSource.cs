using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.Terms.Internal.NameAdaptor
{
    /// <summary>
    /// A source of Biblical names
    /// </summary>
    internal interface NameSource
    {
        /// <summary>
        /// Get the ID, localized name, and list of characters contained in this source.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> Names { get; }

        /// <summary>
        /// Set of characters used in this naming system
        /// </summary>
        IEnumerable<string> Characters { get; }

        /// <summary>
        /// ID for the name source. Used to know what portions of the RenderedVerse should be updated.
        /// </summary>
        string SourceId { get; }

        /// <summary>
        /// Name of this source in the UI (note that currently the underlying name adapator framework only
        /// supports one source).  For example, in the latest release, this would be "New Testament Greek (NA27)",
        /// but in future releases we may have a Hebrew source and a separate Greek source.
        /// </summary>
        string LocalizedName { get; }

        /// <summary>
        /// Lowercase a name in the way that is appropriate for this source.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string ToLowerCase(string name);

        /// <summary>
        /// The project that this source belongs to.
        /// </summary>
        ScrText ScrText { get; }
    }
}
