/*
 * Declares two value sets, the relation kind and the flavor, as static EnumWrapper fields. It also
 * declares Relationship, which pairs one of each with the related item's Id, Revision and Variant
 * strings. Wrappers compare by internal value through EnumWrapper's operators, so any wrapper
 * built from the same string matches these statics.
 */
using PtxUtils;

namespace Paratext.ScriptureBurrito.Metadata
{
    public sealed class RelationType : EnumType
    {
        public static readonly EnumWrapper<RelationType> Source = new EnumWrapper<RelationType>("source");
        public static readonly EnumWrapper<RelationType> Target = new EnumWrapper<RelationType>("target");
        public static readonly EnumWrapper<RelationType> Expression = new EnumWrapper<RelationType>("expression");
        public static readonly EnumWrapper<RelationType> Parascriptural = new EnumWrapper<RelationType>("parascriptural");
        public static readonly EnumWrapper<RelationType> Peripheral = new EnumWrapper<RelationType>("peripheral");
    }

    /// <summary>
    /// Field names differ from their strings. For example, Typeset holds "typesetScripture" and
    /// SignLanguageVideo holds "signLanguageVideoTranslation". Match stored metadata against the
    /// string, not the field name.
    /// </summary>
    public sealed class RelationshipFlavorType : EnumType
    {
        /* 
         * textTranslation	Read-Only Bible Text	 
         * audioTranslation	Audio Bible	 
         * typesetScripture	Typeset Scripture	 
         * signLanguageVideoTranslation	Sign Language Video Scripture	 
         * embossedBrailleScripture	Embossed Braille Scripture	 
         * glossedTextStory	Glossed Text	
        */
        public static EnumWrapper<RelationshipFlavorType> TextTranslation = new EnumWrapper<RelationshipFlavorType>("textTranslation");
        public static EnumWrapper<RelationshipFlavorType> AudioTranslation = new EnumWrapper<RelationshipFlavorType>("audioTranslation");
        public static EnumWrapper<RelationshipFlavorType> Typeset = new EnumWrapper<RelationshipFlavorType>("typesetScripture");
        public static EnumWrapper<RelationshipFlavorType> SignLanguageVideo = new EnumWrapper<RelationshipFlavorType>("signLanguageVideoTranslation");
        public static EnumWrapper<RelationshipFlavorType> EmbossedBraille = new EnumWrapper<RelationshipFlavorType>("embossedBrailleScripture");
        public static EnumWrapper<RelationshipFlavorType> GlossedTextStory = new EnumWrapper<RelationshipFlavorType>("glossedTextStory");
    }

    /// <summary>
    /// Schema for relationship information (to types of projects), 
    /// completed January 17, 2020
    /// </summary>
    public sealed class Relationship
    {
        /// <summary>
        /// This value is compared with == against statics such as RelationType.Source, which checks
        /// internal values rather than references.
        /// </summary>
        public EnumWrapper<RelationType> RelationType { get; set; }
        
        public EnumWrapper<RelationshipFlavorType> Flavor { get; set; }
        
        public string Id { get; set; }
        
        public string Revision { get; set; }
        
        public string Variant { get; set; }

        /// <summary>
        /// All properties stay null until they are assigned.
        /// </summary>
        public Relationship() { }

        /// <summary>
        /// Revision and Variant are left null and must be set separately.
        /// </summary>
        public Relationship(EnumWrapper<RelationType> relationType, EnumWrapper<RelationshipFlavorType> flavor, string id)
        {
            RelationType = relationType;
            Flavor = flavor;
            Id = id;
        }
    }
}
