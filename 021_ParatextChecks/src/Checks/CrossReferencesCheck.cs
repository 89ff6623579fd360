using PtxUtils;
using System;
using Paratext.Checks.CMS;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using SIL.Scripture;
using NetLoc;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// A check for cross references and parallel passage references in the project.
	/// </summary>
	public class CrossReferencesCheck : ScriptureCheckBase
	{
		private ScrText scrText;
		/// <summary> Scanner for parallel passage references </summary>
		private ParallelPassageReferenceScanner parallelPassageScanner;
		/// <summary> Scanner for cross references </summary>
		private CrossReferenceScanner crossReferenceScanner;
		private ProjectSettings settings;

		#region ICheck overrides

		/// <summary>
		/// Gets the check type.
		/// </summary>
		/// <value>The check type.</value>
		public override Enum<CheckType> Type { get { return CheckType.Reference; } }

		/// <summary>
		/// Get the format of USFM text that is needed to run this check.
		/// </summary>
		public override CheckDataFormat NeededFormat { get { return CheckDataFormat.UsfmTokens; } }

		/// <summary>
		/// get the key used to store the check setting in the registry
		/// </summary>
		/// <value>The check mark settings key.</value>
		public override string CheckMarkSettingsKey
		{
			get
			{
				return "Check_CrossReferences";
			}
		}

		/// <summary>
		/// Determines whether or not the settings this checks relies on need to be reviewed before
		/// running the check. If not true, check can proceed without review.
		/// </summary>
		/// <value>
		/// true if setup is complete; otherwise, false.
		/// </value>
		public override bool SetupComplete => settings.ReferenceSettingsHaveBeenReviewed;


		/// <summary>
		/// Get the command used to setup as localized text
		/// </summary>
		public override string LocalizedSetupCommand
		{
			get
			{
				return Localizer.Str("CrossReferencesCheck_1",
					"'Project > Project settings > Scripture reference settings'");
			}
		}

		/// <summary>
		/// Perform any initialize behavior needed by this check.
		/// </summary>
		public override void Initialize(ChecksDataSource source)
		{
			this.scrText = source.ScrText;
			this.settings = scrText.Settings;
			// Set the global variables in the referenced books
			scrText.BookNames.UpdateRefSettingsFromBookText(false);
			crossReferenceScanner = new CrossReferenceScanner(scrText);
			crossReferenceScanner.ReportWhitespaceErrors = true;
			parallelPassageScanner = new ParallelPassageReferenceScanner(scrText);
			parallelPassageScanner.ReportWhitespaceErrors = true;
		}

		/// <summary>
		/// Do the check and post the results.
		/// </summary>
		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			// Cross references are reported before parallel-passage references for each book.
			RunCheck(crossReferenceScanner, bookNum, source, recordError);
			RunCheck(parallelPassageScanner, bookNum, source, recordError);
		}

		private void RunCheck(CrossReferenceScanner crs, int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			// Stray-part detection is turned off for this pass, so only references that have been
			// found are validated.
			CrossReferencesManager.ParseProjectXRefs(scrText, bookNum, crs, source.SbaContentOnly, source.UsfmTokens, false,
				(refOffset, xref, marker, standAloneXt, isFootnoteRef, inSidebar) =>
				{
					// Each found reference resets the scanner state, so nothing carries over from
					// the previous reference. CurrentRef is used below when the error is recorded.
					crs.StartNewReference();
					// validate
					ReferenceError err;
					// The validation routine depends on the reference type. Footnote origin
					// references are checked as \xo text with a verse marker assumed to be
					// present. A standalone \xt is parsed in standalone, non-standard mode, with
					// the normalization defaults and type warnings turned on. All other references
					// go through ValidateRef.
					if (isFootnoteRef)
						err = crs.ValidateXoMarkerText(xref, 0, true, marker == "fr");
					else if (standAloneXt)
						err = crs.ParseXtMarkerText(xref, false, 0, marker, false, false, true,
							new CrossRefScannerSettings(true, true, true, false));
					else
						err = crs.ValidateRef(xref, marker, inSidebar);
					// err.Offset is relative to the reference text, so refOffset is added to place
					// the error in the token.
					if (err != null)
						recordError.RecordError(crs.CurrentRef, err.ErrorText, refOffset + err.Offset, AddHashCharacterIfNeeded(err.ErrorMessage),
							Type, err.MessageID, VerseListItemType.Verse);
				});
		}

		/// <summary>
		/// Run the check on the given scripture text and return errors using the provided IRecordCheckError.
		/// </summary>
		/// <param name="bookNum"></param>
		/// <param name="source"></param>
		/// <param name="recordError"></param>
		private void RunCheck(ParallelPassageReferenceScanner pprs, int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			var tokens = source.UsfmTokens;
			CrossReferencesManager.ParseProjectParallelRefs(scrText, bookNum, pprs, tokens, source.SbaContentOnly, false,
				(refOffset, xref, marker) =>
				{
					var err = pprs.ValidateRef(xref, marker, false);
					if (err != null)
						recordError.RecordError(pprs.CurrentRef, err.ErrorText, refOffset + err.Offset, AddHashCharacterIfNeeded(err.ErrorMessage),
							Type, err.MessageID, VerseListItemType.Verse);
				},
				(ppRef, refOffset, refStr, errorMessage, messageId) =>
				{
					// Errors in parallel-passage parts or sources already arrive located and
					// formatted, so they are recorded as they are, without the '#' prefix.
					recordError.RecordError(ppRef, refStr, refOffset, errorMessage, Type, messageId, VerseListItemType.Verse);
				});
		}

		private static string AddHashCharacterIfNeeded(string errorMsg)
		{
			// A message that already starts with '#', or that contains "||"-marked text, is
			// returned unchanged, and so are null and empty messages. Otherwise a '#' is prepended
			// once, so "Bad ref" becomes "#Bad ref".
			if (string.IsNullOrEmpty(errorMsg) || errorMsg[0] == '#' || errorMsg.Contains("||"))
				return errorMsg;

			return "#" + errorMsg;
		}

		#endregion

	}
}
