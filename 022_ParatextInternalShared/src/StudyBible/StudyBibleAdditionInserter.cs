using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Paratext.Data;
using Paratext.Data.StudyBible;
using PtxUtils;
using SIL.Scripture;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.InternalShared.StudyBible
{
	/// <summary>
	/// This class inserts the study bible additions into specified usfm.
	/// </summary>
	public class StudyBibleAdditionInserter
	{
		private bool _usfmAlreadyContainsAdditions;
		private ScrText _scrText;

		/// <summary>
		/// Function to convert usfm to usx.
		/// </summary>
		private readonly Func<string, XmlDocument> ConvertUsfmToUsx;

		/// <summary>
		/// Gets or sets the usfm
		/// </summary>
		public string OriginalUsfm { get; private set; }

		/// <summary>
		/// Gets or sets the usfm modifications.
		/// </summary>
		public IEnumerable<UsfmModify> Additions { get; private set; }

		/// <summary>
		/// Gets or sets the book num.
		/// </summary>
		public int BookNum { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="StudyBibleAdditionInserter"/> class.
		/// </summary>
		/// <param name="scrText">The base ScrText object</param>
		/// <param name="convertUsfmToUsx">Function to convert USFM to USX</param>
		public StudyBibleAdditionInserter(ScrText scrText, Func<string, XmlDocument> convertUsfmToUsx)
		{
			_scrText = scrText;
			ConvertUsfmToUsx = convertUsfmToUsx;
		}

		/// <summary>
		/// Adds the usfm attachments to usfm.
		/// </summary>
		/// <param name="usfm">The usfm.</param>
		/// <param name="additions">The additions.</param>
		/// <param name="bookNum">The book number.</param>
		/// <returns>Stored USFM with modifications applied.</returns>
		public string AddAttachmentsToUsfm(string usfm, IEnumerable<UsfmModify> additions, int bookNum)
		{
			Additions = additions;
			OriginalUsfm = usfm;
			BookNum = bookNum;

			if (!_scrText.Settings.IsStudyBibleAdditions)
			{
				return usfm;
			}

			// escape processing the usfm, if the usfm already contains additions
			if (usfm.Contains(@"\ef") || usfm.Contains(@"\ex") || usfm.Contains(@"\esb"))
			{
				// AddAttachmentsToUsx reads this flag, so this method must run first on the same
				// instance.
				_usfmAlreadyContainsAdditions = true;
				return usfm;
			}

			var usfmModifier = new UsfmModifier(_scrText, Additions)
			{
				ApplyDisconnectedItems = true,
				AddUsfm = true,
				AddSidebar = true,
				UpdateDisconnectEntryHandler = UpdateDisconnectEntry
			};

			// For additions applied at a different place, the displayed location is rewritten so
			// the addition should match its new place on the next load.
			usfmModifier.InsertedDisconnectedItem += (scrText, usfmModify, insertedAt) =>
			{
				var disconnectedEntry
					= this._scrText.StudyBibleOperations.GetCachedDisconnectEntryForUsfmModify(usfmModify, true);
				if (disconnectedEntry == null)
					return;

				switch (disconnectedEntry.Reason)
				{
					case DisconnectReason.MultipleVersesAtWordOrSelectionLevel:
					case DisconnectReason.MultipleVerses:
						// VerseRef is different, need to update attachment
						// (should match on next load)
						this.UpdateDisconnectEntry(
							usfmModify,
							attachment =>
							{
								// ReasonData holds the new number of duplicates. The index is
								// clamped to the last one, so an old index of 3 with 2 duplicates
								// now becomes 1. With ReasonData of 0 the subtraction wraps round
								// as an unsigned value, and the old index is kept.
								attachment.DuplicatesTotal =
									Convert.ToUInt32(disconnectedEntry.ReasonData);
								attachment.DuplicatesIndex =
									Math.Min(usfmModify.Attachment.DuplicatesIndex, attachment.DuplicatesTotal - 1);
							});
						break;
					case DisconnectReason.ReferencedWasMultipleVerses:
						// VerseRef is different, need to update attachment
						// (should match on next load)
						this.UpdateDisconnectEntry(
							usfmModify,
							attachment => { attachment.VerseRefStr = insertedAt.ToString(); });
						break;
				}
			};

			// A failed attachment is marked as handled and only traced, so one bad addition does
			// not stop the others from being applied.
			usfmModifier.Failure += (UsfmModify modify, VerseTokens tokens, string errorString, ref bool handled, ref bool success) =>
			{
				handled = true;
				Trace.TraceError("Failed to attach " + modify.Guid);
			};

			return usfmModifier.Apply(usfm, bookNum, true);
		}

		/// <summary>
		/// Adds the usfm attachments to usx.
		/// </summary>
		/// <param name="xmlDocument">The xml document.</param>
		/// <param name="additions">The additions.</param>
		/// <param name="bookNum">The book number.</param>
		/// <param name="usfmObj">The usfm object.</param>
		public void AddAttachmentsToUsx(XmlDocument xmlDocument, IEnumerable<UsfmModify> additions, int bookNum, StudyBibleSourceObject usfmObj)
		{
			if (_usfmAlreadyContainsAdditions)
			{

				// already handled when Usfm was parsed
				return;
			}
			if (!_scrText.Settings.IsStudyBibleAdditions)
			{
				return;
			}


			// Sort by location to save costly lookups into verseElements, which has to loop through the doc
			additions = additions.OrderBy(x => x.Attachment.GetVerseRef(this._scrText))
				.ThenBy(x => x.Attachment.InsertPosition);

			XElement rootElement = null;
			List<VerseRef> verseElements = null;     // List of VerseRefs which are the start of each verse element

			var deferredQuoteUsfmModifies = new List<UsfmModify>();

			// Mark up all the other additions.
			VerseRef quoteVerseRef = default(VerseRef);
			foreach (UsfmModify usfmModify in additions.Where(x => !x.Deleted))
			{
				if (verseElements == null)
				{
					List<XPathNavigator> verseNavigators;
					Annotator.BreakUsxIntoVerses(xmlDocument.CreateNavigator(), out verseNavigators, out verseElements, bookNum, _scrText.Settings.Versification);
				}

				// check if it is disconnected to identify correct markup sections
				VerseRef verseRef;
				var disconnectCheck = this._scrText.StudyBibleOperations.CheckForDisconnectCached(usfmModify);
				if (disconnectCheck?.Reason == DisconnectReason.ReferencedWasMultipleVerses
					&& disconnectCheck.ReasonData is VerseRef referrringToRef)
				{
					verseRef = referrringToRef;
				}
				else
				{
					verseRef = usfmModify.Attachment.GetVerseRef(this._scrText);
				}

				// A change of verse flushes the quotes collected for the previous verse before
				// this addition's markup is added. Quotes still pending after the loop are flushed
				// after it ends.
				if (!quoteVerseRef.Equals(verseRef))
				{
					// Quotes are going to be marked up with a single search-and-replace to avoid
					// place overlap issues. So collect all in a "deferred" list and then find the
					// verse containing the start of the quotes and splice the information into the
					// final XML at once for each verse.
					foreach (UsfmModify usfmQuote
						in deferredQuoteUsfmModifies.OrderByDescending(q => q.QuotedText.Length))
					{
						MarkupQuote(verseRef, rootElement, usfmQuote);
					}

					deferredQuoteUsfmModifies.Clear();

					quoteVerseRef = default(VerseRef);
				}

				// The first verse element that overlaps the reference is used, so a bridged verse
				// element such as 3-4 serves an addition attached to verse 4. Additions with no
				// overlapping verse element are skipped.
				VerseRef preceedingVerseRef = verseElements.FirstOrDefault(x => x.OverlapsAny(verseRef));
				bool foundAtLeaseOnePreceedingVerseRef = !preceedingVerseRef.IsDefault;
				if (!foundAtLeaseOnePreceedingVerseRef)
					continue;

				// We've encountered a verse element for which we have modifications, so we create
				// a deferred list of quote items that we'll markup the next time we hit a new verse
				// (or when we're done here). Note that the DOM updates for the previous verse
				// element are assumed to be complete at this point.
				if (quoteVerseRef.IsDefault)
					quoteVerseRef = preceedingVerseRef.Clone();

				// The XML document is converted to LINQ to XML only once, and only when at least
				// one addition has a verse to attach to. It is written back into the XML document
				// at the end.
				rootElement = rootElement ?? GetRootXElement(xmlDocument);

				// A pane with no object gets -1. The code tells the current disconnect apart per
				// pane.
				int paneCode = usfmObj.Pane?.GetHashCode() ?? -1;
				if (usfmModify.Type == ModificationType.AddSidebar)
				{
					MarkupSidebar(
						preceedingVerseRef,
						rootElement,
						usfmModify,
						!this._scrText.StudyBibleOperations.IsConnected(usfmModify),
						paneCode);
				}
				else if (usfmModify.Attachment.Type == AttachmentType.VerseEnd &&
						 usfmModify.Type == ModificationType.AddParagraph)
				{
					AddParagraphAtVerseEndToUsx(preceedingVerseRef, rootElement, usfmModify);
				}
				else if (usfmModify.Attachment.Type == AttachmentType.Note)
				{
					// Attempts to locate the correct note and add the attachment id.
					AddNoteLevelAttachmentToUsx(
						preceedingVerseRef,
						rootElement,
						usfmModify,
						!this._scrText.StudyBibleOperations.IsConnected(usfmModify),
						paneCode);
				}
				else if (usfmModify.Attachment.Type == AttachmentType.Paragraph)
				{
					// Attempts to locate the correct para and add the attachment id.
					AddParagraphLevelAttachmentToUsx(
						preceedingVerseRef,
						rootElement,
						usfmModify,
						!this._scrText.StudyBibleOperations.IsConnected(usfmModify),
						paneCode);
				}
				else if (!this._scrText.StudyBibleOperations.IsConnected(usfmModify))
				{
					// Add word or selection level markup inside of BR wrap
					MarkupDisconnectedWordLevelAttachments(verseRef, preceedingVerseRef, rootElement, usfmModify, paneCode);
				}
				else
				{
					AddAttachmentIdToElementIdentifiedByMarker(preceedingVerseRef, rootElement, usfmModify);

					// The quoted text is represented as a distinct element in USX,
					// however, the USFM quoted text may extend beyond the length of the
					// text body of the element identified by the marker.
					deferredQuoteUsfmModifies.Add(usfmModify);
				}
			}

			foreach (UsfmModify usfmModify
				in deferredQuoteUsfmModifies.OrderByDescending(q => q.QuotedText.Length))
			{
				MarkupQuote(quoteVerseRef, rootElement, usfmModify);
			}

			// The root element is still null when no addition found a verse. The XML document is
			// then left as it was.
			if (rootElement != null && rootElement.Document != null)
			{
				xmlDocument.Load(rootElement.Document.CreateReader());
			}
		}

		/// <summary>
		/// Adds the attachment id to the element identified by the marker
		/// within the verse.
		/// This overload only handles the case where the marker is set.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		private void AddAttachmentIdToElementIdentifiedByMarker(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify)
		{
			var elementIdentifiedByMarker
				= GetElementIdentifiedByMarker(verseRef, rootElement, usfmModify);
			if (elementIdentifiedByMarker == null)
			{
				return;
			}

			var isCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
			AddAttachmentIdToElement(elementIdentifiedByMarker, usfmModify.Guid.ToString(), isCut);
		}

		/// <summary>
		/// Determines the parent element of the element identified by the marker
		/// for this usfm modifier and marksup the appropriate quote within that
		/// parent using the attachment id for this usfm modifier.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		internal void MarkupQuote(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify)
		{
			var elementIdentifiedByMarker
				= GetElementIdentifiedByMarker(verseRef, rootElement, usfmModify);
			if (elementIdentifiedByMarker == null)
			{
				return;
			}

			XElement elementIdentifiedByMarkerParentElement = elementIdentifiedByMarker.Parent;

			// should never happen, but just in case
			if (elementIdentifiedByMarkerParentElement == null)
			{
				return;
			}

			// based on newer version of Paratext it is possible that a modification can
			// end before the end of the verse
			bool startFromEnd = true;
			if (usfmModify.Attachment.Type == AttachmentType.Selection)
			{
				// A selection searches backward from the marker element unless the caller is
				// placed before the selection. A word searches backward only when it has
				// before-context.
				startFromEnd = !usfmModify.Attachment.PlaceCallerBeforeSelection.HasValue
							   || !usfmModify.Attachment.PlaceCallerBeforeSelection.Value;
			}
			else if (usfmModify.Attachment.Type == AttachmentType.Word)
			{
				startFromEnd = usfmModify.Attachment.BeforeContext != null;
			}


			string quotedText = usfmModify.QuotedText;
			if (string.IsNullOrEmpty(quotedText))
			{
				return;
			}

			Func<string, string, bool> checkLooselyMatch = (textContext, textToSearch) =>
			{
				int matchLength;
				int ind = StudyBibleUtils.FindTextContentIndexIgnoringPunctuationDifferences(this._scrText.CharacterCategorizer, textContext, 0, textToSearch, out matchLength);
				return ind != -1;
			};

			// Text inside notes is left out, so quoted text is never matched inside a footnote.
			Func<IEnumerable<XNode>, IEnumerable<XText>> texts = nodes =>
				nodes
					.Where(
						x => x.NodeType == XmlNodeType.Text
							 && x.Ancestors()
								 .Select(node => node.Name.LocalName)
								 .All(name => name != "note"))
					.Cast<XText>();

			Debug.Assert(!quotedText.Contains(@"\n"), "quotedText with newlines");
			Debug.Assert(!quotedText.Contains(Environment.NewLine), "quotedText with newlines");

			// Searching backward uses the nodes before the marker element, nearest first.
			// Searching forward skips the marker element and all of its descendants.
			IEnumerable<XNode> descendantNodes = startFromEnd
				? elementIdentifiedByMarkerParentElement.DescendantNodes()
					.TakeWhile(x => !x.Equals(elementIdentifiedByMarker))
					.Reverse()
				: elementIdentifiedByMarkerParentElement.DescendantNodes()
					.SkipWhile(x => !x.Equals(elementIdentifiedByMarker))
					.Skip(1 + elementIdentifiedByMarker.DescendantNodes().Count());

			// The search stops at the next verse element, so a quote is never matched in a
			// different verse.
			descendantNodes = descendantNodes.TakeWhile(
				x => x.NodeType != XmlNodeType.Element || ((XElement)x).Name != "verse");

			foreach (XText textNode in texts(descendantNodes).ToArray())
			{
				// Quotes are matched within a single text node only. A quote that spans an inline
				// element boundary is not found exactly, and only the loose match can find it.
				if (textNode.Value.Contains(quotedText) ||
					(checkLooselyMatch(quotedText, textNode.Value)))
				{
					var originalText = textNode.Value;

					int startIndex = startFromEnd
						? originalText.LastIndexOf(
							quotedText,
							System.StringComparison.Ordinal)
						: originalText.IndexOf(
							quotedText,
							System.StringComparison.Ordinal);

					// If our results are -1 that means that we must be doing a loose match
					int matchLength = 0;
					// An exact match was not found, so this must be a loose match. The returned
					// matchLength may differ from the length of the quoted text, because
					// punctuation differences are ignored.
					if (startIndex == -1)
					{
						startIndex = StudyBibleUtils.FindTextContentIndexIgnoringPunctuationDifferences(this._scrText.CharacterCategorizer, quotedText, 16777215u, originalText, out matchLength);
					}
					// If this loose match also returned -1 then, well, this quote isn't here at all.
					if (startIndex == -1)
					{
						return;
					}
					// Use matchLength from looseMatch if we found a loose match, quotedText.Length otherwise
					if (matchLength == 0)
					{
						matchLength = quotedText.Length;
					}

					// The text node is split into left text, a quote element and right text. For
					// example, "abcdef" with "cd" at index 2 becomes "ab", <quote>cd</quote> and
					// "ef".
					var leftText = new XText(originalText.Substring(0, startIndex));
					var quoteElement = new XElement(
						"quote",
						new XText(originalText.Substring(startIndex, matchLength)));
					quoteElement.SetAttributeValue("attachmentId", usfmModify.Guid);
					var rightText = new XText(originalText.Substring(startIndex + matchLength));

					textNode.AddBeforeSelf(leftText);
					textNode.AddBeforeSelf(quoteElement);
					textNode.AddBeforeSelf(rightText);
					textNode.Remove();

					// Only the first matching text node is marked up. Each quote is marked once.
					return;
				}
			}
		}

		/// <summary>
		/// Adds the attachment identifier to element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="id">The identifier.</param>
		/// <param name="iscut">if set to <c>true</c> [iscut].</param>
		private static void AddAttachmentIdToElement(
			XElement element,
			string id,
			bool iscut)
		{
			element.SetAttributeValue("attachmentId", id);
			element.SetAttributeValue("id", id);
			element.SetAttributeValue("usfmModify", iscut ? "addedcut" : "added");
		}

		/// <summary>
		/// Adds the attachment identifier to element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="attachmentId">The attachment identifier.</param>
		/// <param name="attachmentOffset">The attachment offset.</param>
		private static void AddAttachmentIdToElement(
			XElement element,
			string attachmentId,
			int attachmentOffset)
		{
			element.SetAttributeValue("attachmentId", attachmentId);
			element.SetAttributeValue("attachmentOffset", attachmentOffset);
			element.SetAttributeValue("usfmModify", "addednotcuttable");
		}

		/// <summary>
		/// Adds word or selection level attachments to the USX.
		/// </summary>
		/// <param name="verseRef">The verse reference to use for finding elements.</param>
		/// <param name="foundVerseRef">The actual verse reference of the element found.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <param name="paneCode">Code identifying the pane.</param>
		private void MarkupDisconnectedWordLevelAttachments(
			VerseRef verseRef,
			VerseRef foundVerseRef,
			XElement rootElement,
			UsfmModify usfmModify,
			int paneCode)
		{
			var elementIdentifiedByMarker
				= GetElementIdentifiedByMarker(verseRef, rootElement, usfmModify);
			if (elementIdentifiedByMarker == null)
			{
				return;
			}

			if (usfmModify.Attachment.Type == AttachmentType.Selection)
			{
				this.UpdateDisconnectEntry(
					usfmModify,
					newLocation =>
					{
						newLocation.DuplicatesIndex = 0;
						// The new location points just after the verse marker. For verse "12", the
						// before-context is "\v 12 " and StartPosition is 2 + 4 = 6.
						newLocation.StartPosition = foundVerseRef.Verse.Length + 4;
						newLocation.BeforeContext = @"\v " + foundVerseRef.Verse + @" ";
						newLocation.SelectedText = "";
						newLocation.AfterContext = "";
						newLocation.VerseRefStr = foundVerseRef.ToString();
					});
			}

			var isCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
			string usfmModifyValue = isCut ? "disconnectedcut" : "disconnected";

			// Mark this element as being part of the current verse
			if (this._scrText.StudyBibleOperations.IsCurrentDisconnect(paneCode, usfmModify))
			{
				usfmModifyValue += " currentDisconnect";
			}

			elementIdentifiedByMarker.SetAttributeValue("usfmModify", usfmModifyValue);
			elementIdentifiedByMarker.SetAttributeValue("attachmentId", usfmModify.Guid);
			elementIdentifiedByMarker.SetAttributeValue("id", usfmModify.Guid);
		}

		/// <summary>
		/// Tries to find an element identified by the marker using both the
		/// GUID as the id to search for and as a fallback, the first element
		/// matching a flexible type.
		/// NOTE: This can return <c>null</c>.
		/// </summary>
		/// <param name="verseRef">The verse reference to use as a fallback.</param>
		/// <param name="rootElement">The root element to use as a fallback.</param>
		/// <param name="usfmModify">The usfm modify to use as a fallback.</param>
		/// <returns>Element identified by the marker.</returns>
		private XElement GetElementIdentifiedByMarker(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify)
		{
			// An element that already carries this addition's Guid as its id is used first, before
			// any content matching.
			var elementIdentifiedByMarker
				= rootElement.XPathSelectElement($@"//*[@id = '{usfmModify.Guid}']");
			if (elementIdentifiedByMarker != null)
			{
				return elementIdentifiedByMarker;
			}

			// Verse elements are matched from the strictest test to the loosest: an exact deep
			// match, then one that ignores no attributes, then one that ignores status, then one
			// that also ignores the markup attributes written by this class.
			var verseElements = GetElementsContainedInVerse(verseRef, rootElement).ToArray();

			if (!verseElements.Any())
			{
				// Sometimes, eg. when a USFM Modifier inserts a paragraph marker
				// to force a section to start on a new paragraph, the verse element
				// is _closed_ at the beginning of the same verse.  When this is the case
				// closing this verse and re-opening it in a new element will cause
				// catastrophic problems for paragraphs (in the shortest case,
				// a less catastrophic problem in translators notes later when the
				// inserted sections begin to overlap existing translators notes.
				// We really need a solid approach to anchoring for these cases but,
				// in the meantime, this appears to avoid catastrophic failure.
				verseElements = GetElementsContainedInVerse(verseRef, rootElement, false).ToArray();
			}

			// The addition's own USFM is converted, and its first element is what is searched for
			// among the verse's elements.
			var xDocument = ConvertUsfmToUsx(usfmModify.UsfmContent);
			var xElement = GetRootXElement(xDocument).FirstNode as XElement;
			if (xElement == null)
			{
				return null;
			}

			var identifiedByAttachmentId
				= verseElements.FirstOrDefault(x => XNode.DeepEquals(x, xElement));
			if (identifiedByAttachmentId == null)
			{
				identifiedByAttachmentId
					= verseElements.FirstOrDefault(x => CustomDeepEquals(x, xElement));
			}

			if (identifiedByAttachmentId == null)
			{
				// Match on everything but status
				identifiedByAttachmentId
					= verseElements.FirstOrDefault(x => CustomDeepEquals(x, xElement, "status"));
			}

			return identifiedByAttachmentId ?? verseElements.FirstOrDefault(x =>
					   CustomDeepEquals(
						   x,
						   xElement,
						   "attachmentId",
						   "id",
						   "usfmModify",
						   "status"));
		}

		/// <summary>
		/// Customized deep equals -- necessary because we need to ignore certain attributes as
		/// well as to not compare any status attribute when if doing so will not match.
		/// Note that this method is limited in that (1) there are no element names to ignore,
		/// and (2) there are no node types other than XElement. Since we know what rules
		/// we are using are, we can simplify the comparison down to the bare necessities here.
		/// </summary>
		/// <param name="lhs">Left-hand-side of comparison</param>
		/// <param name="rhs">Right-hand-side of comparison</param>
		/// <param name="attributeToIgnore">Zero-to-many attributes to not compare.</param>
		/// <returns>True if there were no differences in the comparison.</returns>
		private static bool CustomDeepEquals(XElement lhs, XElement rhs, params string[] attributeToIgnore)
		{
			// Both sides are compared by child elements and attributes only. Text content and
			// child nodes that are not elements are not compared.
			if (lhs == rhs)
				return true;
			if (lhs == null || rhs == null)
				return false;
			if (lhs.Name.Equals(rhs.Name) == false)
				return false;
			if (lhs.HasElements != rhs.HasElements)
				return false;
			if (lhs.Elements().Count() != rhs.Elements().Count())
				return false;

			// As documented, check everything except the attributes to ignore.
			if (!lhs.Attributes().Where(x => !attributeToIgnore.Contains(x.Name.LocalName))
				.All(x => rhs.Attributes().Any(y => (y.Name == x.Name) && (y.Value == x.Value))))
				return false;

			// We don't ignore elements so method returns false if every element within doesn't match
			var lhsElements = lhs.Elements().ToArray();
			var rhsElements = rhs.Elements().ToArray();
			for (var i = 0; i < lhsElements.Count(); ++i)
			{
				if (!CustomDeepEquals(lhsElements[i], rhsElements[i], attributeToIgnore))
					return false;
			}

			// No differences found in comparison, 'X' out!
			return true;
		}


		/// <summary>
		/// This matches "\ef ", "\efe " and "\ex " together with their trailing space.
		/// MarkupAnyNotes uses the match positions as note offsets.
		/// </summary>
		static Regex extendedNoteMarkersRegex = new Regex(@"(\\e[fx]e? )", RegexOptions.Compiled);

		/// <summary>
		/// Finds the index of extended note markers.
		/// </summary>
		/// <param name="usfmContent">Content of the usfm.</param>
		/// <returns>IEnumerable of matches</returns>
		internal static IEnumerable<int> IndexOfExtendedNoteMarkers(string usfmContent)
		{
			int startIndex = 0;

			// A marker on its own with no content yields offset 0, because the regex needs a
			// trailing space.
			if (usfmContent == @"\ef" || usfmContent == @"\efe" || usfmContent == @"\ex")
			{
				// note content may be blank
				yield return 0;
				yield break;
			}

			// cut the searching early if the string does not contain
			if (usfmContent.IndexOf(@"\ef ", startIndex, StringComparison.Ordinal) == -1
				&& usfmContent.IndexOf(@"\efe ", startIndex, StringComparison.Ordinal) == -1
				&& usfmContent.IndexOf(@"\ex ", startIndex, StringComparison.Ordinal) == -1)
			{

				// the usfm doesn't contain the extended notes, return empty
				yield break;
			}

			var matches = extendedNoteMarkersRegex.Matches(usfmContent);

			foreach (Match match in matches)
			{
				yield return match.Index;
			}
		}

		/// <summary>
		/// Finds the element within the verse that contains the sidebar element.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="matchElement">The match element.</param>
		/// <returns>XElement within the verse that contains the sidebar</returns>
		private XElement ElementContainingSidebar(
			VerseRef verseRef,
			XElement rootElement,
			XElement matchElement)
		{
			var containingElement = GetElementsContainedInVerse(verseRef, rootElement)
				.FirstOrDefault(
					x => x.Name == matchElement.Name
						 && x.Value.SameIgnoringDirectionMarkersAndExtraWhiteSpace(matchElement.Value)
						 && x.Parent != null && x.Parent.Name != "block");

			// may need to look for any strong match for non-exact (non-canonical nor consistent within verse) sidebars
			if (containingElement == null)
			{
				containingElement = GetElementsContainedInVerse(verseRef, rootElement, false)
					.FirstOrDefault(
						x => x.Name == matchElement.Name
							 && x.Value.SameIgnoringDirectionMarkersAndExtraWhiteSpace(matchElement.Value)
							 && x.Parent != null && x.Parent.Name != "block");
			}

			// No element was found in this verse, so the search moves back one verse at a time. It
			// stops at verse 0 or below.
			if (containingElement != null || verseRef.VerseNum <= 0)
			{
				return containingElement;
			}

			// need to go back and find verse number if sidebar crosses the verse
			var previousVerseRef = new VerseRef(verseRef.BBBCCCVVV - 1, verseRef.Versification);
			return ElementContainingSidebar(previousVerseRef, rootElement, matchElement);
		}

		/// <summary>
		/// Marks up the sidebar element and adds it after the element containing
		/// the sidebar.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <param name="disconnected">True if the usfm modify has been disconnected.</param>
		/// <param name="paneCode"></param>
		private void MarkupSidebar(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify,
			bool disconnected,
			int paneCode)
		{

			// We don't just leave it in as a generic element because the
			// way the extension data is consumed by the USX rendering means
			// that we need it embedded inside of a node the usx to markdown utility
			// will be able to pick it up as an extension element. The name of the
			// sidebar element does not matter.

			string usfmContent = GetUsfmContentOrDefault(usfmModify);
			var xDocument = ConvertUsfmToUsx(usfmContent);
			XElement sidebarElement = GetRootXElement(xDocument);

			// The usfm marker is the element description
			// Search for the element within the {verse} that has
			// the matching {style} and {text content} attributes.
			XElement matchingElement = sidebarElement.FirstNode is XElement element
				? ElementContainingSidebar(verseRef, rootElement, element)
				: null;

			if (matchingElement == null)
			{
				var additionsForReportAsProblem = this._scrText.StudyBibleOperations.GetSelectedAdditions(x => x.Attachment.BookNum == usfmModify.Attachment.BookNum, false);
				var usx = new StringBuilder();
				rootElement.Nodes().ToList().ForEach(node => usx.Append(node.ToString()));

				StudyBibleUtils.ReportStudyBibleException(_scrText.Settings.TranslationInfo.BaseScrText, true, verseRef, additionsForReportAsProblem, usfmModify, "Could not find sidebar element in verse " + verseRef + " usx = " + usx);
				return;
			}

			// Notes that were marked up change only the LINQ copy, so the XML document is reloaded
			// from it before it is serialized.
			if (MarkupAnyNotes(usfmModify, sidebarElement, usfmContent))
			{
				xDocument.Load(sidebarElement.Document.CreateReader());
			}

			// The usfm because we don't know until load-time what kind of nesting might have occurred.
			var sidebarcontent = XElement.Parse(xDocument.OuterXml, LoadOptions.PreserveWhitespace).Nodes();

			// reference the sidebarcontent within a block so that the rendering can recognize the sidebar elements
			// even when the text of the sidebar repeates
			XElement block = XElement.Parse(@"<block/>");
			// The matched element is replaced by a block that holds the converted sidebar content.
			matchingElement.AddBeforeSelf(block);
			matchingElement.Remove();
			block.Add(sidebarcontent);

			var isCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
			block.SetAttributeValue("usfmModify", "sidebar");
			block.SetAttributeValue("attachmentId", usfmModify.Guid);
			block.SetAttributeValue("id", usfmModify.Guid);

			// offsetting to the actual element (issue with old code?)
			matchingElement = block.Elements().First(x => x.Name == "sidebar");
			matchingElement.SetAttributeValue("attachmentId", usfmModify.Guid);

			// put the actual class that styles the colors here so we
			// can change the rendering without rebuilding the additions
			matchingElement.SetAttributeValue("disconnected", disconnected ? "disconnected" : "");
			matchingElement.SetAttributeValue("markedAsCut", isCut ? "cut" : "");

			// If we are adding in a caller then attach it to the usx so that the rendering can pick it up
			bool addCaller = string.IsNullOrEmpty(usfmModify.Attachment.SelectedText);
			matchingElement.SetAttributeValue("addCaller", addCaller ? "true" : "false");
			if (addCaller)
			{
				// If no theme is set, the fixed file name is used instead.
				matchingElement.SetAttributeValue("icon", Paratext.Data.Themes.Theme.Current?.GetImageInfo("sidebar1").GetRepStr(true) ?? "sidebar1.png");
			}
		}

		/// <summary>
		/// Marks up any extended note elements within the result usx.
		/// Returns true if the xElement param contains any XML which
		/// may be out-of-sync with the underlying xDocument.
		/// </summary>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <param name="xElement">The sidebar element.</param>
		/// <param name="usfmContent">The usfm for calculating attachmentoffsets</param>
		private bool MarkupAnyNotes(UsfmModify usfmModify, XElement xElement, string usfmContent)
		{
			// The n-th extended note element gets the offset of the n-th marker match. Notes
			// beyond the number of matches get offset 0.
			var positionOfExtendedFootnoteMarkers = IndexOfExtendedNoteMarkers(usfmContent).ToArray();

			var notes = xElement.DescendantNodesAndSelf().Where(x => x.NodeType == XmlNodeType.Element)
				.Cast<XElement>()
				.Where(
					x =>
						x.Name == "note"
						&& StudyBibleUtils.IsExtendedFootnoteMarker(
							x.Attribute("style").Value)).ToList();

			int usfmOffsetNoteOffsetCounter = 0;
			foreach (XElement note in notes)
			{
				AddAttachmentIdToElement(
					note,
					usfmModify.Guid.ToString(),
					usfmOffsetNoteOffsetCounter < positionOfExtendedFootnoteMarkers.Length
						? positionOfExtendedFootnoteMarkers[usfmOffsetNoteOffsetCounter++]
						: 0);
			}

			return notes.Any();
		}

		/// <summary>
		/// Updates the disconnect entry for a usfm modify.
		/// </summary>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <param name="updateNewLocation">The update new location action.</param>
		/// <exception cref="System.ArgumentNullException">updateNewLocation is null.</exception>
		private void UpdateDisconnectEntry(UsfmModify usfmModify, Action<Attachment> updateNewLocation)
		{
			if (updateNewLocation == null)
			{
				throw new ArgumentNullException(nameof(updateNewLocation));
			}

			var entry = this._scrText.StudyBibleOperations.GetCachedDisconnectEntryForUsfmModify(usfmModify, false);
			if (entry == null)
			{
				// may be null in unit tests
				return;
			}

			// The change is made on a deep clone and stored as the displayed location. The
			// disconnected addition's own attachment stays unchanged.
			var newLocation = entry.DisconnectedAddition.Attachment.DeepClone();

			updateNewLocation(newLocation);

			entry.DisplayedLocation = newLocation;
		}

		/// <summary>
		/// Adds the paragraph level attachment to USX.
		/// The paragraph level attachment is either inserted after the designated paragraph
		/// to be replaced with the content or added to the designated paragraph to be replaced.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <param name="disconnected">If true, the attachment is disconnected.</param>
		/// <param name="paneCode">Code identifying the pane.</param>
		/// <param name="exact">If true, find exact matching element; otherwise the element to insert before.</param>
		private void AddParagraphLevelAttachmentToUsx(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify,
			bool disconnected,
			int paneCode,
			bool exact = true)
		{
			// Paragraphs in sidebars, or directly in blocks that are not hidden or replaced, are
			// left out, so additions never target paragraphs inserted by other additions.
			var verseElements = GetElementsContainedInVerse(verseRef, rootElement, exact).ToArray();
			var sidebars = verseElements.Where(x => x.Name == "sidebar").ToArray();
			var blocks
				= verseElements.Where(
					x => x.Name == "block"
						 && x.Attribute("usfmModify")?.Value != "hidden"
						 && x.Attribute("usfmModify")?.Value != "replaced"
					).ToArray();
			string marker = usfmModify.Attachment.UsfmMarker;
			// GetMarkers can change marker through ref. When marker is null, any para with a style
			// attribute matches.
			string[] markers = StudyBibleUtils.GetMarkers(ref marker);
			XElement[] paras = verseElements.Where(
				x => (x.Name == "para" || x.Name == "chapter") &&
					 (x.Attribute("status") == null ||
					  x.Attribute("status").Value != "unknown") &&
					 !sidebars.Any(s => s.Descendants().Contains(x)) &&
					 !blocks.Any(b => b.Elements().Contains(x))
				).ToArray();
			var parasIdentifiedByMarkers = paras.Where(
				x => x.Attributes().Count(
								 a => a.Name.LocalName == "style"
									  && (marker == null || marker == a.Value)) > 0).ToArray();

			XElement elementIdentifiedByMarker;

			// Edge case: there is no para at a section heading before a verse number was setup.
			if (!parasIdentifiedByMarkers.Any())
			{
				if (!paras.Any())
				{
					if (exact)
					{
						AddParagraphLevelAttachmentToUsx(verseRef, rootElement, usfmModify, disconnected, paneCode, false);
					}

					return;
				}

				elementIdentifiedByMarker = paras.First();
				this.UpdateDisconnectEntry(
					usfmModify,
					newLocation =>
					{
						newLocation.UsfmMarker = paras.Attributes().Where(
							a => a.Name.LocalName == "style").Select(a => a.Value)
							.First();
						newLocation.DuplicatesIndex = 0;
						newLocation.DuplicatesTotal = (uint)paras.Attributes().Where(
							a => a.Name.LocalName == "style").Count(
							a => a.Value == newLocation.UsfmMarker);
					});
			}
			else if (parasIdentifiedByMarkers.Count() <= usfmModify.Attachment.DuplicatesIndex)
			{
				elementIdentifiedByMarker = parasIdentifiedByMarkers.Last();
				this.UpdateDisconnectEntry(
					usfmModify,
					newLocation =>
					{
						newLocation.UsfmMarker = paras.Attributes().Where(
							a => a.Name.LocalName == "style").Select(a => a.Value)
							.First();
						newLocation.DuplicatesIndex = (uint)(parasIdentifiedByMarkers.Length - 1);
						newLocation.DuplicatesTotal = (uint)parasIdentifiedByMarkers.Length;
					});
			}
			else if (parasIdentifiedByMarkers.Count() != usfmModify.Attachment.DuplicatesTotal && disconnected)
			{
				elementIdentifiedByMarker = parasIdentifiedByMarkers.ToArray()[usfmModify.Attachment.DuplicatesIndex];
				this.UpdateDisconnectEntry(
					usfmModify,
					newLocation =>
					{
						if (!newLocation.MultipleMarkerAttachment)
						{
							newLocation.DuplicatesTotal = (uint)parasIdentifiedByMarkers.Length;
						}
						else
						{
							// For attachments with several markers, only the first total in the
							// space-separated list is replaced. "3 1" becomes "2 1" when 2 paras
							// are found.
							newLocation.DuplicatesTotals
							= newLocation.DuplicatesTotals.Split(new char[0], StringSplitOptions.RemoveEmptyEntries).Skip(1)
							.Aggregate(parasIdentifiedByMarkers.Length.ToString(), (s, s1) => s + " " + s1);
						}
					});
			}
			else
			{
				elementIdentifiedByMarker = parasIdentifiedByMarkers.ToArray()[usfmModify.Attachment.DuplicatesIndex];
			}

			if (elementIdentifiedByMarker == null)
			{
				return;
			}

			XElement[] elementsHavingSameMarker = new[] { elementIdentifiedByMarker };
			// An attachment with several markers spans as many consecutive paras, starting at the
			// matched one. If their styles differ from the markers, the displayed location is
			// updated.
			if (markers.Count() > 1)
			{
				var collectHavingSameMarker
					= paras.SkipWhile(x => x != elementIdentifiedByMarker).ToArray();
				int collectStart = collectHavingSameMarker.Count();
				int collectSize = markers.Count();
				elementsHavingSameMarker
					= collectHavingSameMarker.Take(collectSize).ToArray();
				var parasMarkers = SelectParaMarkers(elementsHavingSameMarker).ToArray();
				if (!parasMarkers.SequenceEqual(markers))
				{
					this.UpdateDisconnectEntry(
						usfmModify,
						newLocation =>
						{
							newLocation.UsfmMarker = parasMarkers.Aggregate("", (a, b) => a + " " + b).Trim();
							newLocation.DuplicatesTotal = (uint)parasIdentifiedByMarkers.Length;
							newLocation.DuplicatesIndex = 0;
						});
				}
			}

			// When the para is already inside a block, the outermost block is used, so new markup
			// never nests inside another addition's block.
			while (elementIdentifiedByMarker.Parent?.Name == "block")
			{
				// they are nested inside of block already, so need to search for another element within the verse
				// {skip non-matching child elements}
				elementIdentifiedByMarker = elementIdentifiedByMarker.Parent;
			}

			if (usfmModify.Type == ModificationType.AddParagraph)
			{
				// Mark up the paragraph.
				string usfmContent = GetUsfmContentOrDefault(usfmModify);
				var xDocument = ConvertUsfmToUsx(usfmContent);
				XElement paraElement = GetRootXElement(xDocument);
				if (MarkupAnyNotes(usfmModify, paraElement, usfmContent))
				{
					xDocument.Load(paraElement.Document.CreateReader());
				}

				// Might parse a series of XElements (start and end elements for nesting).
				var parsedMarkedUpUsx
					= XElement.Parse(xDocument.OuterXml, LoadOptions.PreserveWhitespace)
						.Nodes();

				// reference the parsedMarkedUpUsx within a block so that the rendering can recognize the elements
				// even when the text of that repeates
				// block is new in 7.9
				XElement block1 = XElement.Parse(@"<block/>");
				elementIdentifiedByMarker.AddBeforeSelf(block1);
				block1.Add(parsedMarkedUpUsx);

				bool b1IsCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
				if (disconnected)
				{
					string usfmModify1val = b1IsCut ? "disconnectedcut" : "disconnected";

					// Mark this element as being part of the current verse
					if (this._scrText.StudyBibleOperations.IsCurrentDisconnect(paneCode, usfmModify))
					{
						usfmModify1val += " currentDisconnect";
					}

					block1.SetAttributeValue("usfmModify", usfmModify1val);
				}
				else
				{
					block1.SetAttributeValue("usfmModify", b1IsCut ? "addedcut" : "added");
				}

				// Not to be confused with the id of the object doing the modification,
				// this ties the markup to the unique usfm modifier id.
				block1.SetAttributeValue("attachmentId", usfmModify.Guid);
				block1.SetAttributeValue("id", usfmModify.Guid);
			}
			else if (usfmModify.Type == ModificationType.ReplaceParagraph)
			{
				// Mark up the paragraph.
				string usfmContent = GetUsfmContentOrDefault(usfmModify);
				var xDocument = ConvertUsfmToUsx(usfmContent);
				XElement paraElement = GetRootXElement(xDocument);
				if (MarkupAnyNotes(usfmModify, paraElement, usfmContent))
				{
					xDocument.Load(paraElement.Document.CreateReader());
				}

				XElement removedElementsWrap = XElement.Parse(@"<block/>");
				removedElementsWrap.SetAttributeValue("attachmentId", usfmModify.Guid);
				var isIsCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
				removedElementsWrap.SetAttributeValue(
					"usfmModify", isIsCut ? "replacedcut" : disconnected ? "missingreplaced" : "replaced");

				// Might parse a series of XElements (start and end elements for nesting).
				var parsedMarkedUpUsx
					= XElement.Parse(xDocument.OuterXml, LoadOptions.PreserveWhitespace)
						.Nodes();

				XElement insertedElementsWrap = XElement.Parse(@"<block/>");
				insertedElementsWrap.SetAttributeValue("attachmentId", usfmModify.Guid);
				insertedElementsWrap.SetAttributeValue("id", usfmModify.Guid);

				// Mark this element as being part of the current verse
				if (disconnected)
				{
					string usfmModifyValue = isIsCut ? "disconnectedcut" : "disconnectedreplace";
					if (this._scrText.StudyBibleOperations.IsCurrentDisconnect(paneCode, usfmModify))
					{
						usfmModifyValue += " currentDisconnect";
					}

					insertedElementsWrap.SetAttributeValue("usfmModify", usfmModifyValue);
				}
				else
				{
					insertedElementsWrap.SetAttributeValue("usfmModify", isIsCut ? "replacecut" : "replace");
				}

				// The replacement content comes first, followed by the wrap that holds the
				// original paras.
				insertedElementsWrap.AddFirst(parsedMarkedUpUsx);
				insertedElementsWrap.Add(removedElementsWrap);

				elementIdentifiedByMarker.AddAfterSelf(insertedElementsWrap);

				// If it's not disconnected, then the paragraph needs to be replaced.  Thus, remove the original
				// paragraph, and embed it inside of the removed elements wrap.
				if (!disconnected)
				{
					foreach (var element in elementsHavingSameMarker)
					{
						element.Remove();
					}

					// Every para is detached first and only then added to the wrap. The loop would
					// otherwise be changing the sibling list it depends on.
					foreach (var element in elementsHavingSameMarker)
					{
						removedElementsWrap.Add(element);
					}
				}
			}
			else if (usfmModify.Type == ModificationType.HideParagraph)
			{
				// Just add wrapping block <---> element for paragraph hiding.
				XElement hiddenElementsWrap = XElement.Parse(@"<block/>");
				elementIdentifiedByMarker.AddAfterSelf(hiddenElementsWrap);
				if (!disconnected)
				{
					foreach (var element in elementsHavingSameMarker)
					{
						hiddenElementsWrap.Add(element);
					}
				}

				string usfmModifyHidden = disconnected ? "disconnectedhidden" : "hidden";

				// Mark this element as being part of the current verse
				if (disconnected && this._scrText.StudyBibleOperations.IsCurrentDisconnect(paneCode, usfmModify))
				{
					usfmModifyHidden += " currentDisconnect";
				}

				hiddenElementsWrap.SetAttributeValue("usfmModify", usfmModifyHidden);

				// Not to be confused with the id of the object doing the modification,
				// this ties the markup to the unique usfm modifier id.
				hiddenElementsWrap.SetAttributeValue("attachmentId", usfmModify.Guid);
				hiddenElementsWrap.SetAttributeValue("id", usfmModify.Guid);
				if (!disconnected)
				{
					foreach (var element in elementsHavingSameMarker)
					{
						element.Remove();
					}
				}
			}
			else if (usfmModify.Type != ModificationType.AddSidebar)
			{
				// Sidebars are handled before this method is called, so they are excluded here and
				// do not throw.
				throw new NotImplementedException(usfmModify.Type.ToString());
			}
		}

		/// <summary>
		/// Selects the para markers.
		/// </summary>
		/// <param name="parasIdentifiedByMarkers">The paras identified by markers.</param>
		/// <returns>List of para markers.</returns>
		private IEnumerable<string> SelectParaMarkers(XElement[] parasIdentifiedByMarkers)
		{
			foreach (var x in parasIdentifiedByMarkers)
			{
				XAttribute attr
					= x.Attributes().FirstOrDefault(
						a => a.Name.LocalName == "style");
				if (attr != null && StudyBibleUtils.CheckParaType(_scrText.DefaultStylesheet, attr.Value))
					// special check to filter out simple verse number paragraphs.
				{
					yield return attr.Value;
				}
				else
				{
					// The list stops at the first para that is not a paragraph type, so the
					// comparison with the markers fails.
					yield break;
				}
			}
		}

		/// <summary>
		/// Adds the paragraph at verse end to usx.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		private void AddParagraphAtVerseEndToUsx(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify)
		{
			// Finds the para that is inside the {verse}.
			var targetElement
				= GetElementsContainedInVerse(verseRef, rootElement).LastOrDefault();

			while (targetElement != null && targetElement.Name != "para")
			{
				targetElement = targetElement.Parent;
			}

			if (targetElement == null)
			{
				return;
			}

			var unmodifiedParaElement = targetElement;

			// Goes to the last of any {block} siblings following the para; otherwise
			// uses an enclosing {block} if there is one.
			var nextNode = unmodifiedParaElement;
			// The new block goes after the last block that directly follows the para, so additions
			// already placed at verse end keep their order.
			while (nextNode.NextNode is XElement sibling && sibling.Name == "block")
			{
				nextNode = sibling;
			}

			if (nextNode != null && nextNode.Name == "block")
			{
				targetElement = nextNode;
			}
			else
			{
				nextNode = unmodifiedParaElement.Parent;
				while (nextNode != null && nextNode.Name != "block")
				{
					nextNode = nextNode.Parent;
				}

				if (nextNode != null && nextNode.Name == "block")
				{
					targetElement = nextNode;
				}
			}

			// Mark up the paragraph.
			string usfmContent = GetUsfmContentOrDefault(usfmModify);
			var xDocument = ConvertUsfmToUsx(usfmContent);
			XElement paraElement = GetRootXElement(xDocument);
			if (MarkupAnyNotes(usfmModify, paraElement, usfmContent))
			{
				xDocument.Load(paraElement.Document.CreateReader());
			}

			// Might parse a series of XElements (start and end elements for nesting).
			var parsedMarkedUpUsx
				= XElement.Parse(xDocument.OuterXml, LoadOptions.PreserveWhitespace)
					.Nodes();

			// block is new in 7.9
			XElement blocknode = XElement.Parse("<block/>");
			targetElement.AddAfterSelf(blocknode);
			blocknode.Add(parsedMarkedUpUsx);
			bool cIsCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
			blocknode.SetAttributeValue("usfmModify", cIsCut ? "addedcut" : "added");

			// Not to be confused with the id of the object doing the modification,
			// this ties the markup to the unique usfm modifier id.
			blocknode.SetAttributeValue("attachmentId", usfmModify.Guid);
			blocknode.SetAttributeValue("id", usfmModify.Guid);
		}

		/// <summary>
		/// Adds the note level attachment to USX.
		/// The note level attachment is either inserted after the designated note
		/// to be replaced with the content or added to the designated note to be replaced.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <param name="disconnected">If true, the attachment is disconnected.</param>
		/// <param name="paneCode">Code identifying the pane.</param>
		/// <param name="exact">If true, find exact matching element; otherwise the element to insert before.</param>
		private void AddNoteLevelAttachmentToUsx(
			VerseRef verseRef,
			XElement rootElement,
			UsfmModify usfmModify,
			bool disconnected,
			int paneCode,
			bool exact = true)
		{
			var verseElements = GetElementsContainedInVerse(verseRef, rootElement, exact).ToArray();
			var sidebars = verseElements.Where(x => x.Name == "sidebar").ToArray();
			var blocks
				= verseElements.Where(
					x => x.Name == "block"
						 && x.Attribute("usfmModify")?.Value != "hiddennote"
						 && x.Attribute("usfmModify")?.Value != "replacenote"
						 && x.Attribute("usfmModify")?.Value != "replacednote"
						).ToArray();
			string marker = usfmModify.Attachment.UsfmMarker;
			XElement[] notes = verseElements.Where(
				x => x.Name == "note" &&
					 (x.Attribute("status") == null || x.Attribute("status").Value != "unknown") &&
					 !sidebars.Any(s => s.Descendants().Contains(x)) &&
					 !blocks.Any(b => b.Descendants().Contains(x))
			).ToArray();
			var notesIdentifiedByMarkers = notes.Where(
					x => x.Attributes().Any(a => a.Name.LocalName == "style" && marker == a.Value)
				).ToArray();

			XElement elementIdentifiedByMarker;

			if (!notesIdentifiedByMarkers.Any())
			{
				// Edge case: there is no note at a start of a verse.
				if (!notes.Any())
				{
					// With no notes at all, the first element of the verse is used. This throws if
					// the verse has no elements.
					elementIdentifiedByMarker = verseElements[0];
				}
				else
				{
					elementIdentifiedByMarker = notes.First();
					this.UpdateDisconnectEntry(
						usfmModify,
						newLocation =>
						{
							newLocation.UsfmMarker = notes.Attributes().Where(
								a => a.Name.LocalName == "style").Select(
								a => a.Value).First();
							newLocation.DuplicatesIndex = 0;
							newLocation.DuplicatesTotal = (uint)notes.Attributes().Where(
								a => a.Name.LocalName == "style").Count(
								a => a.Value == newLocation.UsfmMarker);
						});
				}
			}
			else if (notesIdentifiedByMarkers.Count() <= usfmModify.Attachment.DuplicatesIndex)
			{
				elementIdentifiedByMarker = notesIdentifiedByMarkers.Last();
				this.UpdateDisconnectEntry(
					usfmModify,
					newLocation =>
					{
						newLocation.UsfmMarker = notes.Attributes().Where(
							a => a.Name.LocalName == "style").Select(
							a => a.Value).First();
						newLocation.DuplicatesIndex = (uint)(notesIdentifiedByMarkers.Length - 1);
						newLocation.DuplicatesTotal = (uint)notesIdentifiedByMarkers.Length;
					});
			}
			else if (notesIdentifiedByMarkers.Count() != usfmModify.Attachment.DuplicatesTotal && disconnected)
			{
				elementIdentifiedByMarker = notesIdentifiedByMarkers.ToArray()[usfmModify.Attachment.DuplicatesIndex];
				this.UpdateDisconnectEntry(
					usfmModify,
					newLocation =>
					{
						newLocation.DuplicatesTotal = (uint)notesIdentifiedByMarkers.Length;
					});
			}
			else
			{
				elementIdentifiedByMarker = notesIdentifiedByMarkers.ToArray()[usfmModify.Attachment.DuplicatesIndex];
			}

			if (elementIdentifiedByMarker == null)
			{
				return;
			}

			while (elementIdentifiedByMarker.Parent?.Name == "block")
			{
				// inside block already (and so may be inside another block...)
				// {skip non-matching child elements}
				elementIdentifiedByMarker = elementIdentifiedByMarker.Parent;
			}

			if (usfmModify.Type == ModificationType.ReplaceNote)
			{
				// Mark up the footnote.
				string usfmContent = GetUsfmContentOrDefault(usfmModify);
				var xDocument = ConvertUsfmToUsx(usfmContent);
				XElement footnoteElement = XElement.Parse(@"<block/>");
				var isIsCut = this._scrText.StudyBibleOperations.IsCutAddition(usfmModify);
				var parsedMarkedUpUsx
					= XElement.Parse(xDocument.OuterXml, LoadOptions.PreserveWhitespace)
						.Nodes();
				XElement insertedElementsWrap = XElement.Parse(@"<block/>");
				if (disconnected)
				{
					footnoteElement.SetAttributeValue(
						"usfmModify",
						isIsCut
							? "replacednotecut"
							: "missingreplacednote");
					string insertedElementsMod = isIsCut
						? "disconnectedreplacenotecut"
						: "disconnectedreplacenote";

					// Mark this element as being part of the current verse
					if (this._scrText.StudyBibleOperations.IsCurrentDisconnect(paneCode, usfmModify))
					{
						insertedElementsMod += " currentDisconnect";
					}

					insertedElementsWrap.SetAttributeValue("usfmModify", insertedElementsMod);
				}
				else
				{
					footnoteElement.SetAttributeValue(
						"usfmModify",
						isIsCut
							? "replacednotecut"
							: "replacednote");
					insertedElementsWrap.SetAttributeValue(
						"usfmModify",
						isIsCut
							? "replacenotecut"
							: "replacenote");
				}

				// Not to be confused with the id of the object doing the modification,
				// this ties the markup to the unique usfm modifier id.
				footnoteElement.SetAttributeValue("attachmentId", usfmModify.Guid);
				insertedElementsWrap.SetAttributeValue("attachmentId", usfmModify.Guid);
				insertedElementsWrap.SetAttributeValue("id", usfmModify.Guid);

				insertedElementsWrap.AddFirst(parsedMarkedUpUsx);
				insertedElementsWrap.Add(footnoteElement);

				elementIdentifiedByMarker.AddAfterSelf(insertedElementsWrap);

				// Only a connected replacement moves the original note into the replaced wrap. A
				// disconnected one leaves it where it was.
				if (!disconnected)
				{
					elementIdentifiedByMarker.Remove();
					footnoteElement.Add(elementIdentifiedByMarker);
				}
			}
			else if (usfmModify.Type == ModificationType.HideNote)
			{
				// Wrap the footnote.
				XElement footnoteHideElement = XElement.Parse(@"<block/>");
				elementIdentifiedByMarker.AddAfterSelf(footnoteHideElement);
				if (!disconnected)
				{
					// Add on a node that already has a parent adds a copy. The original is then
					// removed from its old place.
					footnoteHideElement.Add(elementIdentifiedByMarker);
					elementIdentifiedByMarker.Remove();
				}

				string usfmModify1val = disconnected
					? "disconnectedhiddennote"
					: "hiddennote";

				// Mark this element as being part of the current verse
				if (disconnected && this._scrText.StudyBibleOperations.IsCurrentDisconnect(paneCode, usfmModify))
				{
					usfmModify1val += " currentDisconnect";
				}

				footnoteHideElement.SetAttributeValue("usfmModify", usfmModify1val);
				footnoteHideElement.SetAttributeValue("attachmentId", usfmModify.Guid);
				footnoteHideElement.SetAttributeValue("id", usfmModify.Guid);
			}
			else
			{
				throw new NotImplementedException(usfmModify.Type.ToString());
			}
		}


		/// <summary>
		/// Gets the usfm content peristed in the usfm modify or
		/// a fallback basic paragraph when the usfm content is not known.
		/// </summary>
		/// <param name="usfmModify">The usfm modify.</param>
		/// <returns>Usfm content</returns>
		private static string GetUsfmContentOrDefault(UsfmModify usfmModify)
		{
			// Empty or whitespace content becomes an "\ip" paragraph, so conversion always has
			// something to parse.
			return string.IsNullOrWhiteSpace(usfmModify.UsfmContent)
				? @"\ip"
				: usfmModify.UsfmContent;
		}

		/// <summary>
		/// Gets the root XML element.
		/// </summary>
		/// <param name="xmlDocument">The XML document.</param>
		/// <returns>The root element.</returns>
		internal static XElement GetRootXElement(XmlDocument xmlDocument)
		{
			return XDocument.Load(new XmlNodeReader(xmlDocument)).Root;
		}

		/// <summary>
		/// Verses the match.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="val">The val.</param>
		/// <param name="exact">if set to <c>true</c> [exact].</param>
		/// <returns>True if the verse match.</returns>
		private static bool VerseMatch(VerseRef verseRef, string val, bool exact)
		{
			var verseRefClone = verseRef.Clone();
			verseRefClone.Verse = val;
			if (!exact)
			{
				// A loose match compares the numeric verse only, so "5a" matches verse 5. An exact
				// match also needs the same segment.
				return verseRefClone.BBBCCCVVV == verseRef.BBBCCCVVV;
			}

			return verseRefClone.Equals(verseRef);
		}

		/// <summary>
		/// Gets the elements contained in verse.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="rootElement">The root element.</param>
		/// <param name="exact">If true, the verse ref must match exactly; otherwise match
		/// a verse element to which the specified verse ref belongs.</param>
		/// <returns>Collection of element.</returns>
		private static IEnumerable<XElement> GetElementsContainedInVerse(VerseRef verseRef, XElement rootElement, bool exact = true)
		{
			IEnumerable<XElement> elements;
			if (verseRef.VerseNum > 0)
			{
				// The <verse> element is an empty element whose meaning does not extend beyond the
				// element itself. To determine the block of XML affected by the verse element,
				// find the sibling element after the verse to find the end of the block.
				elements
					= rootElement.Descendants()
						// Skip to matching verse element.
						.SkipWhile(
							x =>
								x.Name.LocalName != @"verse"
								|| x.Attributes()
									.Count(a => a.Name.LocalName == @"number" && VerseMatch(verseRef, a.Value, exact))
									== 0)
						// Read to the next verse element.
						.TakeWhile(
							x =>
								x.Name.LocalName != @"verse"
								|| x.Attributes()
									.Count(a => a.Name.LocalName == @"number" && VerseMatch(verseRef, a.Value, exact))
									!= 0);
			}
			else
			{
				// Verse value 0 is the end of the file.
				elements = rootElement.Descendants()
					// Skip to matching verse element.
					.TakeWhile(
						x =>
							x.Name.LocalName != @"verse"
							|| x.Attributes()
								.Count(
									a =>
										a.Name.LocalName == @"number"
										&& a.Value == 0.ToString(System.Globalization.CultureInfo.InvariantCulture)) != 0);
			}

			return elements;
		}
	}
}
