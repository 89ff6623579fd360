using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Base.Checking;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Parallel passage (cross) reference scanner for quickly validating a cross ref attribute
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public class ParallelPassageReferenceScanner : ScriptureRefScanner
	{
		private HashSet<char> initialPunc;
		private HashSet<char> finalPunc;
		private ScannedCheckSettingsCache cache;

		// Error messages
		private readonly string errMissingFinalParenthesis =
			Localizer.Str("Missing final parenthesis");
		private readonly string errMissingInitialParenthesis =
			Localizer.Str("Missing initial parenthesis");
		private readonly string errMissingParentheses =
			Localizer.Str("Parentheses usually surround references in {0} for this project");
		private readonly string errUnexpectedParentheses =
			Localizer.Str("Parentheses usually do not surround references in {0} for this project");
		private readonly string errMissingReference =
			Localizer.Str("Missing reference");

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="ParallelPassageReferenceScanner"/> class.
		/// </summary>
		/// <param name="scrText">The ScrText project that contains the settings to be used
		/// for validating the parallel passage references.</param>
		/// <param name="regexHelper">If null the helper is taken from the settings project
		/// of <paramref name="scrText"/>.</param>
		/// ------------------------------------------------------------------------------------
		public ParallelPassageReferenceScanner(ScrText scrText,
			ReferenceRegexHelper regexHelper = null)
			: base(scrText.SettingsScrText, regexHelper ??
				ReferenceRegexHelper.Get(scrText.SettingsScrText))
		{
			cache = ScannedCheckSettingsCache.Get(scrText);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether allow book only ref
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override bool AllowBookOnlyRef
		{
			// Parallel passage references must name at least a chapter; a bare book name is
			// rejected.
			get { return false; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// returns true if the Marker needs final punctuation. Otherwise false.
		/// </summary>
		/// <param name="marker"></param>
		/// <returns></returns>
		/// ------------------------------------------------------------------------------------
		protected override bool ExpectFinalPunctuation(string marker)
		{
			bool finalPuncRequired;
			// A marker missing from the cache leaves the flag false, so it never requires final
			// punctuation, whatever the base class would say.
			cache.FinalPuncRequired.TryGetValue(marker, out finalPuncRequired);
			return finalPuncRequired && base.ExpectFinalPunctuation(marker);
		}

		public static bool IsMarkerScannerCaresAbout(string marker)
		{
			// Includes "fig", which the field split pattern does not recognise.
			return referenceMarkers.Contains(marker);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Validates the parallel passage reference.
		/// </summary>
		/// <param name="parallelRef">A string</param>
		/// <param name="marker">The source marker.</param>
		/// <param name="inSidebar">If true Text item is in a sidebar.</param>
		/// ------------------------------------------------------------------------------------
		public override ReferenceError ValidateRef(string parallelRef, string marker,
			bool inSidebar)
		{
			if (string.IsNullOrEmpty(parallelRef))
			{
				return new ReferenceError(errMissingReference, MessageId.Ref_Missing,
					0, string.Empty);
			}

			// This resets the scanner state before each reference, so nothing carries over from an
			// earlier call on the same instance.
			StartNewReference();

			ReferenceError error = CheckParentheses(parallelRef, marker);
			if (error != null)
				return error;

			int offset;
			// Parentheses are checked against the marker's conventions before they are stripped.
			// Both steps must pass before the bare text reaches the parser.
			parallelRef = RemoveParenthesisFromRef(parallelRef, out offset, out error);
			if (error != null)
			{
				return error;
			}

			bool bookOnlyRef;
			return ParseReferenceString(parallelRef, offset, true, marker,
				new RefScannerSettings(true, true), true, out bookOnlyRef);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the scripture ref list from parallel passage reference text.
		/// </summary>
		/// <param name="xref">The reference.</param>
		/// <param name="error">The error.</param>
		/// <returns>The list of references</returns>
		/// ------------------------------------------------------------------------------------
		public override List<VerseRef> GetScrRefListFromRef(string xref, out ReferenceError error)
		{
			StartNewReference();

			List<VerseRef> bodyVerses = new List<VerseRef>();
			RefScannerSettings refScannerSettings = new RefScannerSettings(true, true,
				(matches, refs, offset, isRefBookOnly) => bodyVerses.Add(refs[0]));

			error = HandleParsedRef(xref, 0, refScannerSettings);

			return (error == null ? bodyVerses : null);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the parsed reference. Parses based on the \ior, \fr, \rq, \r fields, if
		/// they exist. Checks the project settings to determine if there are multiple separators.
		/// </summary>
		/// <param name="xref">The xref.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="scannerSettings">The scanner settings.</param>
		/// <returns>any reference error</returns>
		/// ------------------------------------------------------------------------------------
		public ReferenceError HandleParsedRef(string xref, int offset,
			RefScannerSettings scannerSettings)
		{
			var mulitpleSeperators = settings.MajorSeparatorList.ToList();
			int fieldOffset = 0;

			// Do a regex split on the reference, keeping the delimiters
			string[] fieldMatches = fieldSplit.Split(xref);
			for (int i = 0; i < fieldMatches.Length; i++)
			{
				var fieldMatch = fieldMatches[i];
				// Each piece's offset is the summed length of all earlier split pieces, delimiters
				// included. So with the pieces "(\r)" and "Gen 1:1", the second one starts at 4.
				if (i > 0)
					fieldOffset += fieldMatches[i - 1].Length;
				// skip the field markers and the empty matches
				if (string.IsNullOrEmpty(fieldMatch) || referenceFields.Contains(fieldMatch))
					continue;

				ReferenceError error = null;

				int refOffset;
				string currentRef = RemoveParenthesisFromRef(fieldMatch, out refOffset, out error);

				if (error != null)
				{
					return error;
				}

				// The parenthesis and whitespace shift of a field moves only that field's references.
				int fieldStart = offset + refOffset;

				var subCurrentOffset = 0;
				string[] majorReferenceMatches = majorReferenceDivider.Split(currentRef);
				for (int refIndex = 0; refIndex < majorReferenceMatches.Length; refIndex++)
				{
					var majRef = majorReferenceMatches[refIndex];
					if (refIndex > 0)
						subCurrentOffset += majorReferenceMatches[refIndex - 1].Length;

					// Any piece that still contains one of the project's major separators is
					// skipped rather than parsed.
					if (mulitpleSeperators.Any(majRef.Contains))
						continue;

					var currentOffset = fieldStart + fieldOffset + subCurrentOffset;

					var state = new RefScannerState(majRef, currentOffset,
						refIndex == 0 ? PositionStatus.NewRef : PositionStatus.RefPart);

					error = ParseMajorReference(state, scannerSettings);

					// When a failed-parse handler is set, parse errors are left to it and scanning
					// goes on to the remaining pieces. Without one, the first error ends the scan.
					if (error != null && scannerSettings.HandleFailedParse == null)
						return error;
				}
			}
			return null;
		}

		protected override BookNameSource ScannerSource => settings.RSource;

		#region Private methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Ensures that the parentheses in the reference (or absence thereof) are what is
		/// expected.
		/// </summary>
		/// <param name="marker">The \r, \ior, \sr, or \mr marker</param>
		/// <returns>error if parentheses are wrong</returns>
		// ------------------------------------------------------------------------------------
		private ReferenceError CheckParentheses(string parallelRef, string marker)
		{
			// The sets are built lazily on first use and then reused, so later changes to the
			// cache's punctuation settings are not picked up by this instance.
			if (initialPunc == null || finalPunc == null)
				InitializePunctuation();

			List<char> expectedParens = ExpectedParentheses(marker);
			// Parentheses count as present if either end matches, so a lone opening or closing
			// mark still passes here. RemoveParenthesisFromRef reports the unmatched side
			// afterwards. The caller has already rejected empty input, so indexing is in range.
			bool parensExist = initialPunc.Contains(parallelRef[0]) ||
				finalPunc.Contains(parallelRef[parallelRef.Length - 1]);

			bool rtl = scrLanguage.RightToLeft;
			if (expectedParens != null && !parensExist)
			{
				return new ReferenceError(errMissingParentheses, "\\" + marker,
					MessageId.Ref_ParensExpected, rtl, 0, parallelRef);
			}

			if (expectedParens == null && parensExist)
			{
				return new ReferenceError(errUnexpectedParentheses, "\\" + marker,
					MessageId.Ref_ParensNotExpected, rtl, 0, parallelRef);
			}

			return null;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns up to two parentheses depending on whether the marker uses them.
		/// If none, returns null.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private List<char> ExpectedParentheses(string marker)
		{
			List<char> expectedParens = new List<char>();
			char lparen;
			// PunctuationUsage keys are a marker name followed by "(" or ")". A marker only
			// expects parentheses when both entries exist and both are real characters.
			if (!cache.PunctuationUsage.TryGetValue(marker + "(", out lparen))
				return null;
			char rparen;
			if (!cache.PunctuationUsage.TryGetValue(marker + ")", out rparen))
				return null;

			if (ParenthesesNotUsed(lparen) || ParenthesesNotUsed(rparen))
				return null;
			expectedParens.Add(lparen);
			expectedParens.Add(rparen);
			return expectedParens;
		}

		private static bool ParenthesesNotUsed(char parenthesisChar)
		{
			// A space or NUL in the settings means the marker doesn't use that parenthesis.
			return parenthesisChar == ' ' || parenthesisChar == '\0';
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Removes the parenthesis from the cross reference value string, updates offset
		/// to account for them and also sets the character position index where the start and
		/// end parenthesis are. If there are no parenthesis at all, offset is zero and the
		/// index is null.
		/// </summary>
		/// <param name="parallelRef">A string</param>
		/// <param name="offset">this offset is what the parenthesis in parallelRef add to the
		/// parallelRef.</param>
		/// <returns>Reference without parenthesis, or null if error</returns>
		/// ------------------------------------------------------------------------------------
		private string RemoveParenthesisFromRef(string parallelRef, out int offset, out ReferenceError error)
		{
			offset = 0;
			error = null;
			// Null, empty or whitespace-only input comes back unchanged with no error. Indexing
			// [0] below would throw on an empty string.
			if (string.IsNullOrWhiteSpace(parallelRef))
			{
				return parallelRef;
			}

			var initLength = parallelRef.Length;

			parallelRef = parallelRef.TrimStart();
			// Counts the leading whitespace that was removed, so positions reported against the
			// trimmed text can be mapped back to the caller's string.
			offset += initLength - parallelRef.Length;

			if (initialPunc == null || finalPunc == null)
				InitializePunctuation();

			// The trim at the end doesn't change offset, because only leading characters move the
			// start of the reference.
			parallelRef = parallelRef.TrimEnd();

			// Parenthesis in the project
			if (initialPunc.Contains(parallelRef[0]))
			{
				if (!finalPunc.Contains(parallelRef[parallelRef.Length - 1]))
				{
					error = new ReferenceError(errMissingFinalParenthesis, MessageId.Ref_FinalParenMissing, 0, parallelRef);
					return null;
				}
				// Strips exactly one character from each end. For "(Gen 1:1)" the result is "Gen
				// 1:1" and offset grows by 1, so later error positions still point into the
				// untrimmed text.
				parallelRef = parallelRef.Substring(1, parallelRef.Length - 2);
				offset += 1;
			}
			// no starting parenthesis
			else if (finalPunc.Contains(parallelRef[parallelRef.Length - 1]))
			{
				error = new ReferenceError(errMissingInitialParenthesis, MessageId.Ref_InitialParenMissing, 0, parallelRef);
				return null;
			}
			return parallelRef;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes the initial and final punctuation.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void InitializePunctuation()
		{
			initialPunc = new HashSet<char>();
			finalPunc = new HashSet<char>();
			// Plain ASCII parentheses are always recognised, in addition to whatever the project
			// configures for each marker.
			initialPunc.Add('(');
			finalPunc.Add(')');

			foreach (var m in cache.PunctuationUsage.Keys
				.Select(m => m.Substring(0, m.Length - 1)).Distinct())
			{
				List<char> expectedParens = ExpectedParentheses(m);
				if (expectedParens != null)
				{
					initialPunc.Add(expectedParens[0]);
					finalPunc.Add(expectedParens[1]);
				}
			}
		}
		#endregion
		#region Static members
		/// <summary>
		/// The capturing group makes Split keep each field marker such as "(\r)" as its own
		/// element. referenceFields then filters those out.
		/// </summary>
		static readonly Regex fieldSplit = new Regex("(\\(\\\\(?:ior|r|fr|rq|mr|sr)\\))", RegexOptions.Compiled);
		static readonly List<string> referenceMarkers = new List<string>(new[] { "r", "ior", "sr", "mr", "fig", "rq" });
		static readonly List<string> referenceFields = new List<string>(new[] { "(\\fr)", "(\\r)", "(\\ior)", "(\\sr)", "(\\mr)", "(\\rq)" });
		#endregion
	}
}
