/*
 * Checks DBL metadata XML and collects ValidationError objects instead of throwing.
 * ValidateMetadata runs its checks in a fixed order: the registry fields, the rightsholders, the
 * contributors, the book names, then, when asked, the publications. Relax NG schema validation
 * comes last, so schema errors follow all the others. Where the offending element is known, an
 * error carries an XPath navigator to it; otherwise the navigator is null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using NetLoc;
using Paratext.Data;
using Paratext.Data.DBLServices;
using PtxUtils;
using SIL.Linq;

namespace Paratext.Archiving.Projects
{
    internal static class TextEntryUtils
    {
        /// <summary>
        /// Validate metadata (not text bundle). Registry and DBL are somewhat overlapping, but non-identical sets.
        /// </summary>
        public static List<ValidationError> ValidateMetadata(XElement xeMetadata, bool validatePublications)
        {
            var errors = new List<ValidationError>();

            // The abbreviation and script checks share one helper; each call adds at most one
            // error.
            errors.AddRange(ValidateRegistryField(xeMetadata, "identification/abbreviation", Localizer.Str("TextEntryUtils_1", "Abbreviation"), Localizer.Str("TextEntryUtils_2", "fill in \"Abbreviation\"")));

            errors.AddRange(ValidateRegistryField(xeMetadata, "language/script", Localizer.Str("TextEntryUtils_3", "Script"), Localizer.Str("TextEntryUtils_4", "select \"Script\"")));

            errors.AddRange(ValidateRightsHolder(xeMetadata));

            errors.AddRange(ValidateContributors(xeMetadata));

            errors.AddRange(ValidateMetadataBookNames(xeMetadata));

            // Publication checks run only when the caller asks for them, because metadata without
            // publications would otherwise always fail the default-canon rule.
            if (validatePublications)
            {
                errors.AddRange(ValidateMetadataPublicationContentNames(xeMetadata));
            }

            // The schema check takes the serialized XML and appends to the same error list instead
            // of returning its own.
            ValidateMetadataSchema(errors, xeMetadata.ToString());
            return errors;
        }

        internal static List<ValidationError> ValidateRegistryField(XElement metadata, string xpath, string registryLabel, string fieldAction)
        {
            var errors = new List<ValidationError>();

            var foundElement = metadata.XPathSelectElement(xpath);
            // A missing element makes foundElement?.Value null, so an absent element and a blank
            // value both count as empty.
            if (string.IsNullOrWhiteSpace(foundElement?.Value))
            {
                errors.Add(BuildRegistryValidationError(metadata, xpath, registryLabel, fieldAction));
            }

            return errors;
        }

        private static ValidationError BuildRegistryValidationError(XElement metadata, string xpath, string registryLabel,
            string fieldAction)
        {
            var message = string.Format(Localizer.Str("TextEntryUtils_5", "Expected a value for \"{0}\".\r\n  Please click on the project's Registry link above, then {1} under the \"Publishing\" tab."), registryLabel, fieldAction);
            // The element is looked up again by the same path, and the navigator is null when the
            // element is absent.
            return new ValidationError(message, metadata.XPathSelectElement(xpath)?.CreateNavigator());
        }

        internal static List<ValidationError> ValidateRightsHolder(XElement metadata)
        {
            var errors = new List<ValidationError>();
            // Only rightsHolder elements directly under agencies are counted; one or more gives no
            // error.
            List<XElement> rightsHolders = metadata.Element("agencies").Elements("rightsHolder").ToList();
            if ( rightsHolders.Count == 0)
            {
                errors.Add(new ValidationError(Localizer.Str("TextEntryUtils_6", "Expected at least one rightsholder.\r\n  Please click on the project's Registry link above and fill in \"Rightsholders\" under the \"Publishing\" tab."),
                    metadata.Element("agencies").CreateNavigator()));
                return errors;
            }

            return errors;
        }

        internal static List<ValidationError> ValidateContributors(XElement metadata)
        {
            var errors = new List<ValidationError>();
            // With no contributors at all, a single error is returned and the per-contributor uid
            // check is skipped.
            List<XElement> contributors = metadata.Element("agencies").Elements("contributor").ToList();
            if (contributors.Count == 0)
            {
                errors.Add(new ValidationError(Localizer.Str("TextEntryUtils_7", "Expected at least one contributor.\r\n  Please click on the project's Registry link above, then click \"Add contributor\" under the \"Publishing\" tab\r\n  to fill in the details (typically 'Content' is selected for the rightsholding agency)."),
                    metadata.Element("agencies").CreateNavigator()));
                return errors;
            }

            foreach (var contributor in contributors)
            {
                // Each contributor needs a uid that is not blank, and each one that lacks it gets
                // its own error.
                if (contributor.Element("uid") != null && !string.IsNullOrWhiteSpace(contributor.Element("uid")?.Value))
                {
                    continue;
                }
                errors.Add(new ValidationError(Localizer.Str("TextEntryUtils_8", "Expected uid value"), contributor.CreateNavigator()));
            }
            return errors;
        }

        /// <summary>
        /// Names.name[*].short is required. Also must be unique.
        /// </summary>
        internal static List<ValidationError> ValidateMetadataBookNames(XElement metadata)
        {
            var errors = new List<ValidationError>();
            var recommendation = Localizer.Str("TextEntryUtils_9", "This may be corrected under the \"Book Names\" tab of the Project > Project settings > Scripture reference settings dialog");
            // Require each book name element to have a shortName:
            var namesByShortName = new Dictionary<string, string>();
            // Metadata with no names element yields an empty sequence, so it passes this check
            // with no errors.
            foreach (var name in metadata.Element("names")?.Elements("name") ?? Enumerable.Empty<XElement>())
            {
                string bookIdNumberKeyStr = name.Attribute("id")?.Value;
                string bookCodeShortName = name.Element("short")?.Value;
                // A short name that is null or empty is reported and is not recorded, so it can't
                // cause a conflict later.
                if (string.IsNullOrEmpty(bookCodeShortName))
                {
                    errors.Add(new ValidationError(string.Format(Localizer.Str("TextEntryUtils_10", "Name with id {0} is missing short name. ") + recommendation, bookIdNumberKeyStr), name.CreateNavigator()));
                }
                else if (namesByShortName.ContainsKey(bookCodeShortName))
                {
                    var conflictingKey = namesByShortName[bookCodeShortName];
                    errors.Add(new ValidationError(string.Format(Localizer.Str("TextEntryUtils_11", "Book name with code {0} has short name ({1}) that conflicts with book of code {2}. ") + recommendation, bookIdNumberKeyStr, bookCodeShortName, conflictingKey), name.CreateNavigator()));
                    continue;
                }
                if (!string.IsNullOrEmpty(bookCodeShortName))
                {
                    namesByShortName.Add(bookCodeShortName, bookIdNumberKeyStr);
                }
            }
            return errors;
        }


        internal static List<ValidationError> ValidateMetadataPublicationContentNames(XElement metadata)
        {
            var errors = new List<ValidationError>();
            // If the publications element is absent, the null-conditional chain gives a null
            // count, null != 1 is true, and the error is reported; two defaults, or none, also
            // fail.
            if (metadata.Element("publications")?.Elements("publication").Count(bl =>
                    bl.Attribute("default") != null && bl.Attribute("default")?.Value == "true") != 1)
            {
                errors.Add(new ValidationError(Localizer.Str("TextEntryUtils_12", "Exactly one default Canon must be provided"), null));
            }
            // Book names are keyed by their id attribute, and publication content name attributes
            // are looked up against those keys.
            var allBookNames = metadata.Element("names")?.Elements("name").ToDictionary(b => b.Attribute("id")?.Value);
            if (allBookNames != null)
            {
                foreach (var pub in metadata.Element("publications")?.Elements("publication") ?? Enumerable.Empty<XElement>())
                {
                    // Content elements without a name attribute are skipped, so only named content
                    // must match a book id.
                    foreach (var bookName in pub
                        .XPathSelectElements("//content")
                        .Select(b => b.Attribute("name")?.Value)
                        .Where(n => n != null))
                    {
                        if (!allBookNames.ContainsKey(bookName))
                        {
                            errors.Add(new ValidationError(string.Format(Localizer.Str("TextEntryUtils_13", "Book name '{0}' in Canon ({1})  not found under the \"Books Names\" tab of the Project > Project settings > Scripture reference settings dialog"), bookName, pub.Name), pub.CreateNavigator()));
                        }
                    }
                }
            }

            return errors;
        }

        internal static void ValidateMetadataSchema(List<ValidationError> errors, string xml)
        {
            // Validate against the Relax NG schema. This will help catch things that are optional in Paratext
            // but required for a complete text bundle.
            IRelaxNgSchemaProvider schema = DBLSchemaProviderFactory.Create(DBLSchemaSelections.TextBundleMetadata);
            // The schema comes from the DBL text bundle metadata provider.
            var validator = new RelaxNgValidator(schema.SchemaRng);
            // On failure, every validator error is appended after the errors found by the earlier
            // checks.
            if (!validator.Validate(xml))
            {
                errors.AddRange(validator.ValidationErrors);
                return;
            }
        }
    }
}
