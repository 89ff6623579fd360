using PtxUtils;
using System;
namespace Paratext.ScriptureBurrito.Metadata
{
    /// <summary>
    /// Schema for a Bible translation provider (a.k.a. an Agency). Schema completed Feb 2020.
    /// </summary>
    public sealed class Agency
    {
        /// <summary>Unique identifier for the agency. Recommendation: IBT Canon code.</summary>
        public string Id { get; set; }
        /// <summary>Full agency name.</summary>
        public LocalizedText Name { get; set; }
        /// <summary>Abbreviation for the agency.</summary>
        public LocalizedText Abbr { get; set; }
        /// <summary>URL or WS address of agency website</summary>
        public String Url { get; set; }
        /// <summary>Roles fulfilled by the agency with respect to the publication.</summary>
        public EnumWrapper<AgencyRole>[] Roles { get; set; }

        public Agency() { }

        /// <summary> Lexicon constructor. </summary>
        public Agency(string id, LocalizedText name, params EnumWrapper<AgencyRole>[] roles)
        {
            Id = id;
            Name = name;
            Roles = roles;
        }

        /// <summary> This allows us to add roles as we see them, without overwriting. </summary>
        public void AddRole(EnumWrapper<AgencyRole> newRole)
        {
            // Skips a role already present, so repeated calls with the same role keep Roles free
            // of duplicates. Array.Exists throws when Roles is null, so this needs Roles set
            // first, as the lexicon constructor does.
            if (Array.Exists(Roles, r => r == newRole))
                return;
            // Concat builds a new array and assigns it, so any array a caller passed into the
            // constructor is not modified.
            Roles = ArrayUtils.Concat(Roles, newRole);
        }
    }
}
