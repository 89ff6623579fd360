using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Files;
using PtxUtils.Progress;
using SIL.Scripture;
using ScrVers = SIL.Scripture.ScrVers;
using VerseRef = SIL.Scripture.VerseRef;

namespace Paratext.Checking.Reference
{
	/// <summary>
	/// This class stores a list of cross references, and has the ability to load and save these lists from
	/// or to cross reference files and also insert cross references into a Paratext project
	/// </summary>
	public class CrossReferencesManager : ICrossReferencesManager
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
		/// Creates a new empty cross reference manager.
		/// </summary>
		protected CrossReferencesManager(ScrText destText)
		{
			scrText = destText;
			crossReferences = new List<CrossReference>();
		}

		/// <summary>
		/// Creates a new CrossReferences manager with the given scrText and list of cross references.
		/// </summary>
		private CrossReferencesManager(ScrText scrText, List<CrossReference> crossReferences)
		{
			this.scrText = scrText;
			this.crossReferences = crossReferences;
		}

		#region Public properties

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
		/// Returns the path to the cross reference folder
		/// </summary>
		/// <returns>path of the cross reference folder</returns>
		public string GetCrossReferenceFolderName()
		{
			return crossReferenceFolderName;
		}

		/// <summary>
		/// Parses a project's USFM files and creates a CrossReferencesManager from the cross references
		/// found
		/// </summary>
		/// <param name="scrText">ScrText of the project from which to obtain the cross references</param>
		/// <returns>CrossReferences object containing the cross references of the given project</returns>
		public static CrossReferencesManager Get(ScrText scrText, out List<VerseListItem> errors)
		{
			if (!scrText.Settings.ReferenceSettingsHaveBeenReviewed)
			{
				Alert.Show(string.Format(Localizer.Str("Before you can extract cross references from {0}, you must first enter or " +
												"verify the punctuation, abbreviations, and short names using the Project > Project settings > " +
												"Scripture reference settings dialog. If this project is shared, only an administrator can do this."),
					scrText.Name),
					Localizer.Str("Paratext"), level: AlertLevel.Warning);
				errors = null;
				return null;
			}

			List<CrossReference> xrefs = GetXrefs(scrText, out errors);
			return new CrossReferencesManager(scrText, xrefs);
		}

		/// <summary>
		/// Creates a CrossReferencesManager object from the cross reference file given
		/// </summary>
		/// <param name="destText">ScrText of the project to which to insert the cross references</param>
		/// <param name="fileName">name of the cross reference file</param>
		/// <returns>CrossReferences object containing all the cross references in the file</returns>
		public static CrossReferencesManager Get(ScrText destText, string fileName)
		{
			if (!destText.Settings.ReferenceSettingsHaveBeenReviewed)
			{
				Alert.Show(string.Format(Localizer.Str("Before you can insert cross references in {0}, you must first enter or " +
					"verify the punctuation, abbreviations, and short names using the Project > Project settings > Scripture " +
					"reference settings dialog. If this project is shared, only an administrator can do this."), destText.Name),
					Localizer.Str("Paratext"), level: AlertLevel.Warning);
				return null;
			}

			var manager = new CrossReferencesManager(destText);

			using (StreamReader sr = new StreamReader(fileName))
				manager.Read(sr);

			return manager;
		}

