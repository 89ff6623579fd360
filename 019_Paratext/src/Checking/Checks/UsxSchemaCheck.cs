using System;
using System.IO;
using System.Reflection;
using Paratext.Archiving.Projects;
using Paratext.Data;
using Paratext.Data.Checking;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checking.Checks
{
	public class UsxSchemaCheck : ScriptureCheckBase
	{
		private ScrText scrText;

		/// <summary>
		/// Reads the embedded schema anew on each access.
		/// </summary>
		public static string UsxSchema => new StreamReader(Assembly.GetExecutingAssembly().
			GetManifestResourceStream("Paratext.Resources.usx.rng")).ReadToEnd();

		public override Enum<CheckType> Type => CheckType.Schema;

		/// <summary>Gets the format of the data needed by this check</summary>
		public override CheckDataFormat NeededFormat => CheckDataFormat.BookUsfm;

		/// <summary>Gets the key used for look-up of the checkmark settings definition of this check</summary>
		public override string CheckMarkSettingsKey => "Check_Schema";

		public override bool SetupComplete => true;

		public override string LocalizedSetupCommand => "";

		/// <summary>
		/// The project's own settings are used here, not the settings project, so the notes check
		/// works.
		/// </summary>
		public override void Initialize(ChecksDataSource source)
		{
			// Use the settings of the project (for notes check)
			scrText = source.ScrText;
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			UsxValidator validator = new UsxValidator(UsxSchema);
			ScrStylesheet ss = scrText.ScrStylesheet(bookNum);
			// Books that are not canonical are never validated.
			if (!Canon.IsCanonical(bookNum))
			{
				return;
			}
			string xml = UsfmToUsx.ConvertToXmlString(ss, source.BookUsfm, includeUsxElement: true,
				xmlSchemaLocation: null);

			// At most 50 errors are reported per book, however many the validator finds.
			const int maxValidationErrors = 50;
			bool valid = validator.Validate(xml);
			// If it's valid, great!
			if (valid)
				return;
			string idAbbrev = Canon.BookNumberToId(bookNum);
			// If it's not valid, record an error
			for (int i = 0; i < validator.ErrorMessages.Count && i < maxValidationErrors; i++)
			{
				recordError.RecordError(validator.GetErrorVerseRef(i, idAbbrev, scrText.Settings.Versification), "", 0,
					"#" + validator.ErrorMessages[i], Type, MessageId.UnknownUseMsgText);
			}
		}
	}
}
