/*
 * Describes a publication: an id, a Default flag, common and local names, abbreviations and
 * descriptions, the canonical book codes it contains, and the parts that make up its content
 * structure.
 */
using System.Collections.Generic;

namespace Paratext.Data.DBLServices
{
    public interface IPublication
    {
        string Id { get; }
        bool Default { get; }
        string Name { get; }
        string NameLocal { get; }
        string Abbreviation { get; }
        string AbbreviationLocal { get; }
        string Description { get; }
        string DescriptionLocal { get; }

        IEnumerable<string> CanonicalContentBookCodes { get; }

        /// <summary>
        /// Structure of the publication content
        /// </summary>
        IEnumerable<IPublicationContent> StructureContent { get; }

    }
}
