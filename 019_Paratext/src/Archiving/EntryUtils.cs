using System.Collections.Generic;
using System.Xml.Linq;
using Paratext.Data.DBLServices;
using PtxUtils;

namespace Paratext.Archiving
{
	/// <summary>
	/// Checks of the metadata of any library entry.
	/// </summary>
	internal static class EntryUtils
	{
		/// <summary>
		/// The errors of the metadata against the Relax NG schema of its medium (type/medium: audio, print, else text)
		/// </summary>
		public static List<ValidationError> ValidateMetadata(string xml)
		{
			var errors = new List<ValidationError>();
			string medium = (string)XElement.Parse(xml).Element("type")?.Element("medium");
			var selection = medium == "audio" ? DBLSchemaSelections.AudioBundleMetadata :
				medium == "print" ? DBLSchemaSelections.PrintBundleMetadata : DBLSchemaSelections.TextBundleMetadata;
			var validator = new RelaxNgValidator(DBLSchemaProviderFactory.Create(selection).SchemaRng);
			if (!validator.Validate(xml))
				errors.AddRange(validator.ValidationErrors);
			return errors;
		}
	}
}
