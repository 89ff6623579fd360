/*
 * Checks that the USX built from a canonical book's USFM satisfies the USX RELAX NG schema stored
 * as a resource in this assembly, recording at most 50 errors per book. Initialize stores the
 * project, which Run uses for the stylesheet, the decorator and the versification. Run strips
 * study Bible addition markers when the project has them, passes the text through JumpDecorater,
 * converts it to XML and validates it with UsxValidator.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Paratext.Checks.Archiving;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using SIL.Scripture;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// The USX generated from a book should be valid according to the USX schema.
	/// </summary>
	public class UsxSchemaCheck : ScriptureCheckBase
	{
		#region Implementation of ICheck<TextTokenSubstring>

		public override PtxUtils.Enum<CheckType> Type
		{
			get { return CheckType.Schema; }
		}

		public override CheckDataFormat NeededFormat
		{
			// Needs the raw book USFM and also its tokens, which are used to rebuild the USFM
			// without addition markers.
			get { return CheckDataFormat.BookUsfm | CheckDataFormat.UsfmTokens; }
		}

		public override string CheckMarkSettingsKey
		{
			get { return "Check_Schema"; }
		}

		/// <summary>
		/// Returns true when all the setup is done for this check, and it is ready to be run if enabled.
		/// </summary>
		public override bool SetupComplete
		{
			get { return true; }
		}

		public override string LocalizedSetupCommand
		{
			get { return ""; }
		}

		public override void Initialize(ChecksDataSource source)
		{
			scrText = source.ScrText;
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			UsxValidator val = new UsxValidator(UsxSchema);
			ScrStylesheet ss = scrText.ScrStylesheet(bookNum);
			JumpDecorater jd = new JumpDecorater(scrText);
			if (!Canon.IsCanonical(bookNum))
				return;

			string newUsfm = source.BookUsfm;
			// For study Bible additions the USFM is rebuilt from the tokens, leaving out the
			// _ADDBEG_ and _ADDEND_ markers.
			if (source.ScrText.Settings.IsStudyBibleAdditions)
				newUsfm = UsfmToken.ToUsfm(source.UsfmTokens.Where(t => t.Marker != "_ADDBEG_" && t.Marker != "_ADDEND_"));

			string xml, bookId;
			System.Collections.Generic.List<string> directiveMarkers;
			newUsfm = jd.Decorate(newUsfm, new VerseRef(bookNum, 1, 0), out directiveMarkers);
			xml = UsfmToUsx.ConvertToXmlString(scrText, ss, newUsfm, true);
			if (val.Validate(xml))
				return;

			bookId = Canon.BookNumberToId(bookNum);

			// GetErrorVerseRef places each error at the nearest preceding chapter and verse in the
			// USX; the message is prefixed with "#".
			for (int i = 0; i < val.ErrorMessages.Count && i < 50; i++)
			{
				recordError.RecordError(val.GetErrorVerseRef(i, bookId, scrText.Settings.Versification),
					"", 0, "#" + val.ErrorMessages[i],  CheckType.Schema, MessageId.UnknownUseMsgText, VerseListItemType.Context);
			}
		}
		#endregion

		private ScrText scrText;
		#region Public definitions
		public static string UsxSchema
		{
			get
			{
				// The schema is read again from the embedded resource on every access; a missing
				// resource gives a null stream, which the StreamReader constructor rejects with
				// ArgumentNullException.
				using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.Checks.Resources.usx.rng")))
					return reader.ReadToEnd();
			}
		}
		#endregion
	}
}