		/// <summary>
		/// This method verifies that the project is ready to export cross reference definitions
		/// because:
		///  * The user has edit access to all of the books in the settings
		///  * There are no missing books in the associated versification
		///  * There are no missing book names (including blank book names) for the project's XV target
		/// Throws a MissingReferenceSettingsException if validation fails
		/// </summary>
		public void ValidateSettings()
		{
			// Any selected book the user cannot edit fails validation, although insertion itself
			// would only skip such books.
			if (scrText.Settings.BooksPresentSet.SelectedBookNumbers.Any(b => !scrText.Permissions.CanEdit(b)))
			{
				throw new MissingReferenceSettingsException(
					Localizer.Str("You are missing permissions to edit books in the project"));
			}

			HashSet<string> missingBookNames = new HashSet<string>();
			foreach (CrossReference cr in crossReferences)
				missingBookNames.UnionWith(cr.GetMissingBookNames(scrText));

			if (missingBookNames.Count > 0)
			{
				string msg;
				if (scrText.Settings.XtSource == BookNameSource.LONG)
				{
					msg = Localizer.Str(
						"The long names for the following books are not set:\n{0}\r\n\r\n" +
						"You can define these under the \"Book Names\" tab of the Project > Project settings > Scripture reference " +
						"settings dialog.");

				}
				else if (scrText.Settings.XtSource == BookNameSource.SHORT)
				{
					msg = Localizer.Str(
						"The short names for the following books are not set:\n{0}\r\n\r\n" +
						"You can define these under the \"Book Names\" tab of the Project > Project settings > Scripture reference " +
						"settings dialog.");
				}
				else
				{
					msg = Localizer.Str(
						"The abbreviations for the following books are not set:\n{0}\r\n\r\n" +
						"You can define these under the \"Book Names\" tab of the Project > Project settings > Scripture reference " +
						"settings dialog.");
				}

				throw new MissingReferenceSettingsException(string.Format(msg, string.Join(", ",
					missingBookNames.OrderBy(b => Canon.BookIdToNumber(b)))));
			}
		}

		/// <summary>
		/// Inserts a list of cross references into the project
		/// </summary>
		/// <param name="deleteAllExistingXRefs">Should all existing cross references in the destination project be deleted?</param>
		/// <param name="removeMissingTargetsFromXRefs">Should verses without text be omitted from cross references?</param>
		public void InsertCrossReferences(bool deleteAllExistingXRefs, bool removeMissingTargetsFromXRefs)
		{
			XRefInserter inserter = new XRefInserter(scrText, crossReferences, deleteAllExistingXRefs, removeMissingTargetsFromXRefs);
			inserter.InsertXRefs(xoPunctuation);
		}
		
		/// <summary>
		/// Parses tokens for project cross reference data.
		/// </summary>
		/// <param name="scrText">The ScrText.</param>
		/// <param name="bookNum">The book number.</param>
		/// <param name="crs">The CrossReferenceScanner.</param>
		/// <param name="tokens">The tokens.</param>
		/// <param name="tokensPreserveWhitespace">if set to <c>true</c> indicates that <paramref name="tokens"/> contains whitespace.</param>
		/// <param name="parseXRef">Cross reference parser.</param>
		public static void ParseProjectXRefs(
			ScrText scrText,
			int bookNum,
			CrossReferenceScanner crs,
			List<UsfmToken> tokens,
			bool tokensPreserveWhitespace,
			Action<int, string, string, bool, bool, bool> parseXRef)
		{
			VerseRef currentRef = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			ScrParserState state = new ScrParserState(scrText, currentRef);

			bool inSidebar = false;
			for (int iToken = 0; iToken < tokens.Count; iToken++)
			{
				state.UpdateState(tokens, iToken, tokensPreserveWhitespace);

				// Only parse for xrefs that we care about
				if (!IsTokenScannerCaresAbout(tokens[iToken], state))
					continue;

				inSidebar = state.Stack.Any(x => x.Marker == "esb");

				// Inside auxiliary paragraphs such as section headings, the current verse is the
				// one before the heading, so the reference is credited to the next verse after the
				// section instead.
				crs.CurrentRef = (state.ParaTag == null || state.ParaTag.TextType !=
					ScrTextType.scAuxiliary) ? state.VerseRef :
					GetNextVerseRef(tokens, iToken, state, tokensPreserveWhitespace);

				var refData = new StringBuilder();
				if (tokens[iToken].HasData)
					refData.Append(tokens[iToken].Data).Append(" ");

				// The position points just past "\marker ", e.g. "\xt " with marker "xt" adds 4 to
				// the verse offset.
				var refOffset = tokens[iToken].Marker.Length + 2; // 2 is for the \ and the space after the marker
				int iPosition = state.VerseOffset + refOffset;

				bool standAloneXt = false;
				bool inFootnote = false;
				var marker = tokens[iToken].NestlessMarker;
				if ((marker == "xt") || (marker == "fr"))
				{
					// the first operation is common to standalone and footnote <xt>
					if (iToken + 1 < tokens.Count)
					{
						// For \xt and \fr only the next token is taken as the reference text; such
						// references are reported to the callback but never gathered by GetXrefs.
						refData.Append(tokens[iToken + 1]);
					}
					inFootnote = (marker == "fr");
					standAloneXt = (marker == "xt");
					// we want to see if the standalone <xt> contains a link-href that we should keep
					// no need to check inFootnote, only standalone <xt> will ever have an attribute
					if (standAloneXt && ((iToken + 2) < tokens.Count) && tokens[iToken + 2].HasAttributes)
					{
						// Only the first attribute is checked, so a link-href in any other
						// position is not included.
						if (tokens[iToken + 2].Attributes[0].Name.ToString().Equals("link-href"))
							refData.Append(tokens[iToken + 2].ToUsfm(false, !tokensPreserveWhitespace));
					}
				}
				else
				{
					// Moves to the first token after the note start and collects the note body
					// until its end marker or verse text. The final decrement leaves iToken on the
					// ending token, so the outer loop's increment processes that token next rather
					// than skipping it.
					iToken++;
					for (; iToken < tokens.Count && !TokenIsEndOfReference(tokens[iToken], state); iToken++)
					{
						// Whitespace is never preserved here, even when the caller passes true.
						state.UpdateState(tokens, iToken, false);
						if (IncludeTokenInReference(tokens[iToken]))
							refData.Append(tokens[iToken].ToUsfm(false, !tokensPreserveWhitespace));
					}
					iToken--;
				}

				parseXRef(iPosition, refData.ToString().Trim(), marker, standAloneXt, inFootnote, inSidebar);
			}
		}
		
