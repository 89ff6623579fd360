/*
 * Validates cross-references and parallel-passage references in a book's USFM tokens. Initialize
 * takes the settings project, refreshes its reference settings from book text and builds one
 * scanner of each kind. Run then sends the same tokens through both RunCheck overloads in turn.
 * Each overload gives CrossReferencesManager a callback that validates each reference found and
 * reports any ReferenceError through recordError. Initialize must run before Run, because Run uses
 * the scanners it creates.
 */
using System;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Checking.Reference;
using PtxUtils;
using SIL.Scripture;
using NetLoc;

namespace Paratext.Checking.Checks
{
	/// <summary>
	/// Check for validity of cross-references and parallel passage references
	/// </summary>
	[Cost(Cost.Slow)]
	public class CrossReferencesCheck : ScriptureCheckBase
	{
		private ScrText scrText;
		private ParallelPassageReferenceScanner parallelPassageScanner;
		private CrossReferenceScanner crossReferenceScanner;
		private ProjectSettings settings;

		public override Enum<CheckType> Type => CheckType.Reference;

		/// <summary>Gets the format of the data needed by this check</summary>
		public override CheckDataFormat NeededFormat => CheckDataFormat.UsfmTokens;

		/// <summary>Gets the key used for look-up of the checkmark settings definition of this check</summary>
		public override string CheckMarkSettingsKey => "Check_CrossReferences";

		/// <summary>
		/// Setup counts as done only once the reference settings are marked as reviewed.
		/// LocalizedSetupCommand tells the user where that review is done.
		/// </summary>
		public override bool SetupComplete => settings.ReferenceSettingsHaveBeenReviewed;

		public override string LocalizedSetupCommand => Localizer.Str("'Project > Project settings > Scripture reference settings'");

		public override void Initialize(ChecksDataSource source)
		{
			scrText = source.ScrText.SettingsScrText;
			settings = scrText.Settings;
			// This runs before either scanner is constructed, so both scanners are created after
			// the reference settings are refreshed.
			scrText.BookNames.UpdateRefSettingsFromBookText();
			crossReferenceScanner = new CrossReferenceScanner(scrText);
			parallelPassageScanner = new ParallelPassageReferenceScanner(scrText);
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			RunCheck(crossReferenceScanner, bookNum, source, recordError);
			RunCheck(parallelPassageScanner, bookNum, source, recordError);
		}

		private void RunCheck(CrossReferenceScanner crs, int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			CrossReferencesManager.ParseProjectXRefs(scrText, bookNum, crs, source.UsfmTokens, false,
				(refOffset, xref, marker, standAloneXt, isFootnoteRef, inSidebar) =>
				{
					crs.StartNewReference(); // failing to do this before validating a reference can cause weird invalid reference errors
					ReferenceError errorData;
					// The validation path depends on the reference's kind. Footnote references are
					// checked as origin text. Stand-alone xt text may hold multiple and duplicate
					// references. Everything else goes through ValidateRef, which is given the
					// sidebar flag.
					if (isFootnoteRef)
					{
						errorData = crs.ValidateXoMarkerText(xref, 0, true, true);
					}
					else if (standAloneXt)
					{
						errorData = crs.ParseXtMarkerText(xref, false, 0, marker,
							onlyStoreRefsWhenValid: false, returnStringPositions: false, saveRefsParsed: true,
							settings: new CrossRefScannerSettings(allowMultipleRefs: true, allowDuplicates: true));
					}
					else
					{
						errorData = crs.ValidateRef(xref, marker, inSidebar);
					}
					if (errorData != null)
					{
						// The error offset is relative to the reference, so a reference at offset
						// 10 with an error at 3 is reported at 13.
						recordError.RecordError(crs.CurrentRef, errorData.ErrorText, refOffset + errorData.Offset,
							AddHashCharacterIfNeeded(errorData.ErrorMessage), Type, errorData.MessageID);
					}

				});
		}

		private void RunCheck(ParallelPassageReferenceScanner pprs, int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			var usfmTokens = source.UsfmTokens;
			CrossReferencesManager.ParseProjectParallelRefs(scrText, bookNum, pprs, usfmTokens, false,
				(refOffset, xref, marker) =>
				{
					ReferenceError errorData = pprs.ValidateRef(xref, marker, false);
					if (errorData != null)
					{
						recordError.RecordError(pprs.CurrentRef, errorData.ErrorText, refOffset + errorData.Offset,
							AddHashCharacterIfNeeded(errorData.ErrorMessage), Type, errorData.MessageID);
					}
				},
				(ppRef, refOffset, refStr, errorMessage, messageId) =>
				{
					// Errors built by the manager itself are recorded unchanged, without
					// AddHashCharacterIfNeeded.
					recordError.RecordError(ppRef, refStr, refOffset, errorMessage, Type, messageId);
				},
				false);
		}

		/// <summary>
		/// Adds a leading '#' unless the message is null or empty, already starts with '#', or
		/// contains "||". For example, "Bad ref" becomes "#Bad ref", while "x ||Gen||" is returned
		/// as is.
		/// </summary>
		private static string AddHashCharacterIfNeeded(string errorMsg)
		{
			if (!string.IsNullOrEmpty(errorMsg) && errorMsg[0] != '#' && !errorMsg.Contains("||"))
			{
				return "#" + errorMsg;
			}
			return errorMsg;
		}

	}
}
