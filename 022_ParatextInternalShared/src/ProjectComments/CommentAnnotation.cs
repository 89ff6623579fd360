/*
 * Presents one note thread as an annotation in the scripture view. It supplies the highlighted
 * selection, CSS class, icon URI, tooltip font and direction, hover text and click behaviour. The
 * constructor fixes the selection once, while the getters read the thread on each call, so they
 * follow its current comments, status and tags. A recalculated selection is stored in the
 * ParatextCommentManager under the thread's id, and icon clicks go back to that manager to open
 * the thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.InternalShared.ProjectComments
{
    public class CommentAnnotation : Annotation, AnnotationTooltipFontProvider
    {
        /// <summary>
        /// Font calls this directly to turn a font name and size into a font object, so it must be
        /// assigned before Font is read for a thread whose last comment has a language.
        /// </summary>
        public static Func<string, int, object> FontFactory;
        readonly ParatextCommentManager manager;
        readonly CommentThread thread;
        readonly ScriptureSelection selection;

        public CommentAnnotation(ParatextCommentManager manager, CommentThread thread, VerseRef verseRef)
        {
            this.manager = manager;
            this.thread = thread;
            selection = thread.ScriptureSelection;

            // Spelling and global-anthro notes can reference several places. For these, the
            // selection is the referenced one with the same book, chapter and verse as verseRef,
            // skipping default references; if none matches, a bare selection on a copy of verseRef
            // is used.
            if(thread.IsSpellingNote || thread.IsGlobalAnthroNote)
            {
                selection = thread.AllReferencedScriptureSelections(false).FirstOrDefault(sel => !sel.VerseRef.IsDefault &&
                    sel.VerseRef.BBBCCCVVV == verseRef.BBBCCCVVV) ?? new ScriptureSelection(verseRef.Clone());
                return;
            }

            selection = thread.ScriptureSelection;
        }

        public CommentThread Thread => thread;

        public object Font
        {
            get
            {
                // Returns null when the last comment has no language; otherwise the project
                // language's font name and size go to FontFactory.
                var language = thread.LastComment.Language;
                if (string.IsNullOrEmpty(language))
                    return null;
                ScrLanguage font = thread.ScrText.Language;
                return FontFactory(font.FontName, font.FontSize);
            }
        }

        public bool RightToLeft
        {
            get
            {
                var language = thread.LastComment.Language;
                // A comment language takes precedence, and its direction is false if the lookup
                // finds nothing; without a comment language, the project's direction is used,
                // false when ScrText is null.
                if (!string.IsNullOrEmpty(language))
                    return ScrTextCollection.FindLanguage(language, true)?.RightToLeft ?? false;
                return thread.ScrText?.RightToLeft == true;
            }
        }

        public virtual ScriptureSelection ScriptureSelection
        {
            get { return selection; }
        }

        public ScriptureSelection RecalculatedScriptureSelection
        {
            get 
            {
                ScriptureSelection recalculatedScriptureSelection;
                // Falls back to the virtual ScriptureSelection, so a subclass override also
                // changes this default until a recalculated selection is stored.
                if (!manager.TryGetRecalculatedScriptureSelections(thread.Id, out recalculatedScriptureSelection))
                    recalculatedScriptureSelection = ScriptureSelection;
                return recalculatedScriptureSelection;
            }
            set { manager.SetRecalculatedScriptureSelections(thread.Id, value); }
        }

        public string Style
        {
            get
            {
                // Status text plus a read or unread suffix; the suffixes match the span.read and
                // span.unread rules in CommentAnnotationSource's CSS.
                if (thread.ReadStatusForText == TagReadStatus.Unread)
                    return "comment_" + thread.Status + " unread";
                return "comment_" + thread.Status + " read";
            }
        }

        public virtual string Icon
        {
            get
            {
                if (thread.Comments.Count == 0)
                    return null;
                CommentTag tag = CommentTags.Get(thread.ScrText).Get(thread.TagIds.First());
                // A conflict note, judged by the first comment's type, shows the conflict1 icon
                // instead of the icon of its first tag.
                var noteIcon = thread.Comments[0].Type == NoteType.Conflict ? "conflict1"
                                : tag.Icon;
                ITagIcon iconName = TagIconManager.GetIcon(noteIcon, thread.ScrText);
                TagIconType iconType = CommentUtils.GetIconType(thread.Status, thread.AssignedUser, thread.ScrText);
                if (iconType == TagIconType.Hidden)
                    return null;
                return UriHelper.CreateAbsoluteUri(iconName.IconFile(iconType)).ToString();
            }
        }

        public virtual bool Click(int button, bool onIcon, object control, Coordinates point)
        {
            if (onIcon)
            {
                manager.EditCommentThread(thread, false, true);
                return true;
            }
            return false;
        }

        public virtual string HoverText
        {
            get
            {
                StringBuilder tooltip = new StringBuilder();
                Comment lastComment = thread.ActiveComments.FirstOrDefault();
                if (lastComment == null)
                    return "";
                if (lastComment.Type == NoteType.Conflict)
                {
                    tooltip.Append(CommentHtmlBuilder.ConflictMessage(thread.Comments[0]));
                }
                else
                {
                    if (lastComment.Contents != null)
                    {
                        string noteContents = lastComment.Contents.InnerXml;
                        // All whitespace, newlines included, is first collapsed to single spaces,
                        // so the only line breaks left come from paragraph boundaries. E.g.
                        // "<p>Hi</p>\n <p>there</p>" becomes "<p>Hi</p> <p>there</p>", then
                        // "<p>Hi\nthere</p>", then "Hi\nthere" once the tags are stripped.
                        noteContents = cleanUpSpacing.Replace(noteContents, " ");
                        noteContents = formatHoverText.Replace(noteContents, "\n");
                        noteContents = cleanHoverText.Replace(noteContents, "");
                        noteContents = removeDuplicateSpaces.Replace(noteContents.Trim(), " ");
                        // Entities are decoded last so that escaped "&lt;p&gt;" in the text isn't
                        // stripped as markup.
                        noteContents = StringUtils.UnescapeHtml(noteContents);
                        // Text of 512 characters or more is cut to its first 512, followed by
                        // "...".
                        if (noteContents.Length < 512)
                        {
                            tooltip.Append(noteContents);
                        }
                        else
                        {
                            tooltip.Append(noteContents.Substring(0, 512));
                            tooltip.Append("...\n");
                        }
                    }
                }
                if (thread.ActiveComments.Count() > 1)
                {
                    tooltip.AppendLine();
                    // The count leaves out the comment already shown; {1} receives U+202D, a
                    // left-to-right override, placed before the dashes.
                    tooltip.AppendFormat(NetLoc.Localizer.Str("CommentAnnotation_1", "  {1}--- {0} more comment(s) ---"),
                        thread.ActiveComments.Count() - 1, '\u202D');
                }
                return tooltip.ToString();
            }
        }

        static readonly Regex cleanUpSpacing = new Regex(@"\s+", RegexOptions.Compiled);
        static readonly Regex formatHoverText = new Regex(@"</p>\s*<p>", RegexOptions.Compiled);
        static readonly Regex cleanHoverText = new Regex(
            @"(<p>|</p>|<bold>|</bold>|<italic>|</italic>|<language.*?>|</language>|<br\s*/>)",
            RegexOptions.Compiled);
        static readonly Regex removeDuplicateSpaces = new Regex(@" {2,}", RegexOptions.Compiled);
    }
}
