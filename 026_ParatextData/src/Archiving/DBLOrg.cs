using System;
using System.Text;
using static Paratext.Data.Archiving.JsonServices;

namespace Paratext.Data.Archiving
{
    /// <summary>
    /// Represents an organization as defined by the rights_holders or responsible_orgs in a
    /// DBL manifest.
    /// </summary>
    public class DBLOrg : IGetString, DBLServices.DBLMetadata.IRightsholder
    {
        /// <summary>
        /// Get or Set the unique identifier for this organization.
        /// </summary>
        public string Uid { get; set; }
        /// <summary>
        /// Get or Set the Abbreviation for this organization.
        /// </summary>
        public string Abbr { get; set; }
        /// <summary>
        /// Get or Set the Name for this organization.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Get or Set the Local Name for this organization.
        /// </summary>
        public string NameLocal { get; set; }
        /// <summary>
        /// Get or Set the URL for this organization.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Returns a reasonable printable representation of the object.
        /// </summary>
        public override string ToString()
        {
            // StringBuilder(null) starts empty, so a missing Abbr still works; e.g. Abbr "ABC" and
            // Name "Org" give "ABC (Org)", and a blank Name gives just "ABC".
            var sb = new StringBuilder(Abbr);
            if(!String.IsNullOrWhiteSpace(Name))
                sb.AppendFormat(" ({0})", Name);

            return sb.ToString();
        }

        /// <summary>
        /// Implementation of IGetString required for Smart Format -- links a templated item with
        /// one of this object's properties.
        /// </summary>
        public string GetString(string s)
        {
            // Keys match case-sensitively, and old and current template names map to the same
            // property. Unknown keys give "", but a known key whose property is unset gives null.
            switch (s)
            {
                case "id": // Backward compatibility for Rc based templates
                    return Uid;
                case "name": // Backward compatibility for Rc based templates
                case "full_name":
                    return Name;
                case "nameLocal": // Backward compatibility for Rc based templates
                case "local_name":
                    return NameLocal;
                case "abbr": // Backward compatibility for Rc based templates
                case "abbreviation":
                    return Abbr;
                case "url": // Backward compatibility for Rc based templates
                case "contact_url":
                    return Url;
            }

            return "";
        }
    }
}
