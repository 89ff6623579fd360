using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Chorus.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Paratext.Base.Archiving;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using PtxUtils;
using SIL.Scripture;
using static Newtonsoft.Json.Formatting;
using static Paratext.Data.Archiving.JsonServices;
using static System.StringComparison;

namespace Paratext.Archiving.Projects
{
	/// <summary>
	/// Provides methods for converting a text Metadata.XML file to a GBCBible object and Json
	/// </summary>
	public static class TextMetadataXmlToGbcJsonServices
	{
		/// <summary>
		/// Copy metadata to the GBC format
		/// </summary>
		/// <param name="metadata">The project metadata</param>
		/// <param name="gbcBible">the GBCBible to update</param>
		/// <param name="projectProgressData">Optional JSON from the translation app, used to get the status</param>
		public static void Copy(XElement metadata, GBCBible gbcBible, JObject projectProgressData = null)
		{
			JObject json = gbcBible.Data;
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/name", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/nameLocal", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/abbreviation", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/abbreviationLocal", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/scope", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/description", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "identification/dateCompleted", true);

			// Progress data wins; an empty or missing status falls back to the dateCompleted rule
			// below.
			AddIfNonEmptyValue(json, "status", projectProgressData != null ? projectProgressData.GetString("status", "") : null);
			if (!json.ContainsKey("status"))
			{
				// Runs after dateCompleted is copied, so a completion date in the metadata gives
				// "Completed".
				if (!json.ContainsKey("identification_dateCompleted"))
					json["status"] = "Active";
				else
					json["status"] = "Completed";
			}
			// 2.0 metadata "confidential" -> 5.0 key "type/isConfidential"
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElementToKey(metadata, json, "confidential", "type/isConfidential", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopyAllSystemIds(metadata, json);
			CopyXMLMetadataRightsHolders(metadata, json);
			CopyContributors(metadata, json);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopyLanguageData(metadata, json);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElementToKey(metadata, json, "country_iso", "countries/country/iso", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElementToKey(metadata, json, "country_name", "countries/country/name", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "type/translationType", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "type/audience", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopyBookNames(metadata, json);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElementToKey(metadata, json, "copyright", "copyright/fullStatement/statementContent", false);
			// 2.0 metadata "promoVersionInfo" -> 5.0 key "promotion/promoVersionInfo"
			TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(metadata, json, "promotion/promoVersionInfo", false);
			TextMetadataXmlFromScrTextToGbcJsonServices.CopyToArchiveStatus(metadata, json);
		}

		/// <summary>
		/// This will add the right holders information for a project into json
		/// Note: XML paths do not use the DBL names, which are sometimes changed, for example "rightsHolders" in DBL is "agencies_rightsHolders"
		/// </summary>
		/// <param name="metadata"></param>
		/// <param name="json"></param>
		public static void CopyXMLMetadataRightsHolders(XElement metadata, JObject json)
		{
			// generted json.
			JArray jsonRightsHolders = new JArray();
			foreach (XElement paratextXmlRightsHolder in metadata.XPathSelectElements("agencies/rightsHolder"))
			{
				var jsonRightsHolder = new JObject();
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElementToKey(paratextXmlRightsHolder, jsonRightsHolder, "id", "uid", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlRightsHolder, jsonRightsHolder, "name", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlRightsHolder, jsonRightsHolder, "abbr", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlRightsHolder, jsonRightsHolder, "url", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlRightsHolder, jsonRightsHolder, "nameLocal", false);
				jsonRightsHolders.Add(jsonRightsHolder);
			}

			// adjust the json if we had any rightsHolders
			if (jsonRightsHolders.Count > 0)
				json["agencies_rightsHolders"] = jsonRightsHolders;
		}

		/// <summary>
		/// If the item's boolean xml attribute has a value of true then the json will be updated
		/// </summary>
		/// <param name="item">the object containing the boolean attribute</param>
		/// <param name="xmlAttr">the name of the boolean attribute</param>
		/// <param name="json">the json object that will be updated</param>
		/// <param name="jsonAttr">the name of the json boolean attribute</param>
		public static void CopyToJsonBooleanIfTrueInXml(XElement item, string xmlAttr, JObject json, string jsonAttr)
		{
			var boolValue = JsonBooleanFromAttribute(item, xmlAttr);
			if (boolValue)
				json[jsonAttr] = true;
		}


		/// <summary>
		/// Builds "agencies_contributors" from each agencies/contributor element, renaming "id" to
		/// "uid"; the key is left untouched when there are none.
		/// </summary>
		public static void CopyContributors(XElement metadata, JObject json)
		{
			// generted json.
			JArray jsonContributors = new JArray();
			foreach (XElement paratextXmlContributor in metadata.XPathSelectElements("agencies/contributor"))
			{
				var jsonContributor = new JObject();
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElementToKey(paratextXmlContributor, jsonContributor, "id", "uid", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlContributor, jsonContributor, "name", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlContributor, jsonContributor, "content", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlContributor, jsonContributor, "publication", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlContributor, jsonContributor, "management", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlContributor, jsonContributor, "finance", false);
				TextMetadataXmlFromScrTextToGbcJsonServices.CopySimpleElement(paratextXmlContributor, jsonContributor, "qa", false);
				jsonContributors.Add(jsonContributor);
			}

			// adjust the json if we had any contributors
			if (jsonContributors.Count > 0)
				json["agencies_contributors"] = jsonContributors;
		}

		/// <summary>
		/// Returns the boolean value from an xml attribute
		/// </summary>
		/// <param name="item">the object containing the boolean attribute</param>
		/// <param name="attrName">The name of the attribute</param>
		/// <returns>the boolean value</returns>
		private static bool JsonBooleanFromAttribute(XElement item, string attrName)
		{
			string tempVal = item.GetAttributeValue(attrName);
			// Only the exact lowercase string "true" counts; "True", "1" or a missing attribute
			// give false.
			return tempVal == "true";
		}
	}

	/// <summary>
	/// Decorates USFM with references as link tags, like this: \ref GEN 3:1|link_href="GEN 3:1"\ref*.
	/// </summary>
	public class JumpDecorater
	{
		private readonly CrossReferenceScanner crsMain;
		private readonly ParallelPassageReferenceScanner pprsMain;
		private readonly ScrText scrText;
		private readonly ProjectSettings settings;
		private StringBuilder output;
		private int startOffsetCurrentRef;
		private VerseRef currentProcessingRef;
		private VerseRef prevProcessingRef;
		private List<string> failuresList;

		/// <param name="scrText">Project that will be used for writing system and versification information.</param>
		public JumpDecorater(ScrText scrText)
		{
			this.scrText = scrText;
			settings = scrText.Settings;
			// No initial reference list, thus no target analysis is done. Since we are not relying on
			// errors out of this part of the scanner that's OK.
			crsMain = new CrossReferenceScanner(scrText);
			pprsMain = new ParallelPassageReferenceScanner(scrText);
		}

		/// <summary>
		/// Decorates USFM adding MLX tags indicating "Jump-to" roots around biblical references.
		/// </summary>
		/// <param name="usfm">USFM (including cross-reference footnote Xt text) to decorate</param>
		/// <param name="currentRef">A reference in the same book as in the usfm, so the parser can infer
		/// as necessary based on the last known book.</param>
		/// <param name="failures">Returns a list of parser failures</param>
		public string Decorate(string usfm, VerseRef currentRef, out List<String> failures)
		{
			// Convert USFM to a standard format
			usfm = UsfmToken.NormalizeUsfm(scrText, currentRef.BookNum, usfm);
			// Both scanners need the book of currentRef so references without a book can be
			// resolved.
			crsMain.CurrentRef = currentRef;
			pprsMain.CurrentRef = currentRef;

			failuresList = new List<string>();
			FailedParse handleFailure = (error, refOffset, xref) =>
			{
				var failureMsg = $"{currentRef.Book ?? "???"} - {error.ErrorMessage} at {xref}";
				Trace.TraceWarning("JumpDecorator.Decorate: {0}", failureMsg);
				failuresList.Add(failureMsg);
			};
			// Offsets are measured into output, which starts as a copy of the normalized usfm.
			startOffsetCurrentRef = 0;
			// A default ref never equals a real one, so the first reference always finds its
			// chapter or verse start.
			prevProcessingRef = new VerseRef(); // Forces processing of the first ref

			output = new StringBuilder(usfm);
			// Enhance cross references
			CrossReferencesManager.ParseProjectXRefs(scrText, currentRef.BookNum, crsMain, false,
				UsfmToken.Tokenize(scrText, currentRef.BookNum, usfm, true),
				true,
				(refOffset, xref, marker, standAloneXt, isFootnoteRef, inSidebar) =>
				{
					crsMain.StartNewReference();
					currentProcessingRef = crsMain.CurrentRef;
					// Footnote references are only tracked for CurrentRef, never marked up.
					if (isFootnoteRef)
						return;
					ReferenceError result;
					if (standAloneXt)
					{
						result = crsMain.ParseXtMarkerText(xref, false, refOffset, marker, false, false, false,
							new CrossRefScannerSettings(true, true, true, false, HandleParsedRef, handleFailure, null));
					}
					else
					{
						result = crsMain.HandleParsedRef(xref, refOffset,
							new CrossRefScannerSettings(true, true, false, false, HandleParsedRef, handleFailure, null));
					}
					if (result != null)
						handleFailure(result, refOffset, xref);
				});
			// The parallel pass searches the text again from the start, because the
			// cross-reference pass has already inserted markup.
			startOffsetCurrentRef = 0;
			prevProcessingRef = new VerseRef();
			CrossReferencesManager.ParseProjectParallelRefs(scrText, currentRef.BookNum, pprsMain,
				// Use output.ToString() here so it incorporates the previously replaced refs.
				UsfmToken.Tokenize(scrText, currentRef.BookNum, output.ToString(), true),
				false,
				true,
				(refOffset, xref, marker) =>
				{
					pprsMain.StartNewReference();
					currentProcessingRef = pprsMain.CurrentRef;
					var result = pprsMain.HandleParsedRef(xref, refOffset,
						new RefScannerSettings(true, true, (matches, vrefs, startOffset, refIsBookOnly, linkHrefProvided) =>
							HandleParsedRef(matches, vrefs, startOffset - 1, refIsBookOnly, linkHrefProvided),
							(err, startOffset, refStr) => handleFailure(err, startOffset - 1, refStr)));
					if (result != null)
						handleFailure(result, refOffset, xref);
				},
				(ppRef, refOffset, refStr, errorMessage, messageId) =>
				{
					handleFailure(new ReferenceError(errorMessage, messageId, refOffset, refStr), refOffset, refStr);
				},
				true);

			failures = failuresList;
			return output.ToString();
		}

		public static void EnsureXrefMarkerInStylesheet(ScrStylesheet stylesheet)
		{
			ScrTag xref = stylesheet.GetTag("ref");
			// Adds \ref as a character style with \ref* as its end marker only when the stylesheet
			// lacks them; existing definitions are kept.
			if (xref.StyleType == ScrStyleType.Unknown)
			{
				xref.StyleType = ScrStyleType.Character;
				xref.Endmarker = "ref*";   // = \ref*
			}
			ScrTag xrefEnd = stylesheet.GetTag("ref*");
			if (xrefEnd.StyleType == ScrStyleType.Unknown)
			{
				xrefEnd.StyleType = ScrStyleType.EndMarker;
			}
		}

		/// <summary>
		/// Adds Xref marker with proper syntax around the reference in the output stringbuilder.
		/// </summary>
		/// <param name="refToMark">The match to the exact reference string in output.</param>
		/// <param name="linkPart">The constructed link part (link_href)</param>
		/// <param name="startOffset">The offset in output to begin looking for refToMark.</param>
		internal void MarkReferenceLink(string refToMark, String linkPart, int startOffset, bool isRtl)
		{
			int matchLength;
			// Direction marks are skipped in matching, so matchLength can exceed refToMark.Length.
			int matchOffset = StringUtils.IndexOfIgnoringDirectionMarks(output, refToMark, startOffset, out matchLength);
			if (matchOffset == -1)
			{
				var failureMsg = $"Could not find piece({refToMark}) in {currentProcessingRef}";
				failuresList.Add(failureMsg);
				Trace.TraceWarning("JumpDecorator.MarkReferenceLink: {0}", failureMsg);
				return;
			}
			// Example: "GEN 3:1" with link "GEN 3:1" becomes \ref GEN 3:1|GEN 3:1\ref* (plus
			// direction marks for right-to-left text).
			var markedReference = $@"\ref {UsfmToken.AddDirectionMarksAsNeeded(refToMark, isRtl, scrText)}|{linkPart}\ref*";

			ReplaceRange(output, matchOffset, matchLength, markedReference);
			// Moves the search start by the growth, e.g. replacing 7 characters with 25 adds 18.
			startOffsetCurrentRef += markedReference.Length - matchLength; // number of characters added we need to account for
		}

		private static void ReplaceRange(StringBuilder bldr, int replaceStartIndex, int numCharacterToReplace, string replaceStr)
		{
			// Overwrites the matched characters, then inserts the rest; this assumes replaceStr is
			// at least numCharacterToReplace long.
			for (int i = 0; i < numCharacterToReplace; i++)
				bldr[i + replaceStartIndex] = replaceStr[i];
			bldr.Insert(replaceStartIndex + numCharacterToReplace, replaceStr.Substring(numCharacterToReplace));
		}

		/// <summary>
		/// This event fires for each vref that has been parsed from a Jump reference, whether simple or complex.
		/// Each reference will be marked up appropriately and inserted into the output StringBuilder.
		/// </summary>
		/// <param name="matches">The parsed items represented in the reference, which includes indications and positions of book/chapter/verse.</param>
		/// <param name="vrefs">and array of VerseRef objects for verses represented by the reference</param>
		/// <param name="startOffsetInVerse">The position of where the confirmed verse numbers start.</param>
		/// <param name="isBookOnly">Whether or not the reference is only for a book</param>
		/// <param name="linkHrefProvided">True if link_href was seen and used</param>
		private void HandleParsedRef(List<MatchInfo> matches, VerseRef[] vrefs, int startOffsetInVerse, bool isBookOnly,
			bool linkHrefProvided)
        {
	        // look for the reference start (chapter:verse), but only when we've moved to a new reference in the text.
	        // Since a reference can contain several items (ex. GEN 1:1-2 is "GEN"-" "-"1:1"-"-"1:2"), we need to
	        // carefully look for the verse text.
	        int refStartOffset = startOffsetCurrentRef;
	        // The start offset is searched again only when the verse being processed changes;
	        // parts of the same reference reuse it.
	        if (prevProcessingRef.IsDefault || !currentProcessingRef.Equals(prevProcessingRef))
	        {
	            // Very special case. when the chapter number is an empty string AND there is only one chapter, any verse references
		        // will result in verses on chapter 1 (where the book intro is). We need to start looking from the beginning,
		        // NOT just into the book intro.
		        if (currentProcessingRef.VerseNum == 0)
		        {
			        // Chapter 1 with verse 0 is searched from the start of the text, not from the
			        // last position.
			        if (currentProcessingRef.ChapterNum == 1)
			        {
				        refStartOffset = 0;
			        }
			        else
			        {
				        // look for a reference to an entire chapter (ex GEN 2)
				        refStartOffset = StringUtils.IndexOf(output, @"\c " + currentProcessingRef.Chapter,
					        startOffsetCurrentRef);
			        }
		        }
               
		        else
		        {
		        	// Special case when a verse range ends up going to another chapter attached to a preceding chapter.
			        // Example: LEV 15:31-16:2 -> In this nested if statement, we're checking for verse-chapter, but we actually need
			        // to parse to look for \v inside chapter 16. So we need to move the start offset to where \c 16 is.
			        if (prevProcessingRef.IsDefault || currentProcessingRef.ChapterNum != prevProcessingRef.ChapterNum)
			        {
				        // The search for \c is skipped when not found, so the \v search starts
				        // from the old position.
				        int chapterStart = StringUtils.IndexOf(output, @"\c " + currentProcessingRef.Chapter, startOffsetCurrentRef);
				        if (chapterStart >= 0)
					        startOffsetCurrentRef = chapterStart;
			        }
			        refStartOffset = StringUtils.IndexOfIgnoringDirectionMarks(output, @"\v " + currentProcessingRef.Verse,
				        startOffsetCurrentRef, out int vLength);
		        }
                    
		        // A failed search leaves the start unchanged; marking then fails later and is
		        // reported as a failure.
		        if (refStartOffset != -1)
			        startOffsetCurrentRef = refStartOffset;

		        prevProcessingRef = currentProcessingRef.Clone();
	        }

	        // startOffsetInVerse is relative to the start found for the current verse.
	        var refOffsetInOutput = startOffsetCurrentRef + startOffsetInVerse;

	        var textSearch = matches[0].RefOnly;
	        if (matches.Count > 1)
	        {
		        // A range of references: mark the first reference, the range separator and the second reference together.
		        var refString = $"{textSearch}{(string)matches[0].MajorRangeSep}{matches[1].RefOnly}";
		        MarkReferenceLink(refString, RefString(vrefs), refOffsetInOutput, scrText.RightToLeft);
	        }
	        else
	        {
		        var match = matches[0];
		        // If there is no FollowingVerses property, we just need to generate an href for the first reference returned.
		        // There may be more than one parsed from this if for example a verse sequence exists, but those don't need to
		        // be made into links, just the very first.
		        if (match.FollowingVerses == null)
		        {
			        MarkReferenceLink(textSearch, RefString(vrefs), refOffsetInOutput, scrText.RightToLeft);
		        }

		        else
		        {
			        // The target to set for each following verse (for example GEN 2:1-2,4 -> GEN 2:1, GEN 2:2, GEN 2:4)
			        VerseRef targetBaseRef = vrefs[0];

			        // The constructed verse for the target (from GEN 2:1-2,4 -> A verse to be GEN 2:1 -> GEN 2, GEN A2:2 -> GEN 2, GEN 2:4)
			        // We don't know the values for the numbers until we encounter them so this is built up
			        // as we encounter numbers and seps (-, ,, ...)
			        string refStartStr = $"{(string)match.Book}{(string)match.BookChapSep}{(string)match.Chapter}{(string)match.ChapVerseSep}";

			        // Building up the Verse text as we go through the vref like 2:1-2.4
			        StringBuilder verseToProcess = new StringBuilder();
			        verseToProcess.Append(match.Verse);

			        // The indexInOutput relative to the ref.  We just keep a running total as we are
			        // going through the following verses, and we know we are building up
			        // our ref string.
			        var indexInVerse = 0;
			        foreach (var otherVerse in match.FollowingVerses)
			        {
				        // Range separators join verses into one link; only a sequence separator
				        // (e.g. comma) starts a new link.
				        if (settings.VerseSequenceSeparatorList.All(v => v != otherVerse.VerseSep))
				        {
					        // All part of the same Verse string. Make sure to add the VerseSep if it's a range "-"
					        verseToProcess.Append(otherVerse.VerseSep).Append(otherVerse.Verse);
				        }
				        else
				        {
					        // It's time to process this chunk of text that we know is all part of one reference (from 2:1 through 2:2)
					        AddRefLink(targetBaseRef, verseToProcess.ToString(), refStartStr, refOffsetInOutput + indexInVerse);
					        // The previous AddRefLink may have moved startOffsetCurrentRef, so the
					        // offset is taken again.
					        refOffsetInOutput = startOffsetCurrentRef + startOffsetInVerse; // re-calculate for the next round
					        // We need the index where the beginning of this next reference type is.
					        indexInVerse = otherVerse.Verse.Index; // "Index" is relative to the original Verse text
					        
					        // but we define the remaining refStart to be empty so concatenation below will not potentially take
					        // values from teh previous verse string.
					        refStartStr = "";
					        // Make sure we don't reuse the text for the last verse processed. Reset to verse1
					        verseToProcess.Clear().Append(otherVerse.Verse);
				        }
			        }

			        // Marks the last chunk, which has no following sequence separator to trigger
			        // it.
			        AddRefLink(targetBaseRef, verseToProcess.ToString(), refStartStr, refOffsetInOutput + indexInVerse);
		        }
	        }

        }

		private void AddRefLink(VerseRef targetBaseRef, string verseText, string refStartStr, int startOffset)
		{
			// Important to clone because we are going to modify it and don't want to affect
			// our targetBaseRef.
			VerseRef targetVerse = targetBaseRef.Clone();
			// Vernacular digits become ASCII and range separators become "-", so "1–2" sets verse
			// "1-2".
			targetVerse.TrySetVerseUnicode(StringUtils.ReplaceAll(StringUtils.ConvertVernacularNumbers(verseText), settings.VerseRangeSeparatorList, '-'.ToString()));
	        var textForMarkup = refStartStr + verseText;
	        MarkReferenceLink(textForMarkup, RefString(targetVerse.AllVerses(true).ToArray()),
		        startOffset, scrText.RightToLeft);
        }

		private string RefString(VerseRef[] vrefs)
		{
			VerseRef firstRef = vrefs[0];

			if (vrefs.Length == 1)
			{
				// Verse 0 stands for a whole chapter, e.g. "GEN 2".
				return firstRef.VerseNum == 0
					? $"{firstRef.Book} {firstRef.Chapter}"
					: FormatVerseRef(firstRef);
			}

			VerseRef lastRef = vrefs[vrefs.Length - 1];

			// Chapter 1 verse 0 at both ends of different books means a book range, e.g.
			// "GEN-EXO".
			if (firstRef.BookNum != lastRef.BookNum &&
			    firstRef.ChapterNum == 1 && firstRef.VerseNum == 0 &&
			    lastRef.ChapterNum == 1 && lastRef.VerseNum == 0)
			{
				return $"{firstRef.Book}-{lastRef.Book}";
			}

			if (firstRef.VerseNum == 0 && lastRef.VerseNum == 0)
			{
				return $"{firstRef.Book} {firstRef.Chapter}-{lastRef.Chapter}";
			}

			var firstRefString = FormatVerseRef(firstRef);

			// Examples: "GEN 2:1-2" in one chapter, "LEV 15:31-16:2" across chapters.
			return firstRef.Chapter == lastRef.Chapter
				? $"{firstRefString}-{lastRef.VerseNum}{StandardSegment(lastRef)}"
				: $"{firstRefString}-{lastRef.Chapter}:{lastRef.VerseNum}{StandardSegment(lastRef)}";
		}

		private string FormatVerseRef(VerseRef firstRef)
		{
			return $"{firstRef.Book} {firstRef.Chapter}:{firstRef.VerseNum}{StandardSegment(firstRef)}";
		}

		private string StandardSegment(VerseRef verseRef)
		{
			var segmentNum = verseRef.SegmentNumber(scrText.Language.VerseSegmentList);
			// Segments 0 to 25 map to letters 'a' to 'z'; any other value, including negative,
			// adds no letter.
			return (segmentNum >= 0 && segmentNum <= 25) ? ((char)('a' + segmentNum)).ToString() : "";
		}
	}
}