		/// <summary>
		/// Parses tokens for project parallel passage reference data.
		/// </summary>
		/// <param name="scrText">The ScrText.</param>
		/// <param name="bookNum">The book number.</param>
		/// <param name="pprs">The reference scanner.</param>
		/// <param name="tokens">The tokens.</param>
		/// <param name="tokensPreserveWhitespace">if set to <c>true</c> indicates that <paramref name="tokens"/> contains whitespace.</param>
		/// <param name="parseParallelRef">Parallel passage reference parser.</param>
		/// <param name="handleError">Error handler.</param>
		/// <param name="skipFigReference">if set to <c>true</c> then skip checking figures.</param>
		public static void ParseProjectParallelRefs(
			ScrText scrText,
			int bookNum,
			ParallelPassageReferenceScanner pprs,
			List<UsfmToken> tokens,
			bool tokensPreserveWhitespace,
			Action<int, string, string> parseParallelRef,
			Action<VerseRef, int, string, string, Enum<MessageId>> handleError,
			bool skipFigReference = false)
		{
			var state = new ScrParserState(scrText, new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));

			for (int iToken = 0; iToken < tokens.Count; iToken++)
			{
				state.UpdateState(tokens, iToken, tokensPreserveWhitespace);

				if (!ParallelPassageReferenceScanner.IsMarkerScannerCaresAbout(tokens[iToken].Marker))
					continue;

				pprs.CurrentRef = state.VerseRef;

				int markerLength = tokens[iToken].Marker.Length;
				int offset = state.VerseOffset + markerLength + 2; // 2 is for the \ and the space after the marker
				// The text is taken only when the next token carries no marker, that is, plain
				// text; otherwise it is empty.
				string data = iToken + 1 >= tokens.Count || !string.IsNullOrEmpty(tokens[iToken + 1].Marker) ? string.Empty : tokens[iToken + 1].ToString().TrimEnd();

				if (tokens[iToken].Marker == "fig")
				{
					if (skipFigReference)
						continue;

					string reference = tokens[iToken].GetAttribute(AttributeName.Reference);
					if (string.IsNullOrEmpty(reference))
					{
						handleError(state.VerseRef, offset, reference, "#" + Localizer.Str("Unable to check reference in invalid figure"), MessageId.Ref_FigureInvalid);
						continue;
					}

					// For figures, the offset is moved onto the reference attribute, after the
					// caption text and the attribute offset, plus 1 for the backslash.
					offset += data.Length + tokens[iToken].GetAttributeOffset(AttributeName.Reference) + 1;  // + 1 to include the \
					data = reference;
				}

				parseParallelRef(offset, data, tokens[iToken].Marker);
			}
		}

		/// <summary>
		/// Saves the cross references to the file specified.
		/// </summary>
		public void Save(string fileName)
		{
			if (crossReferences.Count == 0)
			{
				Alert.Show(string.Format(Localizer.Str("Unable to create cross reference file.\nThe project {0} contains no valid cross references."),
					scrText.Name), Localizer.Str("Paratext"), level: AlertLevel.Information);
				return;
			}
			
			BackupFileUtils.WriteFileCreatingBackup(fileName, file =>
			{
				using (var sw = new StreamWriter(file))
				{
					sw.WriteLine("Model={0}", scrText.Name);
					sw.WriteLine("Versification={0}", scrText.Settings.Versification.Name);
					// The header records the largest number of parts in any cross reference,
					// including empty ones, although empty ones are not written below.
					sw.WriteLine("VerseSegmentCount={0}", crossReferences.Max(cr => cr.Parts.Count));
					foreach (CrossReference cr in crossReferences.Where(cr => cr.NonEmpty()))
						sw.WriteLine(cr);
				}
			});
		}

		/// <summary>
		/// Retains only cross references that match the specified books in scope.
		/// Excludes cross references where none of the targets match the specified books in scope.
		/// </summary>
		public void FilterByScope(bool includeOT, bool includeNT, bool includeDC)
		{
			foreach (var crossReference in crossReferences)
				crossReference.FilterByScope(includeOT, includeNT, includeDC);
		}

		private static VerseRef GetNextVerseRef(List<UsfmToken> tokens, int startIndex, ScrParserState state, bool preserveWhitespace)
		{
			ScrParserState tempState = state.CloneWithParser();
			return ScrParserState.GetVerseAfterSection(tempState, tokens, startIndex + 1, preserveWhitespace);
		}

		/// <summary>
		/// Returns all cross references that occur in the current project associated
		/// with this manager.
		/// </summary>
		private static List<CrossReference> GetXrefs(ScrText scrText, out List<VerseListItem> errors)
		{
			var errorList = new List<VerseListItem>();
			var crs = new CrossReferenceScanner(scrText);
			var xrefs = new List<CrossReference>();
			using (IProgressSession progress = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count))
			{
				foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
				{
					var tokens = scrText.Parser.GetUsfmTokens(bookNum);
					ParseProjectXRefs(scrText, bookNum, crs, tokens,
						false,
						(refOffset, xref, marker, standAloneXt, inFootnote, inSidebar) =>
						{
							// Only \x and \ex note content is gathered. Standalone \xt and
							// footnote \fr references are skipped, and parse failures become error
							// list items rather than exceptions.
							if (!standAloneXt && !inFootnote)
							{
								var xref2 = crs.GetXrefFromUsfm(xref, crs.CurrentRef, out ReferenceError error);
								if (error != null)
								{
									errorList.Add(new VerseListItem(
										new ScriptureSelection(crs.CurrentRef, error.ErrorText, refOffset + error.Offset),
										error.ErrorMessage, VerseListItemType.MissingXRef));
								}
								else
								{
									xrefs.Add(xref2);
								}
							}
						});
					progress.Incr(1);
				}
			}

			errors = errorList;
			return xrefs;
		}

		private static bool IsTokenScannerCaresAbout(UsfmToken token, ScrParserState state)
		{
			if (token.Type == UsfmTokenType.Note)
			{
				ScrTag noteTag = state.NoteTag;
				// Nested note markers start with '+', e.g. "+x", and are compared without it.
				string nestlessMarker = noteTag.Marker.StartsWith('+') ? noteTag.Marker.Substring(1) : noteTag.Marker; // account for note style
				if (nestlessMarker == "x" || nestlessMarker == "ex")
					return true;
			}

			if (token.Marker == null)
				return false;

			string marker = token.NestlessMarker;
			return marker == "xt" || marker == "xt" || marker == "fr";
		}

		private static bool IncludeTokenInReference(UsfmToken token)
		{
			string marker = token.NestlessMarker;
			return marker != "x" && marker != "x*" && marker != "ex" && marker != "ex*";
		}

		private static bool TokenIsEndOfReference(UsfmToken token, ScrParserState state)
		{
			string marker = token.NestlessMarker;
			// A reference ends at its closing marker, when the parser leaves the note, or when
			// verse text resumes, so an unclosed note cannot swallow the rest of the book.
			return state.IsVerseText
				|| marker == "x*" || marker == "ex*"
				|| state.NoteTag == null;
		}

		/// <summary>
		/// Reads a cross reference file to create a list of cross references.
		/// </summary>
		/// <param name="sr">A TextReader for getting the data from the cross reference file.</param>
		private void Read(TextReader sr)
		{
			string modelName = null;
			ScrVers sourceVers = null;
			int segmentCount = -1;

			string line;
			bool settingsProcessed = false;

			while ((line = sr.ReadLine()) != null)
			{
				// Any line containing '=' is read as a setting, even after cross reference lines
				// have begun. Blank lines have no '=', so a blank line also triggers the settings
				// check below.
				int settingCharIndex = line.IndexOf('=');
				if (settingCharIndex >= 0)
					HandleSettingsLine(line, settingCharIndex, ref sourceVers, ref segmentCount, ref modelName);
				else
				{
					if (!settingsProcessed)
					{
						// Versification and VerseSegmentCount must both come before the first
						// non-setting line, because every reference is parsed in the source
						// versification.
						if (sourceVers == null || segmentCount == -1)
							throw new InvalidXRefFileException(Localizer.Str("Missing Versification or VerseSegmentCount settings"));
						settingsProcessed = true;
					}

					if (!string.IsNullOrEmpty(line))
					{
						try
						{
							crossReferences.Add(ProcessCrossReference(line, sourceVers));
						}
						catch (Exception e)
						{
							throw new InvalidXRefFileException(string.Format(Localizer.Str("Invalid cross reference definition:\n{0}"), line), e);
						}
					}
				}
			}

			// Covers a file with only settings lines or no lines at all, which never reaches the
			// check above.
			if (sourceVers == null)
				throw new InvalidXRefFileException(Localizer.Str("Cross reference file is not valid."));
		}

		private void HandleSettingsLine(string line, int settingCharIndex, ref ScrVers sourceVers, ref int segmentCount,
			ref string modelName)
		{
			// A key with nothing after '=' is rejected. The same line with trailing spaces gets
			// past this check and yields an empty setting.
			if (settingCharIndex == line.Length - 1)
				throw new InvalidXRefFileException(string.Format(Localizer.Str("Invalid setting format: {0}"), line));

			string key = line.Substring(0, settingCharIndex).Trim();
			string setting = line.Substring(settingCharIndex + 1).Trim();

			if (key.Equals("Versification", StringComparison.OrdinalIgnoreCase))
			{
				sourceVers = new ScrVers(setting);
				if (!sourceVers.IsPresent)
					throw new InvalidXRefFileException(string.Format(Localizer.Str("The source versification ({0}) does not exist."), setting));
			}
			else if (key.Equals("VerseSegmentCount", StringComparison.OrdinalIgnoreCase))
			{
				if (!int.TryParse(setting, out segmentCount))
					throw new InvalidXRefFileException(string.Format(Localizer.Str("Unable to get count of verse segments ({0})"), setting));

				// A count of 0 or 1 needs no segment letters. Above that, the language must define
				// at least that many, e.g. 2 needs one for "a" and one for "b".
				if (segmentCount > 1 && segmentCount > scrText.Language.VerseSegmentList.Length)
				{
					throw new InvalidXRefFileException(string.Format(Localizer.Str("Before you can insert cross references like " +
						"\"MAT 1.6b\" you must specify at least {0} verse segments for the {1} language. You can define these in " +
						"the \"Verse segment characters\" field under the \"Other Characters\" tab of the \"Project settings > " +
						"Language settings\" dialog.\r\n\r\nThen browse to find the .xrf file."),
						segmentCount, scrText.DisplayLanguageName));
				}
			}
			else if (key.Equals("Copyright", StringComparison.OrdinalIgnoreCase))
			{
				copyrightInfo = setting;
			}
			else if (key.Equals("Model", StringComparison.OrdinalIgnoreCase))
			{
				modelName = setting;
			}
		}

		private CrossReference ProcessCrossReference(string line, ScrVers sourceVers)
		{
			line = line.Trim();
			List<XRefPart> parts = new List<XRefPart>();

			// The origin is everything before the first space and must be at least 7 characters,
			// e.g. "GEN.1.1" is exactly 7; a shorter origin or a line with no space (index -1) is
			// rejected here.
			int curPos = line.IndexOf(' ');
			if (curPos < minRefLength)
				throw new Exception("Space (' ') not found or reference not long enough");

			ScrVers destVers = scrText.Settings.Versification;
			// File references use '.' between book, chapter and verse, e.g. "MAT.1.6b", and become
			// "MAT 1 6b" before parsing. The origin is then mapped into the project's
			// versification so it matches the project's verse numbers.
			var strOrigin = line.Substring(0, curPos).Replace('.', ' ');
			var origin = new VerseRef(strOrigin, sourceVers);
			origin.ChangeVersification(destVers);

			// Each pass consumes one "{...}" group, which becomes one XRefPart sharing the same
			// origin. Text after the last closing brace makes IndexOf return -1 and the whole line
			// is rejected.
			while (curPos < line.Length)
			{
				int startTarget = line.IndexOf(startTargetChar, curPos);
				int endTarget = line.IndexOf(endTargetChar, curPos);

				if (startTarget == -1 || endTarget == -1)
					throw new Exception("Unable to find associated target references");

				List<VerseRange> xrefs = new List<VerseRange>();

				// Targets inside braces are separated by single spaces; "--" marks an explicit
				// range whose two ends are mapped on their own, without merging or splitting.
				string strTargets = line.Substring(startTarget + 1, endTarget - startTarget - 1);
				var targets = strTargets.Split(' ');
				foreach (string strTarget in targets)
				{
					var target = strTarget;
					if (!target.Contains("--"))
					{
						var vref = new VerseRef(target.Replace('.', ' '), sourceVers);
						VerseRef mappedRef;
						// A true result means the mapped reference is used as a single-reference
						// range as it stands. Otherwise the target is taken apart verse by verse
						// so that pieces landing in different chapters after mapping are kept as
						// separate ranges.
						if (destVers.ChangeVersificationWithRanges(vref, out mappedRef))
						{
							// Verse didn't exist in to-versification (e.g. Ps 70:2)
							xrefs.Add(new VerseRange(mappedRef, mappedRef));
						}
						else
						{
							// The reference is built again from the text because
							// ChangeVersificationWithRanges may have altered vref.
							vref = new VerseRef(target.Replace('.', ' '), sourceVers);
							VerseRef prevRef = new VerseRef();
							// Verses that stay in one chapter after mapping are joined into one
							// comma-separated reference, e.g. 3, 5 and 7 become "3,5,7". A change
							// of chapter flushes the group collected so far and starts a new one.
							foreach (var currentVerse in vref.AllVerses(true, new string[0], VerseRef.verseSequenceIndicators))
							{
								if (!currentVerse.HasMultiple)
								{
									currentVerse.ChangeVersification(destVers);
									if (prevRef.IsDefault)
										prevRef = currentVerse;
									else
									{
										// Check to see the two are contiguous and in the same chapter
										if (prevRef.ChapterNum == currentVerse.ChapterNum)
											prevRef.Verse += "," + currentVerse.Verse;
										else
										{
											xrefs.Add(new VerseRange(prevRef, prevRef));
											prevRef = currentVerse;
										}
									}
								}
								else
								{
									// For a sub-range, its first and last verses are mapped
									// separately. If they end up in different chapters, the range
									// is emitted on its own and any group collected so far is
									// flushed before it, keeping the original order.
									var lastWouldBe = currentVerse.AllVerses(true).ToArray();
									lastWouldBe[0].ChangeVersification(destVers);
									lastWouldBe[1].ChangeVersification(destVers);
									if (lastWouldBe[0].ChapterNum == lastWouldBe[1].ChapterNum) // No spanning over chapters
									{
										if (prevRef.IsDefault)
											prevRef = currentVerse;
										else
											prevRef.Verse += "," + lastWouldBe[0].Verse + "-" + lastWouldBe[1].Verse;
									}
									else
									{
										if (!prevRef.IsDefault)
										{
											xrefs.Add(new VerseRange(prevRef, prevRef));
											prevRef = new VerseRef();
										}

										xrefs.Add(new VerseRange(lastWouldBe[0], lastWouldBe[1]));
									}
								}
							}

							// Flushes the last collected group, which the loop only writes out
							// when the chapter changes.
							if (!prevRef.IsDefault)
								xrefs.Add(new VerseRange(prevRef, prevRef));
						}
					}
					else
					{
						// The text before the first "--" is the start and the text after it is the
						// end; any further pieces are ignored.
						var rangeParts = target.Split(new [] { "--" }, StringSplitOptions.RemoveEmptyEntries);
						var begin = new VerseRef(rangeParts[0].Replace('.', ' '), sourceVers);
						var end = new VerseRef(rangeParts[1].Replace('.', ' '), sourceVers);
						begin.ChangeVersification(destVers);
						end.ChangeVersification(destVers);
						xrefs.Add(new VerseRange(begin, end));
					}
				}

				parts.Add(new XRefPart(origin, xrefs));

				curPos = endTarget + 1;
			}

			var crossReference = new CrossReference(parts);
			return crossReference;
		}

		private sealed class XRefInserter
		{
			private readonly ScrText scrText;
			private readonly string[] verseSegments;
			private readonly bool deleteAllExistingXRefs;
			private readonly bool removeMissingTargetsFromXRefs;
			private readonly ProjectReferences projectVerses;
			private readonly Dictionary<int, List<CrossReference>> verseToXRefs; // Organized by verse
			private readonly Dictionary<string, List<CrossReference>> verseSegsToXRefs; // Organized by verse segment
			private readonly HashSet<CrossReference> insertedXRefs = new HashSet<CrossReference>();

			public XRefInserter(ScrText scrText, IEnumerable<CrossReference> crossReferences,
				bool deleteAllExistingXRefs, bool removeMissingTargetsFromXRefs)
			{
				this.scrText = scrText;
				this.deleteAllExistingXRefs = deleteAllExistingXRefs;
				this.removeMissingTargetsFromXRefs = removeMissingTargetsFromXRefs;
				verseSegments = scrText.Language.VerseSegmentList;
				projectVerses = new ProjectReferences(scrText);
				verseToXRefs = new Dictionary<int, List<CrossReference>>();
				verseSegsToXRefs = new Dictionary<string, List<CrossReference>>();

				// Build a mapping of verseSeg references to xrefs and target verse references to xrefs.
				// The target verse references are used to find xrefs that might be inserted for verses
				// without any content (ie. no text or verse segments).
				foreach (CrossReference xref in crossReferences)
				{
					IEnumerable<VerseRef> vRefs;
					// The origin setting chooses which origin verses index a reference: the first,
					// the last, or by default every verse of the origin. This decides at which
					// verse the note is inserted.
					switch (scrText.Settings.OriginRangeSetting)
					{
						case OriginRangeOption.AbsoluteFirstVerse:
						case OriginRangeOption.FollowingRangeNumber:
							vRefs = new[] { xref.Parts[0].Origin.AllVerses().First() };
							break;
						case OriginRangeOption.AbsoluteLastVerse:
							vRefs = new[] { xref.Parts[0].Origin.AllVerses().Last() };
							break;
						default:
							vRefs = xref.Parts[0].Origin.AllVerses();
							break;
					}

					foreach (VerseRef vRef in vRefs)
					{
						List<CrossReference> xrefs;

						if (!verseSegsToXRefs.TryGetValue(vRef.BBBCCCVVVS, out xrefs))
							verseSegsToXRefs[vRef.BBBCCCVVVS] = xrefs = new List<CrossReference>();
						xrefs.Add(xref);

						// Origins the project has no verse for are also indexed by whole verse,
						// without the segment, so they can attach to an existing verse that spans
						// them, e.g. a combined verse 1-2.
						if (!projectVerses.VerseExists(vRef))
						{
							if (!verseToXRefs.TryGetValue(vRef.BBBCCCVVV, out xrefs))
								verseToXRefs[vRef.BBBCCCVVV] = xrefs = new List<CrossReference>();
							xrefs.Add(xref);
						}
					}
				}
			}

			public void InsertXRefs(string xoPunctuation)
			{
				// Without write access or a lock, insertion returns silently and changes nothing.
				if (!scrText.Writable())
					return;
				WriteLock writeLock = scrText.ObtainLock();
				if (writeLock == null)
					return;

				scrText.SuspendNotifications();
				try
				{
					string strProgressMessage = deleteAllExistingXRefs
						? Localizer.Str("Updating cross references...")
						: Localizer.Str("Inserting cross references...");
					using (IProgressSession progress = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count, strProgressMessage))
					{
						foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
						{
							// Books without edit permission are skipped and do not advance the
							// progress count.
							if (scrText.Permissions.CanEdit(bookNum))
							{
								InsertXRefsInBook(bookNum, xoPunctuation, writeLock);
								progress.Incr(1);
							}
						}
					}
				}
				finally
				{
					// Notifications resume and the lock is released even if a book fails partway,
					// so the project is not left locked.
					scrText.ResumeNotifications(false);
					writeLock.ReleaseAndNotify();
				}
			}

			private void InsertXRefsInBook(int bookNum, string xoPunctuation, WriteLock writeLock)
			{
				List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(bookNum);
				var vRef = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
				var state = new UsfmParserState(scrText, vRef);
				var parser = new UsfmParser(scrText.ScrStylesheet(bookNum), tokens, state);

				StringBuilder sbUSFM = new StringBuilder();
				bool oldXRefFound = false;
				while (parser.ProcessToken())
				{
					if (deleteAllExistingXRefs)
					{
						ScrTag noteTag = parser.State.NoteTag;
						
						// While deleting, every token from an \x note start through its \x* end is
						// dropped, including nested markers whose OccursUnder allows 'x' and that
						// follow an old note. The \x* token itself arrives with the note tag
						// already closed, which is why the null-tag case is checked.
						oldXRefFound = (noteTag == null && parser.Token.Marker == "x*")
						               || (noteTag != null && (noteTag.Marker == "x" || (oldXRefFound && noteTag.OccursUnder.IndexOf('x') >= 0)));

						if (oldXRefFound)
							continue;
					}

					sbUSFM.Append(parser.Token.ToUsfm());
					if (parser.Token.Type == UsfmTokenType.Verse)
						sbUSFM.Append(GetXRefUsfmForVerse(xoPunctuation, state.VerseRef));
				}

				// The whole book is rebuilt from tokens and written back in one call under the
				// lock taken by InsertXRefs.
				scrText.PutText(vRef.BookNum, 0, true, sbUSFM.ToString(), writeLock);
			}

			private string GetXRefUsfmForVerse(string xoPunctuation, VerseRef verse)
			{
				StringBuilder sb = new StringBuilder();
				foreach (VerseRef vRef in verse.AllVerses())
				{
					var crossReferences = GetXRefsForVerse(vRef);
					if (crossReferences == null) continue;
					foreach (CrossReference xref in crossReferences)
					{
						if (insertedXRefs.Contains(xref)) continue; // don't show duplicates
						var xrefUsfm = xref.ToUsfm(verse, scrText,
							xoPunctuation, verseSegments,
							removeMissingTargetsFromXRefs ? projectVerses : null);
						// A reference whose USFM comes out empty, for example after missing
						// targets are removed, is not marked as inserted, so a later verse may
						// still produce it.
						if (!string.IsNullOrEmpty(xrefUsfm))
						{
							sb.Append(@"\x - ");
							sb.Append(xrefUsfm);
							sb.Append(@"\x*");
							insertedXRefs.Add(xref);
						}
					}
				}
				return sb.ToString();
			}

			private IEnumerable<CrossReference> GetXRefsForVerse(VerseRef vRef)
			{
				List<CrossReference> xrefs;
				// Exact segment matches such as "6b" take priority; the whole-verse index holds
				// only references whose origin verse does not exist in the project.
				if (verseSegsToXRefs.TryGetValue(vRef.BBBCCCVVVS, out xrefs)) return xrefs;
				if (verseToXRefs.TryGetValue(vRef.BBBCCCVVV, out xrefs)) return xrefs;
				return null;
			}
		}
	}

	#region Exceptions

	/// <inheritdoc />
	/// <summary>
	/// Thrown when trying to export cross reference settings and encountering a missing book name.
	/// </summary>
	[Serializable]
	public class MissingReferenceSettingsException : Exception
	{
		public MissingReferenceSettingsException(string message)
			: base(message)
		{ }
	}

	/// <inheritdoc />
	/// <summary>
	/// Thrown when trying to import a cross reference settings file and encountering a problem.
	/// </summary>
	[Serializable]
	public class InvalidXRefFileException : IOException
	{
		public InvalidXRefFileException(string message, Exception innerException = null)
			: base(message, innerException)
		{ }
	}
	#endregion
}
