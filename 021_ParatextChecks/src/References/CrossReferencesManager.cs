using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PtxUtils;
using PtxUtils.Files;
using PtxUtils.Progress;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.Users;
using SIL.Scripture;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checks.References
{
	/// <summary>
	/// This class allows for batch operations over a collection of cross references, such as
	/// inserting them into a project's USFM.
	/// </summary>
	public class CrossReferencesManager
	{
		public const string crossReferenceFolderName = "_Cross References";
		private const int minRefLength = 7;
		private const char startTargetChar = '{';
		private const char endTargetChar = '}';
		protected readonly List<CrossReference> crossReferences;
		private readonly ScrText scrText;
		private string copyrightInfo;
		internal string xoPunctuation = ":";

		/// <summary>
		/// This constructor is only aimed to be used by testing code. Production code should
		/// use one of the static Get methods below.
		/// </summary>
		protected CrossReferencesManager(ScrText destText)
		{
			scrText = destText;
			crossReferences = new List<CrossReference>();
		}

		private CrossReferencesManager(ScrText scrText, List<CrossReference> crossReferences)
		{
			this.scrText = scrText;
			this.crossReferences = crossReferences;
		}

		#region Properties

		/// <summary>
		/// Gets any copyright info specified in the source cross-references file.
		/// </summary>
		public string CopyrightInfo
		{
			get { return copyrightInfo; }
		}

		public string XoPunctuation
		{
			get { return xoPunctuation; }
			set { xoPunctuation = value; }
		}
		#endregion

		/// <summary>
		/// Gets the name of the cross reference folder.
		/// </summary>
		public string GetCrossReferenceFolderName()
		{
			return crossReferenceFolderName;
		}

		/// <summary>
		/// Gets cross reference data for an existing project.
		/// </summary>
		public static CrossReferencesManager Get(ScrText scrText, out List<VerseListItem> errors)
		{
			// Extraction depends on the project's reference punctuation and book names, so it
			// refuses to run until those settings have been reviewed; errors is null in that case.
			if (!scrText.Settings.ReferenceSettingsHaveBeenReviewed)
			{
				PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_1", @"Before you can extract cross references from {0}, you must first enter or verify the punctuation, abbreviations, and short names using the Project > Project settings > Scripture reference settings dialog. If this project is shared, only an administrator can do this."),
					scrText.Name),
					NetLoc.Localizer.Str("CrossReferencesManager_2", "Paratext"));
				errors = null;
				return null;
			}
			var crossReferences = GetXrefs(scrText, out errors);

			return new CrossReferencesManager(scrText, crossReferences);
		}

		/// <summary>
		/// Gets cross reference data stored in a file. This version is primarily aimed to be used
		/// indirectly from the command-line intent to help kick-start a project by pre-populating
		/// with a bunch of existing cross references (regardless of whether they're accurate).
		/// </summary>
		public static CrossReferencesManager Get(ScrText destText, string fileName)
		{
			if (!destText.Settings.ReferenceSettingsHaveBeenReviewed)
			{
				PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_3", @"Before you can insert cross references in {0}, you must first enter or verify the punctuation, abbreviations, and short names using the Project > Project settings > Scripture reference settings dialog. If this project is shared, only an administrator can do this."),
					destText.Name),
					NetLoc.Localizer.Str("CrossReferencesManager_4", "Paratext"));
				return null;
			}

			CrossReferencesManager rvReferenceSet = new CrossReferencesManager(destText);

			using (StreamReader sr = new StreamReader(fileName))
				rvReferenceSet.Read(sr);

			return rvReferenceSet;
		}

		/// <summary>
		/// Validates that all books of the project can be edited and that the project has names
		/// for all books used by the cross references. If not, an exception is thrown.
		/// </summary>
		public void ValidateSettings()
		{
			// Every book in the project must be editable, not only those the cross references
			// touch.
			if (scrText.Settings.BooksPresentSet.SelectedBookNumbers.Any(bookNum =>
				!scrText.Permissions.CanEdit(bookNum, 0, null, PermissionSet.Auto)))
			{
				throw new MissingReferenceSettingsException(
					NetLoc.Localizer.Str("CrossReferencesManager_5", "You are missing permissions to edit books in the project"));
			}

			// Check for book name info that is missing from the project.
			var missingBookNames = new HashSet<string>();
			foreach (CrossReference cref in crossReferences)
				missingBookNames.UnionWith(cref.GetMissingBookNames(scrText));
			if (missingBookNames.Count > 0)
			{
				string exMsg;
				if (scrText.Settings.XtSource == ProjectSettingsAccess.BookNameSource.LONG)
				{
					exMsg = NetLoc.Localizer.Str("CrossReferencesManager_6", "The long names for the following books are not set:\n{0}\r\n\r\nYou can define these under the \"Book Names\" tab of the Project > Project settings > Scripture reference settings dialog.");
				}
				else if (scrText.Settings.XtSource == ProjectSettingsAccess.BookNameSource.SHORT)
				{
					exMsg = NetLoc.Localizer.Str("CrossReferencesManager_7", "The short names for the following books are not set:\n{0}\r\n\r\nYou can define these under the \"Book Names\" tab of the Project > Project settings > Scripture reference settings dialog.");
				}
				else
				{
					exMsg = NetLoc.Localizer.Str("CrossReferencesManager_8", "The abbreviations for the following books are not set:\n{0}\r\n\r\nYou can define these under the \"Book Names\" tab of the Project > Project settings > Scripture reference settings dialog.");
				}

				throw new MissingReferenceSettingsException(string.Format(exMsg,
					string.Join(", ", missingBookNames.OrderBy(b => Canon.BookIdToNumber(b, true)))));
			}
		}

		/// <summary>
		/// Inserts the cross references and adds copyright information, if present.
		/// </summary>
		public void InsertCrossReferences(bool deleteAllExistingXRefs, bool removeMissingTargetsFromXRefs)
		{
			XRefInserter inserter = new XRefInserter(scrText, crossReferences, deleteAllExistingXRefs, removeMissingTargetsFromXRefs);
			inserter.InsertXRefs(xoPunctuation);
		}

		/// <summary>
		/// This utility method can be used for parsing cross reference style information out of
		/// any (book of) USFM. It calls into the passed in delegates at each cross reference.
		/// </summary>
		/// <param name="scrText">The scripture text.</param>
		/// <param name="crs">The cross reference scanner passed in to get the current reference for building the cross reference object.</param>
		/// <param name="parseXRef">Action to take for each cross reference found (also handles invalid cross references).</param>
		public static void ParseProjectXRefs(ScrText scrText, int bookNum, CrossReferenceScanner crs,
			bool sbaContentOnly, List<UsfmToken> tokens, bool tokensPreserveWhitespace, Action<int, string, string, bool, bool, bool> parseXRef)
		{
			VerseRef verseRef = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			ScrParserState state = new ScrParserState(scrText, verseRef);

			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i, tokensPreserveWhitespace);
				if (IsTokenScannerCaresAbout(tokens[i], state, sbaContentOnly))
				{
					// Any \esb on the parser stack means the reference lies inside study Bible
					// sidebar content.
					bool inStudyBible = state.Stack.Any(x => x.Marker == "esb");
					crs.CurrentRef = state.VerseRef;

					// if this is a subtitle and we have to, "use the first verse that it precedes" (TARGET.txt line 497)
					// we can get this by calling this function, which finds the first verserText in this section.
					crs.ExpectedRef = state.ParaTag?.TextType != ScrTextType.Section ? state.VerseRef : GetNextVerseRef(tokens, i, state, tokensPreserveWhitespace);

					StringBuilder result = new StringBuilder();
					if (tokens[i].HasData) // we don't want to miss anything in the token that we've started reading from
						result.Append(tokens[i].Data).Append(" "); // but we are going to trim it later anyway, so no need for perfect temporary formatting

					// Offset of the reference text past the marker: backslash, marker name and the
					// following space, so for "\x" it is 1 + 1 + 1 = 3 (Length 1 + 2).
					int xRefTextOffset = tokens[i].Marker.Length + 2;
					int offset = state.VerseOffset + xRefTextOffset; // after \x

					string mkr = tokens[i].NestlessMarker;
					var standAloneXt = false;
					var inFootnote = false;
					if (mkr == "xt" || mkr == "fr")
					{
						inFootnote = mkr == "fr";
						standAloneXt = mkr == "xt";
						if (standAloneXt)
						{
							// Consumes every token still nested under \xt, which advances the
							// outer loop's index; the token that ends the \xt is then skipped by
							// the outer i++.
							for (i++; i < tokens.Count; i++)
							{
								state.UpdateState(tokens, i, false);
								if (state.Stack.Find(u => u.Marker == "xt") == null)
									break;
								result.Append(tokens[i].ToUsfm(false, !tokensPreserveWhitespace));
							}
						}
						else
						{
							// For \fr only the single following token is taken as the reference
							// text.
							if (i + 1 < tokens.Count)
								result.Append(tokens[i + 1]);
						}
					}
					else
					{
						for (i++; i < tokens.Count && !TokenIsEndOfReference(tokens[i], state); i++)
						{
							state.UpdateState(tokens, i, false);
							if (IncludeTokenInReference(tokens[i]))
								result.Append(tokens[i].ToUsfm(false, !tokensPreserveWhitespace));
						}
						// The inner loop stops on the first token that is not part of the
						// reference; stepping back one lets the outer loop's i++ land on that
						// token again so it is still scanned.
						i--; // Reverse the wind so nothing gets missed.
					}

					// Insert whitespace delimiter between each token's USFM.
					// Do not preserve whitespace, since this site expects each token to end with (and may have uncontrollably added) whitespace.
					// Notes and nested markers have no whitespace delimiter between markers, so preserving whitespace would break this feature.
					// Leading and trailing whitespace is already handled by USFM parsing preserveWhitespace above, so no need to do this explicitly.
					String xref = result.ToString().TrimStart();
					// The reported offset skips the leading whitespace that TrimStart removed: if
					// result is "  MAT 1.1" then result.Length - xref.Length is 2 and the offset
					// moves forward by 2.
					parseXRef(offset + result.Length - xref.Length, xref.TrimEnd(), mkr, standAloneXt, inFootnote, inStudyBible);
				}
			}
		}

		/// <summary>
		/// This utility method parses parallel passage references (and figure references) out of
		/// any (book of) USFM. It calls into the passed in delegates at each reference.
		/// </summary>
		public static void ParseProjectParallelRefs(ScrText scrText, int bookNum, ParallelPassageReferenceScanner pprs,
			List<UsfmToken> tokens, bool sbaContentOnly, bool tokensPreserveWhitespace, Action<int, string, string> parseParallelRef,
			Action<VerseRef, int, string, string, Enum<MessageId>> handleError, bool skipFigReference = false)
		{
			ScrParserState state = new ScrParserState(scrText, new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));

			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i, tokensPreserveWhitespace);
				if (sbaContentOnly && !state.InStudyBibleContent) // only in study bible text
					continue;
				if (!ParallelPassageReferenceScanner.IsMarkerScannerCaresAbout(tokens[i].Marker))
					continue;

				pprs.CurrentRef = state.VerseRef;
				int markerLength = tokens[i].Marker.Length;
				int offset = state.VerseOffset + markerLength + 2;
				// The reference text is the next token only when that token carries no marker;
				// otherwise it stays empty.
				string reference = i + 1 < tokens.Count && string.IsNullOrEmpty(tokens[i + 1].Marker) ?
					tokens[i + 1].ToString().TrimEnd() : "";

				if (tokens[i].Marker == "fig")
				{
					if (skipFigReference)
						continue;
					string figReference = tokens[i].GetAttribute(AttributeName.Reference);
					if (string.IsNullOrEmpty(figReference))
					{
						handleError(state.VerseRef, offset, figReference,
							"#" + NetLoc.Localizer.Str("CrossReferencesManager_9", "Unable to check reference in invalid figure"),
							MessageId.Ref_FigureInvalid);
						continue;
					}
					reference = figReference;
					// Assumes a token follows \fig; the offset then moves past the figure caption
					// text before the attribute string.
					if (tokens[i + 1].Type == UsfmTokenType.Text)
						offset += tokens[i + 1].Text.Length;
					string attributes = tokens[i].ToAttributeString();
					// Moves the offset to just after ref=" inside the attribute string: the 4
					// characters of ref= plus the opening quote give + 5.
					offset += attributes.IndexOf("ref=", StringComparison.Ordinal) + 5;
				}

				parseParallelRef(offset, reference, tokens[i].Marker);
			}
		}

		/// <summary>
		/// Writes the cross references to the given file (a backup of any existing file is made).
		/// </summary>
		public void Save(string fileName)
		{
			// With no cross references the user is warned and no file or backup is written.
			if (crossReferences.Count == 0)
			{
				PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_10", "Unable to create cross reference file.\nThe project {0} contains no valid cross references."),
					scrText.Name),
					NetLoc.Localizer.Str("CrossReferencesManager_11", "Paratext"), AlertButtons.Ok, AlertLevel.Warning);
				return;
			}

			BackupFileUtils.WriteFileCreatingBackup(fileName, file =>
			{
				using (StreamWriter sw = new StreamWriter(file))
				{
					sw.WriteLine("Model={0}", scrText.Name);
					sw.WriteLine("Versification={0}", scrText.Settings.Versification.Name);
					// Records the largest number of parts in any cross reference, so a later Read
					// can check it against the project's verse segments.
					sw.WriteLine("VerseSegmentCount={0}", crossReferences.Max(cr => cr.Parts.Count));
					// Empty cross references are left out of the file, but they still count toward
					// VerseSegmentCount above.
					foreach (CrossReference crossReference in crossReferences.Where(cr => cr.NonEmpty()))
						sw.WriteLine(crossReference);
				}
			}, null);
		}

		/// <summary>
		/// Restricts the targets of all cross references to the given parts of the canon.
		/// </summary>
		public void FilterByScope(bool includeOT, bool includeNT, bool includeDC)
		{
			foreach (CrossReference crossReference in crossReferences)
				crossReference.FilterByScope(includeOT, includeNT, includeDC);
		}

		private static VerseRef GetNextVerseRef(List<UsfmToken> tokens, int startIndex, ScrParserState state, bool preserveWhitespace)
		{
			return ScrParserState.GetVerseAfterSection(state.CloneWithParser(), tokens, startIndex + 1, preserveWhitespace);
		}

		/// <summary>
		/// This method extracts the local cross references out of each book in one source text.
		/// </summary>
		/// <returns>a list of cross reference objects</returns>
		private static List<CrossReference> GetXrefs(ScrText scrText, out List<VerseListItem> errors)
		{
			var errorList = new List<VerseListItem>();
			var crs = new CrossReferenceScanner(scrText);
			var xrefs = new List<CrossReference>();

			using (var progress = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count))
			{
				foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
				{
					var tokens = scrText.Parser.GetUsfmTokens(bookNum);
					ParseProjectXRefs(scrText, bookNum, crs, false, tokens, false, (refOffset, xref, marker, standAloneXt, inFootnote, inSidebar) =>
					{
						// we're currently only interested in local cross references
						if (standAloneXt || inFootnote)
							return;
						ReferenceError error;
						var crossReference = crs.GetXrefFromUsfm(xref, crs.CurrentRef, out error);
						// Unparseable references go into the error list with an offset inside the
						// verse, and only successful ones are kept.
						if (error != null)
							errorList.Add(new VerseListItem(new ScriptureSelection(crs.CurrentRef, error.ErrorText, refOffset + error.Offset), error.ErrorMessage, VerseListItemType.XRef));
						else
							xrefs.Add(crossReference);
					});
					progress.Incr();
				}
			}
			errors = errorList;
			return xrefs;
		}

		private static bool IsTokenScannerCaresAbout(UsfmToken token, ScrParserState state, bool sbtContentOnly)
		{
			if (sbtContentOnly && !state.InStudyBibleContent) // only in study bible text
				return false;
			if (token.Type == UsfmTokenType.Note)
			{
				var noteMarker = state.NoteTag;
				// A leading '+' on a nested note marker is dropped before it is compared.
				string mkr = noteMarker.Marker.StartsWith('+') ? noteMarker.Marker.Substring(1) : noteMarker.Marker;
				if (mkr == "x" || mkr == "ex")
				{
					return true;
				}
			}
			if (token.Marker == null)
				return false;
			string marker = token.NestlessMarker;
			return marker == "xt" || marker == "fr";
		}

		/// <summary>
		/// Determines whether the token belongs in the text of a cross reference; the
		/// cross reference note markers (x, ex) themselves are left out.
		/// </summary>
		private static bool IncludeTokenInReference(UsfmToken token)
		{
			string marker = token.NestlessMarker;
			return marker != "x" && marker != "x*" && marker != "ex" && marker != "ex*";
		}

		private static bool TokenIsEndOfReference(UsfmToken token, ScrParserState state)
		{
			string marker = token.NestlessMarker;
			// A reference ends at verse text, at a closing x* or ex*, or once no note is open.
			return state.IsVerseText || marker == "x*" || marker == "ex*" || state.NoteTag == null;
		}

		/// <summary>
		/// Fills in verses internally according to the supplied file (primarily used by SC to
		/// get going quickly).
		/// </summary>
		private void Read(TextReader sr)
		{
			string model = null;
			ScrVers sourceVers = null;
			int segmentCount = -1;

			string line;
			bool sawFirstReference = false;
			while ((line = sr.ReadLine()) != null)
			{
				// Any line containing '=' is treated as a setting, so reference lines must never
				// contain '='.
				int posOfFirstEquals = line.IndexOf('=');
				if (posOfFirstEquals >= 0)
				{
					HandleSettingsLine(line, posOfFirstEquals, ref sourceVers, ref segmentCount, ref model);
				}
				else
				{
					// Versification and VerseSegmentCount must both come before the first
					// reference line; settings lines after that are still accepted.
					if (!sawFirstReference)
					{
						if (sourceVers == null || segmentCount == -1)
							throw new InvalidXRefFileException(NetLoc.Localizer.Str("CrossReferencesManager_12", "Missing Versification or VerseSegmentCount settings"));
						sawFirstReference = true;
					}

					if (!string.IsNullOrEmpty(line))
					{
						try
						{
							crossReferences.Add(ProcessCrossReference(line, sourceVers));
						}
						catch (Exception e)
						{
							throw new InvalidXRefFileException(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_13", "Invalid cross reference definition:\n{0}"), line), e);
						}
					}
				}
			}

			// Catches a file that has no reference lines and never named a versification.
			if (sourceVers == null)
				throw new InvalidXRefFileException(NetLoc.Localizer.Str("CrossReferencesManager_14", "Cross reference file is not valid."));
		}

		private void HandleSettingsLine(string line, int settingCharIndex, ref ScrVers sourceVers, ref int segmentCount, ref string modelName)
		{
			// A setting with nothing after '=' is rejected.
			if (settingCharIndex == line.Length - 1)
				throw new InvalidXRefFileException(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_15", "Invalid setting format: {0}"), line));
			string setting = line.Substring(0, settingCharIndex).Trim();
			string value = line.Substring(settingCharIndex + 1).Trim();
			if (setting.Equals("Versification", StringComparison.OrdinalIgnoreCase))
			{
				sourceVers = new ScrVers(value);
				if (!sourceVers.IsPresent)
					throw new InvalidXRefFileException(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_16", "The source versification ({0}) does not exist."), value));
			}
			else if (setting.Equals("VerseSegmentCount", StringComparison.OrdinalIgnoreCase))
			{
				if (!Int32.TryParse(value, out segmentCount))
					throw new InvalidXRefFileException(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_17", "Unable to get count of verse segments ({0})"), value));
				// Check here because it's too late in Paratext to show errors by the time SC is inserting xrefs.
				// We can't just fix this up - don't want to override the project's verse segments on a condition like this.
				if (segmentCount > 1 && segmentCount > scrText.Language.VerseSegmentList.Length)
				{
					throw new
						InvalidXRefFileException(string.Format(NetLoc.Localizer.Str("CrossReferencesManager_18", "Before you can insert cross references like \"MAT 1.6b\" you must specify at least {0} verse segments for the {1} language. You can define these in the \"Verse segment characters\" field under the \"Other Characters\" tab of the \"Project settings > Language settings\" dialog.\r\n\r\nThen browse to find the .xrf file."),
							segmentCount,
							scrText.DisplayLanguageName));
				}
			}
			else if (setting.Equals("Copyright", StringComparison.OrdinalIgnoreCase))
			{
				copyrightInfo = value;
			}
			else if (setting.Equals("Model", StringComparison.OrdinalIgnoreCase))
			{
				modelName = value;
			}
		}

		private CrossReference ProcessCrossReference(string line, ScrVers sourceVers)
		{
			// CAT 1 2 {CAT 3 5 {CAT 8 6}}
			line = line.Trim();
			var xrefParts = new List<XRefPart>();
			int i = line.IndexOf(' ');
			// The origin reference before the first space must be at least minRefLength (7)
			// characters long, e.g. "GEN.1.1"; a missing space gives -1 and fails the same check.
			if (i < minRefLength)
				throw new Exception("Space (' ') not found or reference not long enough");
			ScrVers destVers = scrText.Settings.Versification;
			// The file writes references with dots, e.g. GEN.1.1, and VerseRef parsing expects
			// spaces, giving "GEN 1 1".
			string originVerse = line.Substring(0, i).Replace('.', ' ');
			VerseRef start = new VerseRef(originVerse, sourceVers);
			start.ChangeVersification(destVers);
			// Each {...} group after the origin becomes one XRefPart with the same start; i moves
			// past each closing brace to reach the next group.
			while (i < line.Length)
			{
				int indexOfTargetStart = line.IndexOf(startTargetChar, i);
				int indexOfTargetEnd = line.IndexOf(endTargetChar, i);
				if (indexOfTargetStart == -1 || indexOfTargetEnd == -1)
					throw new Exception("Unable to find associated target references");
				var targets = new List<VerseRange>();
				// range may need to be translated in conversion.
				foreach (string target in line.Substring(indexOfTargetStart + 1, indexOfTargetEnd - indexOfTargetStart - 1).Split(' '))
				{
					if (!target.Contains("--"))
					{
						VerseRef targetVerse = new VerseRef(target.Replace('.', ' '), sourceVers);
						VerseRef translatedTarget;
						// A target that maps cleanly to the project versification is kept as a
						// single verse range; otherwise it is split into its individual verses and
						// converted piece by piece.
						if (destVers.ChangeVersificationWithRanges(targetVerse, out translatedTarget))
							targets.Add(new VerseRange(translatedTarget, translatedTarget));
						else
						{
							targetVerse = new VerseRef(target.Replace('.', ' '), sourceVers);
							var lastRef = new VerseRef();
							foreach (VerseRef reference in targetVerse.AllVerses(true, new string[0], VerseRef.verseSequenceIndicators))
							{
								if (reference.HasMultiple)
								{
									// this would be a range, so we need to know if both ends of
									// the range are within the source verse's chapter.
									VerseRef[] twoEnds = reference.AllVerses(true).ToArray();
									twoEnds[0].ChangeVersification(destVers);
									twoEnds[1].ChangeVersification(destVers);
									// A range that stays within one chapter after conversion is
									// folded into the pending reference as "v1-v2"; a range that
									// crosses chapters closes the pending reference and is added
									// as a true start–end range.
									if (twoEnds[0].ChapterNum == twoEnds[1].ChapterNum)
									{
										if (lastRef.IsDefault)
										{
											lastRef = reference;
										}
										else
										{
											lastRef.Verse += "," + twoEnds[0].Verse + "-" + twoEnds[1].Verse;
										}
									}
									else
									{
										// the range spans the chapter, so we should close this reference out, and append as a range.
										if (!lastRef.IsDefault)
										{
											targets.Add(new VerseRange(lastRef, lastRef));
											lastRef = new VerseRef();
										}
										targets.Add(new VerseRange(twoEnds[0], twoEnds[1]));
									}
									continue;
								}
								// this is a single verse ref, not a range.
								reference.ChangeVersification(destVers);
								if (lastRef.IsDefault)
								{
									lastRef = reference;
								}
								else if (lastRef.ChapterNum == reference.ChapterNum)
								{
									// Single verses in the same chapter are merged into a list,
									// e.g. 3 then 5 give "3,5"; a change of chapter flushes the
									// pending reference.
									lastRef.Verse += "," + reference.Verse;
								}
								else
								{
									targets.Add(new VerseRange(lastRef, lastRef));
									lastRef = reference;
								}
							}
							// if the last segment in the collection added to a ref, we need to add that reference too
							if (!lastRef.IsDefault)
								targets.Add(new VerseRange(lastRef, lastRef));
						}
					}
					else
					{
						// this is a range
						string[] verses = target.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
						VerseRef rangeStart = new VerseRef(verses[0].Replace('.', ' '), sourceVers);
						VerseRef end = new VerseRef(verses[1].Replace('.', ' '), sourceVers);
						rangeStart.ChangeVersification(destVers);
						end.ChangeVersification(destVers);
						// within one chapter the start carries the verse bridge, as a range in a list does above (written alone)
						if (rangeStart.BookNum == end.BookNum && rangeStart.ChapterNum == end.ChapterNum)
							rangeStart.Verse += "-" + end.Verse;
						targets.Add(new VerseRange(rangeStart, end));
					}
				}
				xrefParts.Add(new XRefPart(start, targets));
				i = indexOfTargetEnd + 1;
			}
			return new CrossReference(xrefParts);
		}

		#region Helper Classes
		private sealed class XRefInserter
		{
			private readonly ScrText scrText;
			private readonly string[] verseSegments;
			private readonly bool deleteAllExistingXRefs;
			private readonly bool removeMissingTargetsFromXRefs;
			private readonly ProjectReferences projectVerses;
			private readonly Dictionary<int, List<CrossReference>> verseToXRefs;
			private readonly Dictionary<string, List<CrossReference>> verseSegsToXRefs;
			private readonly HashSet<CrossReference> insertedXRefs = new HashSet<CrossReference>();

			public XRefInserter(ScrText scrText, IEnumerable<CrossReference> crossReferences, bool deleteAllExistingXRefs, bool removeMissingTargetsFromXRefs)
			{
				this.scrText = scrText;
				this.deleteAllExistingXRefs = deleteAllExistingXRefs;
				this.removeMissingTargetsFromXRefs = removeMissingTargetsFromXRefs;
				verseSegments = scrText.Language.VerseSegmentList;
				projectVerses = new ProjectReferences(scrText);
				verseToXRefs = new Dictionary<int, List<CrossReference>>();
				verseSegsToXRefs = new Dictionary<string, List<CrossReference>>();
				foreach (var crossReference in crossReferences)
				{
					IEnumerable<VerseRef> originRefs;
					// The project setting decides which verses of a ranged origin receive the
					// cross reference: only the first (first or none), only the last, or every
					// verse in the range.
					switch (scrText.Settings.OriginRangeSetting)
					{
						case ProjectSettingsAccess.OriginRangeOption.FirstVerseRefInRange:
						case ProjectSettingsAccess.OriginRangeOption.None:
							// Only the origin of the first part is used to place the whole cross
							// reference.
							originRefs = new[] { crossReference.Parts[0].Origin.AllVerses(false).First() };
							break;
						case ProjectSettingsAccess.OriginRangeOption.LastVerseRefInRange:
							originRefs = new[] { crossReference.Parts[0].Origin.AllVerses(false).Last() };
							break;
						default:
							originRefs = crossReference.Parts[0].Origin.AllVerses(false);
							break;
					}
					foreach (VerseRef vref in originRefs)
					{
						List<CrossReference> refList;
						// Every origin verse is keyed with its segment so that an exact match on a
						// segment is found first.
						if (!verseSegsToXRefs.TryGetValue(vref.BBBCCCVVVS, out refList))
							verseSegsToXRefs[vref.BBBCCCVVVS] = refList = new List<CrossReference>();
						refList.Add(crossReference);
						// If this segment does not exist in the project, the reference is also
						// keyed by the bare verse so that it still attaches to that verse.
						if (!projectVerses.VerseExists(vref))
						{
							// if this verse segment doesn't exist, but some other verse segment of this verse does,
							// don't add a duplicate reference
							if (!verseToXRefs.TryGetValue(vref.BBBCCCVVV, out refList))
								verseToXRefs[vref.BBBCCCVVV] = refList = new List<CrossReference>();
							refList.Add(crossReference);
						}
					}
				}
			}

			public void InsertXRefs(string xoPunctuation)
			{
				// A read-only project, or a lock that cannot be obtained, makes insertion silently
				// do nothing.
				if (!scrText.Writable())
					return;
				// CT-3591 lock the whole shebang - slower, but this is still fast overall and prevents bad state from external changes
				var writeLock = scrText.ObtainLock();
				if (writeLock == null)
					return;
				// Notifications are suspended until every book is written; the finally block
				// always resumes them and releases the lock.
				scrText.SuspendNotifications();
				try
				{
					var taskDesc = deleteAllExistingXRefs ?
						NetLoc.Localizer.Str("CrossReferencesManager_19", "Updating cross references...") :
						NetLoc.Localizer.Str("CrossReferencesManager_20", "Inserting cross references...");
					using (var progress = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count, taskDesc))
					{
						foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
						{
							// Books the user cannot edit are skipped, and the progress bar does
							// not advance for them.
							if (scrText.Permissions.CanEdit(bookNum, 0, null, PermissionSet.Auto))
							{
								InsertXRefsInBook(bookNum, xoPunctuation, writeLock);
								progress.Incr();
							}
						}
					}
				}
				finally
				{
					scrText.ResumeNotifications();
					writeLock.ReleaseAndNotify();
				}
			}

			private void InsertXRefsInBook(int bookNum, string xoPunctuation, WriteLock writeLock)
			{
				var tokens = scrText.Parser.GetUsfmTokens(bookNum);
				VerseRef vref = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
				UsfmParserState state = new UsfmParserState(scrText, vref);
				UsfmParser parser = new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), tokens, state, null, false);

				var newBookText = new StringBuilder();
				bool inOldXRef = false;
				while (parser.ProcessToken())
				{
					if (deleteAllExistingXRefs)
					{
						var noteTag = parser.State.NoteTag;
						// A note stays being skipped while its tag is \x, or while inOldXRef is
						// already set and the current note marker may occur under \x; the closing
						// x* is skipped once the note tag has been cleared.
						inOldXRef = noteTag == null && parser.Token.Marker == "x*" ||
								noteTag != null && (noteTag.Marker == "x" || inOldXRef && noteTag.OccursUnder.IndexOf('x') >= 0);
						if (inOldXRef)
							continue;
					}

					// Every kept token is written back out as USFM, and new cross references are
					// appended right after each verse marker.
					newBookText.Append(parser.Token.ToUsfm(true, true));

					if (parser.Token.Type == UsfmTokenType.Verse)
						newBookText.Append(GetXRefUsfmForVerse(xoPunctuation, state.VerseRef));
				}

				// The whole book is rewritten in one PutText call under the lock already held by
				// InsertXRefs.
				scrText.PutText(vref.BookNum, 0, true, newBookText.ToString(), writeLock);
			}

			private string GetXRefUsfmForVerse(string xoPunctuation, VerseRef verse)
			{
				StringBuilder sb = new StringBuilder();
				// A verse bridge such as 3-4 gets the cross references of every verse it covers.
				foreach (VerseRef vref in verse.AllVerses(false))
				{
					var xrefsForVerse = GetXRefsForVerse(vref);
					if (xrefsForVerse == null)
						continue;
					foreach (CrossReference xRef in xrefsForVerse)
					{
						// A cross reference keyed to several origin verses is written only once,
						// at the first verse that reaches it.
						if (insertedXRefs.Contains(xRef))
							continue;
						var xrefContents = xRef.ToUsfm(verse, scrText, xoPunctuation, verseSegments, removeMissingTargetsFromXRefs ? projectVerses : null);
						// ToUsfm can yield nothing, for example when removing missing targets
						// leaves none; in that case no empty \x note is emitted.
						if (string.IsNullOrEmpty(xrefContents))
							continue;
						sb.Append("\\x - ");
						sb.Append(xrefContents);
						sb.Append("\\x*");
						insertedXRefs.Add(xRef);// we don't want to insert this multiple times, but we may want to on another verse
					}
				}
				return sb.ToString();
			}

			private IEnumerable<CrossReference> GetXRefsForVerse(VerseRef vRef)
			{
				List<CrossReference> refs;
				// The exact verse segment is looked up first, then the whole verse.
				if (verseSegsToXRefs.TryGetValue(vRef.BBBCCCVVVS, out refs))
					return refs;
				if (verseToXRefs.TryGetValue(vRef.BBBCCCVVV, out refs)) // This will pickup any verse with verse segments that might not exist in the project, so long as the whole verse (not segments)
					return refs;
				return null;
			}
		}
		#endregion
	}
}
