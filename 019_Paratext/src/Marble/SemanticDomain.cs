/*
 * Declares a node in a semantic domain tree; each node gives its parent, its prefix, ID and range,
 * whether it has subdomains or entries, and its subdomains.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;
using Paratext.LexicalContracts;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Marble
{
    /// <summary>
    /// Semantic Domain Data from the Semantic Domain Tool
    /// </summary>
    public interface SemanticDomain
    {
        SemanticDomain Parent { get; }
        bool HasSubDomains { get; }
        bool HasEntries { get; }
        string Prefix { get; }
        string DomainId { get; }
        string DomainRange { get; }
        /// <summary>
        /// Answers whether the given domain string falls within this node.
        /// </summary>
        bool InDomain(string domain);

        /// <summary>
        /// The display name is picked by the language ID passed in.
        /// </summary>
        string GetDisplayName(string languageId);

        IEnumerable<SemanticDomain> GetSubDomains();
    }
}
