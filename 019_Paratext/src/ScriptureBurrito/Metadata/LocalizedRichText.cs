using System.Collections.Generic;
using System.Xml.Linq;

namespace Paratext.ScriptureBurrito.Metadata
{
    // Though not stated explicitly in the schema, the XML for localizable rich text is
    // a twist on XHTML format, but with some HTML-specific markers where they duplicate something
    // in USFM (e.g., <p>).
    // A property for the XDocument may be placed as an attribute of the Burrito project document, e.g.:
    // <burrito ... >
    //   <idAuthorities>
    //     <association id="paratext">
    //       <name xml:lang="en">Paratext</name>
    //       <name xml:lang="es">Paratexto</name>
    //       <name xml:lang="fr">Paratexte</name>
    //       <name xml:lang="pt">Partexto</name>
    //     </association>
    //   </idAuthorities>
    // </burrito>
    //
    // ...and in the source XML for this .NET library with the appropriate content for your Project,
    // you will declare:
    // 
    // <Project>
    //   <names>
    //     <LocalizedString lang="en">Partext Project</LocalizedString>
    //     <LocalizedString lang="es">Proyecto Paratexto</LocalizedString>
    //     <LocalizedString lang="fr">Projet Paratexte</LocalizedString>
    //     <LocalizedString lang="pt">Projeto Partexto</LocalizedString>
    //   </names>
    // </Project>
    //
    public sealed class LocalizedRichText : Dictionary<LanguageCode, XDocument>
    {
    }
}
