using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Adaptor;
using HelpSystem;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.StudyBible;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.StudyBible;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using Attachment = Paratext.Data.StudyBible.Attachment;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
    public class StudyBibleEditHandler : BasicEditHandler
    {
        private ScrText _scrText;
        private readonly UsfmSinglePaneControl _formattedEditorControl;
        private List<AdditionUpdate> _studyBibleAdditionsThatNeedPersisting = new List<AdditionUpdate>();
        private readonly MarkerDropdownEditHandler _markerDropdownEditHandler;
        private EditHandlerContext _context;
        private static ContextMenuStrip _contextMenu;
        private SelectionRestorer _oldSelection;

        /// <summary>Called whenever a study bible element, or footnote is clicked that may involve editable text</summary>
        public event ReadOnlyEditHandler.ReadonlyEnforcedDelegate BeforeReadOnlyEnforced = delegate { };
        public bool Enabled { get; set; } = true;
        public static Action<ScrText> OpenProjectPropertiesOnStudyBibleTab;
        #region Initialize/Finalize
        public StudyBibleEditHandler(UsfmSinglePaneControl editorControl, IHtmlEditorAdaptor htmlEditor, ScrText scrText, MarkerDropdownEditHandler markerDropdownEditHandler, EditHandlerContext context) : base(editorControl, htmlEditor)
        {
            _scrText = scrText;
            _formattedEditorControl = editorControl;
            _markerDropdownEditHandler = markerDropdownEditHandler;
            _context = context;
        }

        /// <summary>
        /// Each subscription here has a matching unsubscribe in Unbind; adding one without the
        /// other leaves a handler attached to a control after this handler goes away.
        /// </summary>
        public override void Bind()
        {
            // Note that any changes here need to be implemented in the corresponding Handler destructor
            _formattedEditorControl.BeforeReformat += editorControl_BeforeReformat;
            _formattedEditorControl.FocusLost += editorControl_LostFocus;
            htmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
            _formattedEditorControl.LinkClicked += FormattedEditorControlOnLinkClicked;
            _formattedEditorControl.SourceChanged += FormattedEditorControlOnSourceChanged;
        }

        private void FormattedEditorControlOnSourceChanged(object sender, EventArgs eventArgs)
        {
            // Only study bible sources carry additions; other panes are ignored.
            if (!(_formattedEditorControl.Usfm is StudyBibleSourceObject))
                return;

            var sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            var sbAdditions = sb.Additions;
            // Sync is deferred to the UI thread's queue, so it runs after the current source
            // change finishes. The list captured is the one current now.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                //Update .Approved attributes on the global disconnected markup to match the current SB content
                _scrText.StudyBibleOperations.SyncCachedGlobalDisconnects(sbAdditions);
            });
        }

        /// <summary>
        /// Cancels a pending cut by replaying the same path as a click on the cancel link, so any
        /// edit to the document ends the cut mode.
        /// </summary>
        private void SimulateCancelClick()
        {
            if (!(_formattedEditorControl.Usfm is StudyBibleSourceObject))
                return;

            var sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            var cutItem = _scrText.StudyBibleOperations.AdditionBeingCut;
            if (cutItem == null)
                return;

            //Actually the rawArg looks like cancel?f1b3360d-ef52-4383-83ed-aa6a84a8406e but the code strips off the ?
            //to separate it into a string array.  So we are faking the event args it expects to receive with the string it expects now.
            LinkClickedEventArgs args = new LinkClickedEventArgs("cancel?" + cutItem.Guid, null);
            HandleStudyBibleLinks(_scrText, ref sb, _context, args, _formattedEditorControl, _oldSelection, htmlEditor);
        }

        private void FormattedEditorControlOnLinkClicked(object sender, LinkClickedEventArgs linkClickedEventArgs)
        {
            // Note that this handler gets called if a user clicks on an embedded footnote, paragraph or block quote note.
            // If it's an embedded footnote, the link that's sent to the USFM formatter is a URL-encoded version which matches
            // the string the USFM editor put into the HTML id attribute of the visible caller in the editor.
            if (linkClickedEventArgs.RawArg != null)
            {
                var usfm = _formattedEditorControl.Usfm;
                if (usfm is StudyBibleSourceObject sb)
                {
                    // Project reference links pass through read-only enforcement first; a blocked
                    // event stops here and the link is not handled.
                    if (linkClickedEventArgs.RawArg.StartsWith("link:ref:prj:", StringComparison.OrdinalIgnoreCase))
                    {
                        ReadonlyEnforcedEventArgs rea = new ReadonlyEnforcedEventArgs(true);
                        BeforeReadOnlyEnforced(this, rea);
                        if (rea.EventBlocked)
                            return;
                    }

                    if (HandleStudyBibleLinks(_scrText, ref sb, _context, linkClickedEventArgs,
                        _formattedEditorControl, _oldSelection, htmlEditor))
                    {
                        // Assigning the rebuilt source back is what redisplays the editor; it is
                        // done only when the handler reports a change.
                        _formattedEditorControl.Usfm = sb;
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from srcElement and reports true if it or any ancestor has "note" as one of its
        /// space-separated class names; an exact token match, so "notes" does not count.
        /// </summary>
        private static bool IsNote(IHTMLElement srcElement)
        {
            for (var element = srcElement; element != null; element = element.parentElement)
            {
                if (element.className != null)
                {
                    if (element.className.Split(' ').Any(x => x.Equals("note")))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Puts the caret at the start of the addition whose link was clicked, so later edits and
        /// reformat restore a selection inside that addition. A null element or no selection leaves
        /// the selection untouched.
        /// </summary>
        private static void UpdateSelectionOnLinkClick(EditHandlerContext context, IHTMLElement srcElement)
        {
            if (srcElement == null)
                return;

            IHTMLTxtRange range = HtmlUtilities.GetSelection(srcElement.document as IHTMLDocument2);
            if (range == null)
                return;

            // Keep any current caret position in the element
            range.moveToElementText(srcElement.parentElement.parentElement);
            if (!IsNote(srcElement))
            {
                // For embedded footnotes, select the start. Otherwise it nets up selecting other items in the study
                // bible along with the three slashes
                range.collapse(true);
                // Three characters skip the three leading slashes of an embedded footnote, so the
                // caret lands inside the text.
                range.move("character", 3);
            }
            else
            {
                range.collapse(true);

                // If a note and the user clicked in an embedded footnote, the selection will incorrectly
                // extend past the footnote start and to the end of the footnote text.  Here we make it move forward
                // until the end-of-element is to the right of the selection start (or the start moves past the
                // end of the element).
                ScriptureSelection scriptureSelection = VerseRefHtmlUtilities.ConvertRangeToScriptureSelection(context.Reference, range,
                    context.PostProcessUsfm);
                // The search runs on the USFM after the collapsed caret, so the index counts
                // characters from the caret to the first closing note marker.
                int closingMarkerIndex = scriptureSelection.ContextAfter.IndexOf("\\ex*", StringComparison.Ordinal);
                int closingFootnoteIndex = scriptureSelection.ContextAfter.IndexOf("\\ef*", StringComparison.Ordinal);
                if (closingMarkerIndex != -1 || closingFootnoteIndex != -1)
                {
                    // Both IndexOf results are cast to uint so a -1 (not found) becomes
                    // uint.MaxValue and loses the Min; the step is the nearer closing marker that
                    // was found. Example: \ex* not found (-1) and \ef* at 12 gives a move of 12
                    // characters.
                    range.move("character", (int)Math.Min((uint)closingMarkerIndex, (uint)closingFootnoteIndex));
                }
            }
            range.select();
        }

        /// <summary>
        /// Parses a study bible link of the form action?guid (or embedfootnotemenu?guid_offset) and
        /// applies the action to the matching addition. Returns true only when source was rebuilt
        /// and the caller must assign it back to the editor; false means nothing to reassign, or
        /// the link was left for the default handler.
        /// </summary>
        internal static bool HandleStudyBibleLinks(ScrText scrText,
            ref StudyBibleSourceObject source,
            EditHandlerContext context,
            LinkClickedEventArgs linkClickedEventArgs,
            FormattedEditorControl formattedEditorControl = null,
            SelectionRestorer restorer = null,
            IHtmlEditorAdaptor htmlEditor = null)
        {
            // A link without '?' has fewer than two parameters and is left to the default handler,
            // as is any http: link.
            string[] parameters = linkClickedEventArgs.RawArg.Split('?');
            if (parameters.Length < 2 || linkClickedEventArgs.RawArg.StartsWith("http:", StringComparison.OrdinalIgnoreCase))
            {
                // Fall through to the default handler so that it can spin off a local or web browser
                return false;
            }

            //First URL parameter is the action
            string action = parameters[0];

            if (action == "help")
            {
                string topic = parameters[1];
                if (topic == "missingreplace" || topic == "missinghidden" || topic == "missingreplacenote" ||
                    topic == "missinghiddennote")
                {
                    Form form = formattedEditorControl?.FindForm();
                    if (form != null)
                        HelpSystemAccess.ShowHelpBrowserWindow(form, "c1c3b6f39d5b");
                }
                // Help links always return false, because the link has no addition guid and source
                // is unchanged.
                return false;
            }

            //Second URL parameter is the StudyBible Modification ID
            string argument = parameters[1];
            int footnoteOffset = 0;
            if (action == "embedfootnotemenu")
            {
                // The embedded footnote argument has exactly two parts, guid_offset, e.g.
                // "…-aa6a84a8406e_17" gives offset 17; any other shape or a non-integer offset
                // leaves the link unhandled.
                string[] footnoteParameters = parameters[1].Split('_');
                if (footnoteParameters.Length != 2)
                    return false;

                argument = footnoteParameters[0];
                if (!int.TryParse(footnoteParameters[1], out footnoteOffset))
                    return false;
            }

            if (!Guid.TryParse(argument, out Guid id))
            {
                Trace.TraceError("SB Link contains an invalid addition guid: {0}", linkClickedEventArgs.RawArg);
                return false;
            }

            //Find the UsfmModify item specified in the link URL
            List<UsfmModify> additions = source.Additions;
            // additions can be replaced with a copy that also holds an item found only in the
            // study bible operations, so the rebuilt source below must use this variable rather
            // than source.Additions.
            UsfmModify item = FindTargetItem(scrText, id, ref additions);
            if (item == null)
            {
                Trace.TraceError("SB Link references an addition not found in document {0}", id);
                return false;
            }

            bool considerDisconnectsChanges = false;

            // Menu and paste actions keep the current selection; paste restores the selection
            // saved on selectionchange before pasting.
            if (action != "paste" && action != "footnotemenu" && action != "embedfootnotemenu" &&
                action != "sidebarmenu")
            {
                UpdateSelectionOnLinkClick(context, linkClickedEventArgs.SrcElement);
            }

            switch (action)
            {
                case "cut":
                    scrText.StudyBibleOperations.AdditionBeingCut = item;
                    break;
                case "cutreplace":
                    //Figure out what kind of addition type we want this addition to turn into,
                    //then update the content in the USFM to reflect the new type.
                    item.Type = item.Attachment.Type == AttachmentType.Paragraph
                        ? ModificationType.HideParagraph
                        : ModificationType.HideNote;
                    item.SetUsfmContent(null, scrText, item.Attachment.BookNum);
                    break;
                case "delete":
                // Unhiding removes the hide addition itself, so it is handled the same as
                // deleting.
                case "unhide":
                    item.Deleted = true;
                    break;
                case "approve":
                    DisconnectEntry disconnectEntry = scrText.StudyBibleOperations.GetCachedDisconnectEntryForUsfmModify(item);
                    if (disconnectEntry == null)
                    {
                        VerseRef vr = item.Attachment.GetVerseRef(scrText);
                        StudyBibleUtils.ReportStudyBibleException(scrText.Settings.TranslationInfo.BaseScrText, true, vr, additions, item, "disconnectedEntry not found.");
                        // Without a cached disconnect entry there is nothing to approve; the
                        // problem is reported and source is left as it was.
                        return false;
                    }
                    StudyBibleUtilsUI.ApproveDisconnectedEntry(scrText, additions, disconnectEntry);
                    considerDisconnectsChanges = true;
                    break;
                case "cancel":
                    scrText.StudyBibleOperations.AdditionBeingCut = null;

                    // In principle, the study bible edit handler should not know anything about main USFM pane.
                    // This assumption could be invalid and the following conditional statement breaks an assumption that
                    // the ReformatNow function is only available on that type of control
                    (formattedEditorControl as UsfmSinglePaneControl)?.ReformatNow();
                    break;
                case "paste":
                    if (formattedEditorControl != null)
                    {
                        // restorer may be null when called without an editor pane; only the pane
                        // path reaches here, and it relies on a selection saved while the paste
                        // link was visible.
                        restorer.Restore(htmlEditor);
                        formattedEditorControl.Paste();
                        // Pasting goes through the editor control, which rebuilds the source
                        // itself, so no rebuild here.
                        return false;
                    }
                    break;
                case "footnotemenu":
                    DisplayFullFootnoteMenu(item, scrText, formattedEditorControl, source, false, 0);
                    return false;
                case "embedfootnotemenu":
                    DisplayFullFootnoteMenu(item, scrText, formattedEditorControl, source, true, footnoteOffset);
                    return false;
                case "sidebarmenu":
                    DisplayFullSidebarMenu(item, scrText, formattedEditorControl, source);
                    return false;
                default:
                    // Any action name not listed is treated as a programming error rather than
                    // passed to the default handler.
                    throw new NotImplementedException(action);
            }

            // Reconstruct the source to update the HTML display
            source = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);

            // Only approve changes disconnect state, so only then are the cached global
            // disconnects resynchronised.
            if (considerDisconnectsChanges)
            {
                scrText.StudyBibleOperations.SyncCachedGlobalDisconnects(additions);
            }

            return true;
        }

        public override void Unbind()
        {
            _formattedEditorControl.BeforeReformat -= editorControl_BeforeReformat;
            _formattedEditorControl.FocusLost -= editorControl_LostFocus;
            htmlEditor.HtmlEvent -= HtmlEditor_HtmlEvent;
            _formattedEditorControl.LinkClicked -= FormattedEditorControlOnLinkClicked;
            _formattedEditorControl.SourceChanged -= FormattedEditorControlOnSourceChanged;
        }
        #endregion

        private void editorControl_LostFocus(object sender, EventArgs eventArgs)
        {
            ApplyDocumentChangesToStudyBibleSourceObject();
        }

        /// <summary>
        /// Before a reformat, the addition under the caret is queued for persisting so its typed
        /// text is written back before the HTML is regenerated.
        /// </summary>
        private void editorControl_BeforeReformat(object sender, EventArgs e)
        {
            if (!Enabled)
                return;
            IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
            ApplySelectionChangesToSBSource(parentElement);
        }

        /// <summary>
        /// Queues the addition containing element for update from the HTML, at most once per guid,
        /// then flushes all queued updates. An empty guid is never queued; a null element does
        /// nothing.
        /// </summary>
        public void ApplySelectionChangesToSBSource(IHTMLElement element)
        {
            if (element == null)
                return;
            if (StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(element, out var id, out var newUsfmContent))
            {
                if (id != Guid.Empty && _studyBibleAdditionsThatNeedPersisting.All(x => x.Guid != id))
                {
                    _studyBibleAdditionsThatNeedPersisting.Add(
                        new AdditionUpdate(AdditionUpdateAction.UpdateFromHtml, id, newUsfmContent));
                }
            }

            ApplyDocumentChangesToStudyBibleSourceObject();
        }

        /// <summary>
        /// Looks first for a live addition in the list, then among all study bible additions. A
        /// found item that was missing from the list is appended to a new copy of the list, leaving
        /// the caller's original list unchanged.
        /// </summary>
        private static UsfmModify FindTargetItem(ScrText scrText, Guid id, ref List<UsfmModify> additions)
        {
            UsfmModify item = additions.FirstOrDefault(x => x.Guid == id && !x.Deleted);
            if (item != null)
                return item;

            //It might be deleted from the list, but still exist internally in the study bible
            item = scrText.StudyBibleOperations.FindById(id);
            if (item == null)
                return null;

            //If the item was originally omitted from the document, but deleted internally, we
            //need to add it to the returned list so it will be included and will show up properly.
            additions = new List<UsfmModify>(additions) { item };
            return item;
        }

        /// <summary>
        /// With no arguments, flushes every queued update and clears the queue only if at least one
        /// was applied. With both an addition guid and element id, applies just that one update and
        /// leaves the queue intact. Nothing happens while reformat is disabled or the pane is not a
        /// study bible source.
        /// </summary>
        public void ApplyDocumentChangesToStudyBibleSourceObject(Guid? addition = null, string id = null)
        {
            if (!_formattedEditorControl.IsReformatEnabled())
                return;
            if (!(_formattedEditorControl.Usfm is StudyBibleSourceObject))
                return;
            var sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            if (addition == null || id == null)
            {
                // Apply all edits to source object
                if (!ApplyDocumentChangesToStudyBibleSourceObjectInternal(_scrText, htmlEditor, _context.PostProcessUsfm,
                    _studyBibleAdditionsThatNeedPersisting, ref sb))
                {
                    return;
                }

                _studyBibleAdditionsThatNeedPersisting.Clear();
            }
            else
            {
                // Only apply edit to just that addition.
                if (!ApplyDocumentChangesToStudyBibleSourceObjectInternal(_scrText, htmlEditor, _context.PostProcessUsfm, new[]
                {
                    new AdditionUpdate(AdditionUpdateAction.UpdateFromHtml, addition.Value, id),
                }.ToList(), ref sb))
                {
                    return;
                }
            }
            _formattedEditorControl.Usfm = sb;
        }

        /// <summary>
        /// Applies each queued update to the matching live addition in sourceObject and rebuilds
        /// sourceObject. Returns false, leaving sourceObject untouched, only when the queue is
        /// empty; additions that are missing or already deleted are skipped.
        /// </summary>
        internal static bool ApplyDocumentChangesToStudyBibleSourceObjectInternal(ScrText scrText, IHtmlEditorAdaptor htmlEditor, Func<string, string> postProcessUsfm,
            List<AdditionUpdate> studyBibleAdditionsThatNeedPersisting, ref StudyBibleSourceObject sourceObject)
        {
            List<UsfmModify> additions = sourceObject.Additions;

            if (!studyBibleAdditionsThatNeedPersisting.Any())
                return false;

            // The loop runs over a copy, so the caller's list can be cleared or added to without
            // disturbing iteration.
            List<AdditionUpdate> copyStudyBibleAdditionsThatNeedPersisting = new List<AdditionUpdate>(studyBibleAdditionsThatNeedPersisting);
            foreach (AdditionUpdate updateDetails in copyStudyBibleAdditionsThatNeedPersisting)
            {
                Guid guid = updateDetails.Guid;
                UsfmModify addition = additions.FirstOrDefault(x => x.Guid == guid);
                if (addition is null || addition.Deleted)
                {
                    // the addition might have been deleted from elsewhere so don't do anything with it.
                    continue;
                }

                switch (updateDetails.Action)
                {
                    // Delete and ReplaceContent do not read the HTML at all; only UpdateFromHtml
                    // goes on to extract USFM from the document.
                    case AdditionUpdateAction.Delete:
                        addition.Deleted = true;
                        continue;
                    case AdditionUpdateAction.ReplaceContent:
                        // No changes made to the HTML other than the UsfmContent that we know makes sense and which we know
                        // has been tested recently. This is to ensure this process works with #!Corr!#
                        addition.SetUsfmContent(updateDetails.NewContent, scrText, addition.Attachment.BookNum);
                        continue;
                }

                // Get the element that we want to replace with the changes made in the HTML editor.
                // First check with the guid that we know from the addition.  In most cases that should work,
                // but for revised markers like \d, where we have to span three USFM markers, the id will be
                // the last part of the span - which is what ElementId contains.  In this case the addition.Guid
                // is the id of the first USFM marker which the HtmlToUsfm assigned to an element that is part of
                // the span itself.
                IHTMLElement element = htmlEditor.DocumentHTML.GetElementByID(updateDetails.Guid.ToString()) ??
                                       htmlEditor.DocumentHTML.GetElementByID(updateDetails.ElementId);

                // If neither id is still in the document, the addition's element was removed by
                // editing, so the addition is deleted.
                if (element == null)
                {
                    addition.Deleted = true;
                    continue;
                }
                IMarkupPointer start = HtmlUtilities.GetStartPointer(element);
                // end starts at the element's start too and is walked right until either the
                // element closes or a "replaced" element begins, so the extracted USFM covers the
                // addition's own text only. The loop relies on one of those two markers being
                // reached.
                IMarkupPointer end = HtmlUtilities.GetStartPointer(element);
                while (true)
                {
                    int next = -1;
                    HtmlUtilities.IMarkupPointer_Right(end, true, out var eventType, out var nextBegin, ref next, out var nextText);
                    if (eventType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope && !string.IsNullOrEmpty(nextBegin.id) &&
                        (nextBegin.id == addition.Guid.ToString() || nextBegin.id == updateDetails.ElementId))
                    {
                        break;
                    }

                    if (eventType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope && !string.IsNullOrEmpty(nextBegin.className) &&
                        nextBegin.className.Contains("replaced"))
                    {
                        break;
                    }
                }
                // Pass the start pointer and the end pointer (which is the element.className == "replaced"
                // or the element.id == guid )
                string newUsfm = UsfmHtmlUtilitiesUI.GetUsfmAfter(start, end, postProcessUsfm).TrimStart();
                object valueObject = element.GetAttribute("attachmentOffset");
                // attachmentOffset is present only for a footnote embedded in a paragraph or
                // sidebar; its string value is the character position of that footnote within the
                // addition's USFM.
                ApplyChangesToUsfmModifyItem(scrText, addition, newUsfm, valueObject != DBNull.Value && valueObject != null ? (int?)int.Parse((string)valueObject) : null);
            }

            sourceObject = new StudyBibleSourceObject(sourceObject.ToString(), additions, sourceObject.Pane);
            return true;
        }

        /// <summary>
        /// Writes edited USFM into an addition by its type. Content that becomes empty deletes the
        /// addition and clears its USFM; an embedded footnote edit (attachmentOffset set) replaces
        /// only that footnote. Types other than sidebar, note and paragraph throw.
        /// </summary>
        internal static void ApplyChangesToUsfmModifyItem(ScrText scrText, UsfmModify item, string newUsfmContent, int? attachmentOffset)
        {
            if (item.Type == ModificationType.AddSidebar)
            {
                if (attachmentOffset is null)
                {
                    newUsfmContent = newUsfmContent?.Trim();
                    if (StudyBibleUtils.IsEmptySidebar(newUsfmContent))
                    {
                        item.Deleted = true;
                        item.SetUsfmContent(string.Empty, scrText, item.Attachment.BookNum);
                    }
                    else
                    {
                        StudyBibleUtils.EnsureSidebarMarkersPresent(ref newUsfmContent);
                        item.SetUsfmContent(newUsfmContent, scrText, item.Attachment.BookNum);
                    }
                }
                else
                {
                    UpdateFootnoteAtAttachmentOffset(scrText, item, newUsfmContent, attachmentOffset);
                }
            }
            else if (item.Type == ModificationType.AddUsfm || item.Type == ModificationType.ReplaceNote)
            {
                // One token or none means only the opening marker survived, so the note counts as
                // emptied.
                List<UsfmToken> tokens = UsfmToken.Tokenize(scrText.DefaultStylesheet, newUsfmContent, false);
                if (tokens.Count <= 1)
                {
                    item.Deleted = true;
                    item.SetUsfmContent(string.Empty, scrText, item.Attachment.BookNum);
                }
                else
                {
                    UsfmToken firstToken = tokens.FirstOrDefault();
                    // A first token without an end marker cannot be closed, so the content is left
                    // as it was.
                    if (firstToken == null || string.IsNullOrEmpty(firstToken.EndMarker))
                        return;
                    // The closing marker is appended when editing dropped it, e.g. "\f + \ft text"
                    // gets " \f*".
                    if (tokens.Last().Marker != firstToken.EndMarker)
                        newUsfmContent += " \\" + firstToken.EndMarker;
                    item.SetUsfmContent(newUsfmContent, scrText, item.Attachment.BookNum);
                }
            }
            else if (item.Type == ModificationType.AddParagraph || item.Type == ModificationType.ReplaceParagraph)
            {
                if (attachmentOffset is null)
                {
                    if (string.IsNullOrWhiteSpace(newUsfmContent))
                    {
                        item.Deleted = true;
                        item.SetUsfmContent(string.Empty, scrText, item.Attachment.BookNum);
                    }
                    else
                    {
                        item.SetUsfmContent(newUsfmContent, scrText, item.Attachment.BookNum);
                    }
                }
                else
                {
                    UpdateFootnoteAtAttachmentOffset(scrText, item, newUsfmContent, attachmentOffset);
                }
            }
            else
            {
                throw new NotImplementedException(item.Type.ToString());
            }
        }

        /// <summary>
        /// Replaces the body of the footnote starting at attachmentOffset and keeps its closing
        /// marker. The opening marker must end in a space 3 or 4 characters after the offset, as
        /// "\ef ", "\ex " or "\efe " do (only extended notes get an offset); otherwise, or if the
        /// closing marker is not found after the offset, nothing changes. A null offset is treated
        /// as 0.
        /// </summary>
        internal static void UpdateFootnoteAtAttachmentOffset(ScrText scrText, UsfmModify item, string usfm, int? attachmentOffset)
        {
            int initialIndex = attachmentOffset.GetValueOrDefault();
            string oldUsfm = item.UsfmContent;
            int markerEnd = oldUsfm.IndexOf(' ', initialIndex);
            if (markerEnd < initialIndex + 3 || markerEnd > initialIndex + 4)
            {
                return;
            }
            string marker = oldUsfm.Substring(initialIndex, markerEnd - initialIndex);
            // The end marker comes from tokenizing the opening marker, e.g. "\ef" gives "\ef*".
            string endMarker = "\\" + UsfmToken.Tokenize(scrText, item.Attachment.BookNum, marker, false).First().EndMarker;
            int endIndex = oldUsfm.IndexOf(endMarker, initialIndex, StringComparison.Ordinal);
            if (endIndex == -1)
            {
                return;
            }
            // The result is old text before the footnote + new body + " " + end marker + old text
            // after the old end marker.
            item.SetUsfmContent(oldUsfm.Substring(0, initialIndex) + usfm + " " + endMarker + oldUsfm.Substring(endIndex + endMarker.Length), scrText, item.Attachment.BookNum);
        }

        /// <summary>
        /// Return value 0 marks the event as handled here; 1 lets it continue to the other
        /// handlers. Disabled handlers and non-study-bible panes always pass events on.
        /// </summary>
        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (!Enabled)
                return 1;

            if (!(_formattedEditorControl.Usfm is StudyBibleSourceObject))
                return 1;

            if (e.EventType == "keypress" || (e.EventType == "keydown" && e.keyCode == 13))
            {
                // Limit this enter handling to only text-based edits.
                if (!ReadOnlyEditHandler.IsEditEvent(e))
                    return 1;

                IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
                // Outside an editable addition, text edits are swallowed; only Enter does
                // anything, by inserting a new paragraph addition.
                if (!StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(parentElement, out var id, out var newUsfmContent))
                {
                    // Not an editable element in a study bible addition. Check for the enter
                    // key, and if so, inject new empty paragraph there.
                    if (e.keyCode == 13)
                    {
                        AddNewParagraph();
                    }
                    return 0;
                }

                // The addition being typed in is queued once so the edit is written back on the
                // next flush.
                if (id != Guid.Empty && _studyBibleAdditionsThatNeedPersisting.All(x => x.Guid != id))
                {
                    _studyBibleAdditionsThatNeedPersisting.Add(
                        new AdditionUpdate(AdditionUpdateAction.UpdateFromHtml, id, newUsfmContent));
                }

                //pushes the edits into the scriptureText
                if (ReadOnlyEditHandler.IsEditEvent(e))
                {
                    SimulateCancelClick();
                }

                // Backspace (8) and Delete (46) at the boundary of a non-empty paragraph addition
                // are blocked so the key cannot join it with the text next to it.
                if ((e.keyCode == 8 || e.keyCode == 46) &&
                    SuppressBackspaceOrDelete(e.keyCode, id))
                {
                    e.CancelBubble = true;
                    return 0;
                }
            }
            else
            {
                // Ctrl+A inside an addition selects just that addition's text instead of the whole
                // document; it is always reported as handled.
                if (e.EventType == "keydown" && e.keyCode == 65 && !e.AltKey && e.CtrlKey)
                {
                    IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
                    if (StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(parentElement, out var id, out var _))
                    {
                        IHTMLElement element = GetAdditionElement(parentElement,
                            id); // Because caller may be in a sentence.
                        if (element == null || element.className.Contains(" note "))
                        {
                            //Don't touch this or the whole verse gets selected.
                            return 1;
                        }

                        var rangeAdaptor = htmlEditor.HtmlDocument2.GetSelection().createRange() as HtmlRangeObjectAdaptor;
                        {
                            if (rangeAdaptor != null)
                            {
                                rangeAdaptor.moveToElementText(element);
                                rangeAdaptor.select();
                            }
                        }
                    }

                    return 0;
                }

                // Escape cancels a pending cut and still lets the key through.
                if (e.EventType == "keydown" && e.keyCode == 27)
                {
                    SimulateCancelClick();
                    return 1;
                }

                // Delete tried in order: first a note caller right after the caret, then a
                // selection covering a whole footnote. Each case is handled and the key is
                // swallowed.
                if (e.EventType == "keydown" && e.keyCode == 46 &&
                    AffectedElementIsNoteCaller(true, out var usfmModifyId, out var embeddedNoteText))
                {
                    // Delete key pressed.  If nothing is selected and the caret is just prior to a note caller (<sup>),
                    // mark the note as deleted and don't allow the removal of the caller using delete, because the caller
                    // is JavaScript with a unique id, not a localized note caller.
                    if (embeddedNoteText == null)
                    {
                        MarkNoteAsDeleted(usfmModifyId);
                    }
                    else
                    {
                        RemoveNoteContent(usfmModifyId, embeddedNoteText, true);
                    }

                    return 0;
                }

                if (e.EventType == "keydown" && e.keyCode == 46 && WholeFootnoteSelected(out usfmModifyId, out string selText))
                {
                    // If the selection is not a whole extended note, only the selected footnote
                    // inside the addition is removed.
                    if (!MarkNoteAsDeleted(usfmModifyId))
                    {
                        RemoveNoteContent(usfmModifyId, selText, false);
                    }

                    return 0;
                }

                if (e.EventType == "keydown" && e.keyCode == (int)System.Windows.Forms.Keys.Back &&
                    AffectedElementIsNoteCaller(false, out usfmModifyId, out embeddedNoteText))
                {
                    // Backspace key pressed.  If nothing is selected and the caret is just after a note caller (<sup>),
                    // mark the note as deleted and don't allow the removal of the caller using delete, because the caller
                    // is JavaScript with a unique id, not a localized note caller.
                    // If the user backspaces in the middle of the usfm, the whole thing is marked as deleted
                    // so the USFM marker will be lost when the text is reformatted.
                    if (embeddedNoteText == null)
                    {
                        MarkNoteAsDeleted(usfmModifyId);
                    }
                    else
                    {
                        RemoveNoteContent(usfmModifyId, embeddedNoteText, true);
                    }

                    return 0;
                }

                if (e.EventType == "keydown" && e.keyCode == 89 && e.ShiftKey &&
                    e.CtrlKey && !e.AltKey)
                {
                    // Ctrl+Shift+Y shows the category menu for the footnote or sidebar at the caret.
                    IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
                    if (StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(parentElement, out usfmModifyId,
                        out string _))
                    {
                        StudyBibleSourceObject sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
                        UsfmModify item =
                            sb.Additions.FirstOrDefault(a => a.Guid == usfmModifyId);
                        if (item != null && StudyBibleUtils.IsUsfmForExtendedFootnote(item.UsfmContent))
                        {
                            DisplayContextMenuWithCategory(item, _scrText, _formattedEditorControl,
                                (StudyBibleSourceObject)_formattedEditorControl.Usfm, true);
                        }

                        if (item?.IsSidebar() == true)
                        {
                            DisplayContextMenuWithCategory(item, _scrText, _formattedEditorControl,
                                (StudyBibleSourceObject)_formattedEditorControl.Usfm, false);
                        }
                    }

                    // Ctrl+Shift+Y is always swallowed, even when the caret is not in an addition
                    // that has categories.
                    e.CancelBubble = true;
                    return 0;
                }

                // This is a horrible special case for sidebars that need to strip out empty paragraphs that
                // will mess everything up (and make EnsureSidebarMarkersPresent cry into its hankerchief).
                if (e.EventType == "keydown")
                {
                    if (e.keyCode == (int)System.Windows.Forms.Keys.Back ||
                        e.keyCode == (int)System.Windows.Forms.Keys.Delete)
                    {
                        if (SuppressBackspaceOrDelete(e.keyCode))
                        {
                            e.CancelBubble = true;
                            return 0;
                        }
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Decides whether Backspace or Delete must be blocked at a caret with nothing selected. An
        /// empty usfmModifyId means the addition is taken from the caret. An empty addition allows
        /// Backspace and blocks Delete; non-paragraph additions never block.
        /// </summary>
        private bool SuppressBackspaceOrDelete(int keyCode, Guid usfmModifyId = new Guid())
        {
            UsfmSelection currentSelection = _formattedEditorControl.UsfmSelection;
            if (!string.IsNullOrEmpty(currentSelection.Selection))
            {
                // The selection contains text, we're not deleting or backspacing on the caret
                return false;
            }
            if (usfmModifyId == new Guid())
            {
                IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
                if (!StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(parentElement, out usfmModifyId, out string _))
                {
                    return false;
                }
            }
            StudyBibleSourceObject sb;
            if (_formattedEditorControl.Usfm is StudyBibleSourceObject)
                sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            else
                return false;
            UsfmModify item = sb.Additions.Find(a => a.Guid == usfmModifyId);
            if (item == null)
                return false;
            if (string.IsNullOrEmpty(item.UsfmContent))
            {
                // Allow backspace when empty
                return keyCode == 46;
            }
            if (item.Type != ModificationType.AddParagraph && item.Type != ModificationType.ReplaceParagraph)
            {
                return false;
            }

            // The caret is in a paragraph or paragraph replacement, and the usfmContent is not empty.
            if (keyCode == 8)
            {
                // Backspace
                return currentSelection.After.StartsWith(item.UsfmContent, StringComparison.Ordinal);
            }
            // Delete is blocked when the caret sits at the end of the content; trailing whitespace
            // before the caret is ignored unless the content itself ends with whitespace.
            var truncatedBefore = char.IsWhiteSpace(item.UsfmContent.Last())
                ? currentSelection.Before
                : currentSelection.Before.TrimEnd();
            return truncatedBefore.EndsWith(item.UsfmContent, StringComparison.Ordinal);
        }


        private void AddNewParagraph()
        {
            var selection = _formattedEditorControl.Selection;
            UsfmModify newAddition =
                StudyBibleUtilsUI.CreateNewParagraphAtSelection(_scrText, _formattedEditorControl.UsfmSelection, selection);
            if (newAddition == null)
                return;

            // The new paragraph goes into the list through Replace, and the source is rebuilt so
            // it shows up; the caret is placed in it after the redisplay has run.
            StudyBibleSourceObject studyBibleSource = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            List<UsfmModify> additions = studyBibleSource.Additions;
            StudyBibleUtils.Replace(additions, newAddition);

            studyBibleSource = new StudyBibleSourceObject(studyBibleSource.ToString(), additions, studyBibleSource.Pane);
            _formattedEditorControl.Usfm = studyBibleSource;

            _formattedEditorControl.Perform(delegate { _formattedEditorControl.SelectItemByGuid(newAddition.Guid); });
        }

        private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
        {
            if (e.Event.EventType == "selectionchange")
            {
                // While the paste link is visible, the current selection is kept on every
                // selection change, so a paste click can restore the position the user picked.
                IHTMLElement paste = htmlEditor.DocumentHTML.GetElementByID("paste");
                if (paste != null)
                {
                    if (paste.style.GetVisibility() != "hidden")
                    {
                        _oldSelection = _formattedEditorControl.CreateSelectionRestorer();
                    }
                }
                IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
                // The marker dropdown is only enabled while the caret is inside an editable
                // addition.
                _markerDropdownEditHandler.Enabled =
                    StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(parentElement, out _, out _);
            }
        }

        /// <summary>
        /// True when the selection contains all of the footnote's text from its reference marker
        /// (\xo for an extended note, \fr otherwise) to the end of the element text. Non-breaking
        /// spaces in the element text are compared as plain spaces.
        /// </summary>
        private bool WholeFootnoteSelected(out Guid usfmModifyId, out string selectedText)
        {
            usfmModifyId = Guid.Empty;
            selectedText = null;

            IHTMLSelectionObject selection = htmlEditor.HtmlDocument2.GetSelection();
            var rangeAdaptor = selection?.createRange() as HtmlRangeObjectAdaptor;
            if (rangeAdaptor == null)
                return false;

            if (string.IsNullOrEmpty(rangeAdaptor.text))
                return false;

            IHTMLElement parentElement = htmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
            if (!StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(parentElement, out usfmModifyId, out string _))
                return false;

            IHTMLElement element = GetAdditionElement(parentElement, usfmModifyId);
            string text = element?.InnerText;
            if (text == null)
                return false;

            bool extendedNote = text.Contains("\\ex");
            bool endNote = text.Contains("\\fe");
            if (!(extendedNote || endNote || text.Contains("\\ef")))
                return false;

            int i = extendedNote ? text.IndexOf("\\xo", StringComparison.Ordinal) : text.IndexOf("\\fr", StringComparison.Ordinal);
            if (i == -1)
                return false;

            selectedText = rangeAdaptor.text;
            string checkText = text.Substring(i).Replace('\u00A0', ' ');
            return rangeAdaptor.text?.Contains(checkText) ?? false;
        }

        /// <summary>
        /// Queues a content replacement that removes selectedText from the addition's
        /// space-normalised USFM. When fullNote is false, removal begins at the last backslash
        /// before the selection, and only when that span is an extended footnote; a match at index
        /// 0 or a backslash at position 0 is left alone.
        /// </summary>
        private void RemoveNoteContent(Guid usfmModifyId, string selectedText, bool fullNote)
        {
            StudyBibleSourceObject sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            UsfmModify item = sb.Additions.Find(a => a.Guid == usfmModifyId);
            if (item == null)
                return;

            string usfm = StringUtils.NormalizeSpaces(item.UsfmContent);
            int index = usfm.IndexOf(selectedText, StringComparison.Ordinal);
            if (index == -1)
                return;

            int start;
            string selection;
            if (fullNote)
            {
                start = index;
                selection = selectedText;
            }
            else
            {
                if (index == 0)
                    return;
                start = usfm.LastIndexOf('\\', index - 1);
                if (start <= 0)
                    return;
                selection = usfm.Substring(start, index - start + selectedText.Length);

                // \fe can be followed by another \f, \fe, \ex or \z marker.
                // Only a \ex or \z can follow an \ef.
                // Of these, only \ex is a marker that can be deleted in the middle of the sentence USFM.
                // The exception to this is with a paragraph with no following text.
                if (!StudyBibleUtils.IsUsfmForExtendedFootnote(selection))
                    return;
            }

            string updatedUsfm = usfm.Substring(0, start) + usfm.Substring(start + selection.Length);
            _studyBibleAdditionsThatNeedPersisting.Add(new AdditionUpdate(AdditionUpdateAction.ReplaceContent, usfmModifyId, updatedUsfm));
            // Removal only takes effect on the later reformat, which flushes the queued
            // replacement.
            _formattedEditorControl.ReformatLater(100);
        }

        /// <summary>
        /// Finds a note caller next to a collapsed caret: after it when wantNext (caret at the end
        /// of a text node), before it otherwise (caret at offset 0). A usfmModify_note span yields
        /// just the guid; a caller that holds an extended footnote also yields its USFM in
        /// embeddedNoteText.
        /// </summary>
        private bool AffectedElementIsNoteCaller(bool wantNext, out Guid usfmModifyId, out string embeddedNoteText)
        {
            usfmModifyId = Guid.Empty;
            embeddedNoteText = null;
            IHTMLSelectionObject selection = htmlEditor.HtmlDocument2.GetSelection();
            var rangeAdaptor = selection?.createRange() as HtmlRangeObjectAdaptor;
            if (rangeAdaptor == null)
                return false;

            if (!wantNext)
            {
                if (rangeAdaptor.AnchorLocalOffset != 0)
                    return false;
            }
            else
            {
                if (!rangeAdaptor.IsIPAtEndOfTextNode)
                    return false;
            }

            IHTMLElement element = wantNext
                ? HtmlUtilities.GetNextElement(rangeAdaptor)
                : HtmlUtilities.GetPreviousElement(rangeAdaptor);
            if (element == null)
                return false;

            if (!wantNext)
            {
                if (element.tagName != "SPAN" || element.className == null || !element.className.Contains("usfmModify_note"))
                {
                    if (element.tagName != "SPAN")
                    {
                        element = element.parentElement;
                    }
                    else
                    {
                        // Look backwards for something that's a \fdc, \ft and other \f... we assume those spans have, at a minimum, a classname or an annotation id
                        // (If the user is doing something wiggy, like having text after the \fdc .... we won't quite work.)
                        foreach (IHTMLElement prev in HtmlUtilities.PreviousElements(HtmlUtilities.GetStartPointer(element)))
                        {
                            if (prev.tagName == "SPAN" && prev.className != null &&
                                prev.className.Contains("usfmModify_note"))
                            {
                                element = prev;
                                break;
                            }

                            // Don't assume that we're still inside the same footnote if the \doc does not
                            // have any text after the marker.
                            if (prev.tagName == "DIV")
                                return false;
                        }
                    }
                    if (element == null || element.tagName != "SPAN")
                        return false;
                }
            }
            if (element.className != null && element.className.Contains("usfmModify_note"))
            {
                return Guid.TryParse(element.GetAttribute("attachmentId")?.ToString(), out usfmModifyId);
            }
            if (element.className != null && element.className.Contains("caller"))
            {
                if (!Guid.TryParse(element.GetAttribute("attachmentId")?.ToString(), out usfmModifyId))
                    return false;

                IMarkupPointer start = HtmlUtilities.GetStartPointer(element);
                IMarkupPointer end = HtmlUtilities.GetEndPointer(element);
                string nodeUsfm = UsfmHtmlUtilitiesUI.GetUsfmAfter(start, end, _context.PostProcessUsfm);
                if (StudyBibleUtils.IsUsfmForExtendedFootnote(nodeUsfm))
                {
                    embeddedNoteText = nodeUsfm;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the addition only if its content is an extended footnote, and also queues a
        /// Delete so the flush keeps it deleted. Returns false, changing nothing, for anything
        /// else.
        /// </summary>
        private bool MarkNoteAsDeleted(Guid usfmModifyId)
        {
            if (!(_formattedEditorControl.Usfm is StudyBibleSourceObject))
                return false;

            StudyBibleSourceObject sb = (StudyBibleSourceObject)_formattedEditorControl.Usfm;
            UsfmModify usfmModify = sb.Additions.Find(a => a.Guid == usfmModifyId);
            if (usfmModify != null && StudyBibleUtils.IsUsfmForExtendedFootnote(usfmModify.UsfmContent))
            {
                // Mark as deleted and reformat minus the note.
                usfmModify.Deleted = true;
                _studyBibleAdditionsThatNeedPersisting.Add(new AdditionUpdate(AdditionUpdateAction.Delete, usfmModifyId, null));
                HtmlRangeObjectAdaptor range = htmlEditor.HtmlDocument2.GetSelection().createRange() as HtmlRangeObjectAdaptor;
                if (range != null)
                {
                    // The selection is collapsed before the delayed reformat so it does not span
                    // the removed note.
                    range.collapse(true);
                    range.select();
                }

                _formattedEditorControl.ReformatLater(100);
                return true;
            }

            return false;
        }

        private static IHTMLElement GetAdditionElement(IHTMLElement elememt, Guid usfmModifyId)
        {
            for (IHTMLElement element = elememt; element != null; element = element.parentElement)
            {
                if (element.GetAttribute("attachmentId")?.ToString() == usfmModifyId.ToString())
                    return element;
            }

            return null;
        }

        /// <summary>
        /// Group 1 is the first whitespace-free word after "\cat ", e.g. "\cat intro\cat*" gives
        /// "intro".
        /// </summary>
        private static readonly Regex categoryRegex = new Regex(@"\\cat (\S+).*?\\cat\*", RegexOptions.Compiled);

        private static void DisplayFullFootnoteMenu(UsfmModify item, ScrText scrText, Control formattedEditorControl, StudyBibleSourceObject source, bool embeddedNote, int footnoteOffset)
        {
            CreateContextMenu(true);

            string quoteText = GetQuotedText(item);
            var headerItem = new HeadingMenuItem(Localizer.Str("StudyBibleEditHandler_1", "Quoted text:") + " " + (!string.IsNullOrEmpty(quoteText) ? quoteText : Localizer.Str("StudyBibleEditHandler_2", "*none*")));
            headerItem.BackColor = ThemeEx.GetColor(Theme.Current, "background_dark_gray");
            _contextMenu.Items.Add(headerItem);

            AddCategoryItems(scrText, item, source, formattedEditorControl as UsfmSinglePaneControl, true, embeddedNote, footnoteOffset);

            if (embeddedNote || item.Type == ModificationType.ReplaceNote)
            {
                var savedSource = source;
                _contextMenu.Items.Add(new ToolStripMenuItem(Localizer.Str("StudyBibleEditHandler_3", "Delete"), null, (s, e) =>
                {
                    DeleteReplacedOrEmbeddedNote(item.Guid, savedSource, formattedEditorControl as UsfmSinglePaneControl, embeddedNote, footnoteOffset);
                }));
            }
            else
            {
                _contextMenu.Items.Add(new ToolStripMenuItem(Localizer.Str("StudyBibleEditHandler_4", "Cut"), null, (s, e) =>
                {
                    scrText.StudyBibleOperations.AdditionBeingCut = item;

                    // In principle, the study bible edit handler should not know anything about main USFM pane.
                    // This assumption could be invalid and the following conditional statement breaks an assumption that
                    // the ReformatNow function is only available on that type of control
                    var usfmPane = formattedEditorControl as UsfmSinglePaneControl;
                    if (usfmPane != null)
                    {
                        usfmPane.ReformatNow();
                        usfmPane.Perform(delegate { usfmPane.Focus(); });
                    }
                }));
            }

            AddOrderingMenuItems(item, scrText, formattedEditorControl, source);
            ShowContextMenu(formattedEditorControl);
        }

        private static void AddOrderingMenuItems(UsfmModify item, ScrText scrText, Control formattedEditorControl,
            StudyBibleSourceObject source)
        {
            if (scrText.StudyBibleOperations.SupportsAdjacentNotes && AdditionCanBeOrdered(item))
            {
                List<AdjacentAdditions> adjacentAdditions =
                    scrText.StudyBibleOperations.GetAdjacentAdditions(source.Additions);
                AdjacentAdditions groupWithCurrentItem =
                    adjacentAdditions.FirstOrDefault(g => g.AdditionIds.Contains(item.Guid));
                if (groupWithCurrentItem != null)
                {
                    int itemCount = 0;
                    var itemIndex = groupWithCurrentItem.AdditionIds.IndexOf(item.Guid);
                    if (itemIndex > 0)
                    {
                        itemCount++;
                        string menuItemText = item.Type == ModificationType.AddSidebar
                            ? Localizer.Str("StudyBibleEditHandler_5", "Move before previous sidebar")
                            : Localizer.Str("StudyBibleEditHandler_6", "Move before previous content");
                        _contextMenu.Items.Add(new ToolStripMenuItem(menuItemText, null,
                            (s, e) =>
                            {
                                SwapNotes(groupWithCurrentItem, itemIndex - 1, itemIndex, source,
                                    formattedEditorControl as UsfmSinglePaneControl);
                            }));
                    }

                    if (itemIndex < groupWithCurrentItem.AdditionIds.Length - 1)
                    {
                        itemCount++;
                        string menuItemText = item.Type == ModificationType.AddSidebar
                            ? Localizer.Str("StudyBibleEditHandler_7", "Move after following sidebar")
                            : Localizer.Str("StudyBibleEditHandler_8", "Move after following content");
                        _contextMenu.Items.Add(new ToolStripMenuItem(menuItemText, null,
                            (s, e) =>
                            {
                                SwapNotes(groupWithCurrentItem, itemIndex, itemIndex + 1, source,
                                    formattedEditorControl as UsfmSinglePaneControl);
                            }));
                    }

                    if (itemCount > 0)
                    {
                        // The separator goes before the ordering items just added, e.g. two items
                        // added to a menu of 5 puts it at index 3.
                        _contextMenu.Items.Insert(_contextMenu.Items.Count - itemCount, new ToolStripSeparator());
                    }
                }
            }
        }

        /// <summary>
        /// Can the addition be moved up/down to adjust its position withing adjacent additions.
        /// </summary>
        /// <param name="addition"></param>
        /// <returns></returns>
        private static bool AdditionCanBeOrdered(UsfmModify addition)
        {
            // Only added notes on a selection and sidebars on a word take part in adjacent
            // ordering.
            return addition.Type == ModificationType.AddUsfm && addition.Attachment.Type == AttachmentType.Selection ||
                   addition.Type == ModificationType.AddSidebar && addition.Attachment.Type == AttachmentType.Word;
        }

        private static void DisplayFullSidebarMenu(UsfmModify item, ScrText scrText, Control formattedEditorControl,
            StudyBibleSourceObject source)
        {
            CreateContextMenu(true);

            AddCategoryItems(scrText, item, source, formattedEditorControl as UsfmSinglePaneControl, true, false, 0, false);

            _contextMenu.Items.Add(new ToolStripMenuItem(Localizer.Str("StudyBibleEditHandler_9", "Cut"), null, (s, e) =>
            {
                scrText.StudyBibleOperations.AdditionBeingCut = item;

                // In principle, the study bible edit handler should not know anything about main USFM pane.
                // This assumption could be invalid and the following conditional statement breaks an assumption that
                // the ReformatNow function is only available on that type of control
                var usfmPane = formattedEditorControl as UsfmSinglePaneControl;
                if (usfmPane != null)
                {
                    usfmPane.ReformatNow();
                    usfmPane.Perform(delegate { usfmPane.Focus(); });
                }
            }));

            AddOrderingMenuItems(item, scrText, formattedEditorControl, source);

            if (!scrText.StudyBibleOperations.IsConnected(item))
            {
                _contextMenu.Items.Add(new ToolStripMenuItem(Localizer.Str("StudyBibleEditHandler_10", "Approve"), null, (s, e) =>
                {
                    // In principle, the study bible edit handler should not know anything about main USFM pane.
                    // This assumption could be invalid and the following conditional statement breaks an assumption that
                    // the ReformatNow function is only available on that type of control
                    var usfmPane = formattedEditorControl as UsfmSinglePaneControl;
                    if (usfmPane != null)
                    {
                        ApproveClicked(item, scrText, source, usfmPane);
                        usfmPane.ReformatNow();
                        usfmPane.Perform(delegate { usfmPane.Focus(); });
                    }
                }));
            }

            ShowContextMenu(formattedEditorControl);
        }

        private static void ApproveClicked(UsfmModify item, ScrText scrText, StudyBibleSourceObject source, UsfmSinglePaneControl usfmPane)
        {
            // FindTargetItem may add the item to a copy of the list; that copy is what gets
            // approved and displayed.
            List<UsfmModify> additions = source.Additions;
            FindTargetItem(scrText, item.Guid, ref additions);
            DisconnectEntry disconnectEntry = scrText.StudyBibleOperations.GetCachedDisconnectEntryForUsfmModify(item);

            if (disconnectEntry == null)
            {
                VerseRef vr = item.Attachment.GetVerseRef(scrText);
                StudyBibleUtils.ReportStudyBibleException(scrText.Settings.TranslationInfo.BaseScrText, true, vr, additions, item, "disconnectedEntry not found.");
                return;
            }

            StudyBibleUtilsUI.ApproveDisconnectedEntry(scrText, additions, disconnectEntry);

            // Reconstruct the source to update the HTML display
            source = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);
            scrText.StudyBibleOperations.SyncCachedGlobalDisconnects(additions);
            usfmPane.Usfm = source;
        }

        private static void CreateContextMenu(bool hideMargin)
        {
            // One context menu is shared by all handlers; the previous one is disposed before each
            // new menu.
            _contextMenu?.Dispose();

            _contextMenu = new ContextMenuStrip();
            if (hideMargin)
            {
                _contextMenu.ShowCheckMargin = false;
                _contextMenu.ShowImageMargin = false;
            }
        }

        private static void ShowContextMenu(Control formattedEditorControl)
        {
            if (formattedEditorControl != null)
            {
                formattedEditorControl.ContextMenuStrip = _contextMenu;
            }

            // Opened repositions the menu so it opens to the left of the mouse and stays on
            // screen.
            _contextMenu.Opened += _contextMenu_Opened;
            _contextMenu.Show(Control.MousePosition);
        }

        private static void DisplayContextMenuWithCategory(UsfmModify item, ScrText scrText,
            Control formattedEditorControl, StudyBibleSourceObject source, bool isFootnote)
        {
            CreateContextMenu(false);
            AddCategoryItems(scrText, item, source, formattedEditorControl as UsfmSinglePaneControl, false, false, 0, isFootnote);
            ShowContextMenu(formattedEditorControl);
        }

        /// <summary>
        /// Gets a short quotation from the given addition.
        /// </summary>
        /// <param name="addition"></param>
        /// <returns>A short quotation from the given addition.</returns>
        private static string GetQuotedText(UsfmModify addition)
        {
            int fq = addition.UsfmContent.IndexOf("\\fq", StringComparison.Ordinal);
            if (fq < 0)
                fq = addition.UsfmContent.IndexOf("\\xq", StringComparison.Ordinal);
            if (fq < 0)
                return null;

            // Skips the four characters of the marker and its space, e.g. "\fq " or "\xq ".
            fq += 4;
            int markerEnd = addition.UsfmContent.IndexOf('\\', fq);
            if (markerEnd < 0)
                return null;
            string quote = addition.UsfmContent.Substring(fq, markerEnd - fq).Trim();
            if (quote.Length == 0)
                return null;
            string[] words = quote.Split(' ');
            if (words.Length <= 3)
                return quote;

            // Quotes longer than three words are cut to three and end with an ellipsis.
            return string.Join(" ", words.Take(3)) + " …";
        }

        private static void AddCategoryItems(ScrText scrText, UsfmModify addition, StudyBibleSourceObject source,
            UsfmSinglePaneControl formattedEditor, bool createSubMenu, bool embeddedNote, int footnoteOffset, bool footnoteItems = true)
        {
            string category = null;

            string usfmToCheck = embeddedNote
                ? StudyBibleUtils.ExtractFootnoteText(addition.UsfmContent, footnoteOffset)
                : addition.UsfmContent;

            if (usfmToCheck == null)
                return;

            Match categoryMatch = categoryRegex.Match(usfmToCheck);
            if (categoryMatch.Success)
            {
                category = categoryMatch.Groups[1].Value;
            }

            ToolStripItemCollection items;
            if (createSubMenu)
            {
                string text = Localizer.Str("StudyBibleEditHandler_11", "Category") + ": " + (category ?? Localizer.Str("StudyBibleEditHandler_12", "*none*"));
                ToolStripMenuItem menu = new ToolStripMenuItem(text);
                _contextMenu.Items.Add(menu);
                items = menu.DropDownItems;
            }
            else
            {
                items = _contextMenu.Items;
            }
            // Only categories flagged for footnotes, or for sidebars when footnoteItems is false,
            // are offered; the current one is checked.
            foreach (StudyBibleCategory cat in StudyBibleCategory.GetCategories(scrText).Where(c => footnoteItems ? c.ShowInFootnotes : c.ShowInSidebars))
            {
                var menu = new ToolStripMenuItem(cat.Name, null, (o, e) => AssignCategory(o, scrText, addition.Guid, source, formattedEditor, embeddedNote, footnoteOffset));
                menu.Checked = cat.Name == category;
                items.Add(menu);
            }
            // The "*none*" item is not localised, so AssignCategory can recognise its text
            // when it is picked.
            var noneMenu = new ToolStripMenuItem("*none*", null,(o, e) => AssignCategory(o, scrText, addition.Guid, source, formattedEditor, embeddedNote, footnoteOffset));
            noneMenu.Checked = category == null;
            items.Add(noneMenu);
            items.Add(new ToolStripSeparator());
            items.Add(new ToolStripMenuItem(Localizer.Str("StudyBibleEditHandler_13", "Edit..."), null, (o, e) => EditCategories(scrText)));
        }

        private static void AssignCategory(object sender, ScrText scrText, Guid additionGuid, StudyBibleSourceObject source, UsfmSinglePaneControl formattedEditor, bool embeddedNote, int footnoteOffset)
        {
            if (formattedEditor == null)
                return;
            List<UsfmModify> additions = source.Additions;
            UsfmModify item = additions.Find(a => a.Guid == additionGuid);
            if (item == null)
                return;
            string oldUsfm = embeddedNote
                ? StudyBibleUtils.ExtractFootnoteText(item.UsfmContent, footnoteOffset)
                : item.UsfmContent;
            if (oldUsfm == null)
                return;

            // Every existing \cat span is removed before the new one is added, so an addition has
            // at most one category.
            string usfmWithoutCat = Regex.Replace(oldUsfm, @"\\cat .*?\\cat\*", "");

            ToolStripMenuItem menu = (ToolStripMenuItem)sender;

            if (!embeddedNote)
                item.SetUsfmContent(usfmWithoutCat, scrText, item.Attachment.BookNum);
            // The category goes right after the opening marker, found as the first backslash after
            // position 0; this needs the content to start with a marker and have a second
            // backslash.
            int endOfMarker = usfmWithoutCat.IndexOf('\\', 1);
            string newCategory = menu.Text;
            if (newCategory != "*none*")
                item.SetUsfmContent(usfmWithoutCat.Substring(0, endOfMarker) + "\\cat " + newCategory + "\\cat*" +
                                   usfmWithoutCat.Substring(endOfMarker), scrText, item.Attachment.BookNum);

            formattedEditor.Usfm = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);
        }

        private static void SwapNotes(AdjacentAdditions additionGroup, int swapIndex1, int swapIndex2, StudyBibleSourceObject source, UsfmSinglePaneControl pane)
        {
            if (pane == null)
                return;
            List<UsfmModify> additions = source.Additions;
            // The swap changes the group's id array itself, and each addition then gets its new
            // position and the group size.
            additionGroup.AdditionIds.Swap(swapIndex1, swapIndex2);
            for (int i = 0; i < additionGroup.AdditionIds.Length; i++)
            {
                UsfmModify item = additions.FirstOrDefault(a => a.Guid.Equals(additionGroup.AdditionIds[i]));
                // The renumbering stops at the first id not found in the source's additions.
                if (item == null)
                    break;
                item.Attachment.AdjacentIndex = i;
                item.Attachment.AdjacentCount = additionGroup.AdditionIds.Length;
            }
            pane.Usfm = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);
        }

        private static void DeleteReplacedOrEmbeddedNote(Guid noteGuid, StudyBibleSourceObject source, UsfmSinglePaneControl formattedEditor, bool embeddedNote, int footnoteOffset)
        {
            if (formattedEditor == null)
                return;
            List<UsfmModify> additions = source.Additions;
            UsfmModify item = additions.Find(a => a.Guid == noteGuid);
            if (item == null)
                return;
            // An embedded footnote is cut out of the addition's USFM, which is left unchanged if
            // that fails; a replaced note is deleted outright.
            if (!embeddedNote)
            {
                item.Deleted = true;
            }
            else if (StudyBibleUtils.RemoveEmbeddedFootnote(item.UsfmContent, footnoteOffset, out var newUsfm))
            {
                item.SetUsfmContent(newUsfm, formattedEditor.ScriptureText, item.Attachment.BookNum);
            }

            formattedEditor.Usfm = new StudyBibleSourceObject(source.ToString(), additions, source.Pane);
        }

        private static void EditCategories(ScrText scrText)
        {
            OpenProjectPropertiesOnStudyBibleTab?.Invoke(scrText);
        }

        private static void _contextMenu_Opened(object sender, EventArgs e)
        {
            Rectangle screen = Screen.FromControl(_contextMenu).Bounds;

            // Places the menu's right edge at the mouse, clamped so it stays within the screen's
            // left and bottom edges.
            _contextMenu.Location = new Point(
                Math.Max(Control.MousePosition.X - _contextMenu.Width, screen.Left),
                Math.Min(Control.MousePosition.Y, screen.Bottom - _contextMenu.Height));
        }
    }
}
