/*
 * Publishes and displays where other users' cursors are in shared Scripture projects. A selection
 * is encoded by ToKVP into a "cursor:"-keyed string pair, synchronized through a SyncKVP, and
 * decoded again by FromKVP. Each project registered with AddSyncKVP gets a
 * CursorScrTextAnnotationSource. When its SyncKVP reports changes, that source rebuilds a list of
 * CursorAnnotation objects for active remote users and raises AnnotationsChanged on the shared
 * Default instance from the UI thread. The editor queries GetAnnotations per verse, and each
 * annotation's style and icon use a color that GetUserColor assigns per user name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.PTLive
{
    /// <summary>
    /// This class is the overall annotation source for the application. It looks after multiple ScrText annotation
    /// sources.
    /// </summary>
    public class CursorAnnotationSource : AnnotationSource
    {
        /// <summary>
        /// Shared instance that the per-project sources use to raise change events and that
        /// annotations use to look up user colors.
        /// </summary>
        public static readonly CursorAnnotationSource Default = new CursorAnnotationSource();

        /// <summary>
        /// One source per project, keyed by the project's Guid; adding again for the same project
        /// replaces the entry.
        /// </summary>
        private readonly Dictionary<HexId, CursorScrTextAnnotationSource> sources
            = new Dictionary<HexId, CursorScrTextAnnotationSource>();
        /// <summary>
        /// Remembers the color handed to each user name so that user keeps the same color for as
        /// long as this instance lives.
        /// </summary>
        private readonly Dictionary<string, string> userColorMapping = new Dictionary<string, string>();
        private readonly string[] userColors = { "green", "gold", "blue", "grey", "violet" };

        /// <summary>
        /// Colors are handed out round-robin in order of first request: the first five users get
        /// green, gold, blue, grey and violet, and the sixth wraps back to green because 5 % 5 is
        /// 0.
        /// </summary>
        internal string GetUserColor(string user)
        {
            if (!userColorMapping.ContainsKey(user))
                userColorMapping.Add(user, userColors[userColorMapping.Count % userColors.Length]);
            return userColorMapping[user];
        }

        public void AddSyncKVP(ScrText scrText, SyncKVP syncKVP)
        {
            sources[scrText.Guid] = new CursorScrTextAnnotationSource(syncKVP, scrText);
        }

        public void RemoveSyncKVP(HexId scrTextId)
        {
            sources.Remove(scrTextId);
        }

        /// <summary>
        /// Builds the value as verse/start position/last 15 chars of context before/selected
        /// text/first 15 chars of context after, with the context parts escaped so they contain no
        /// '/' separator. Missing context is treated as empty.
        /// </summary>
        public static KeyValuePair<string, string> ToKVP(string user, ScriptureSelection scrSel)
        {
            string before = scrSel.ContextBefore ?? "";
            string after = scrSel.ContextAfter ?? "";
            if (scrSel.SelectedText.Length < 1000)
            {
                return new KeyValuePair<string, string>("cursor:" + user,
                    scrSel.VerseRef + "/" + scrSel.StartPosition + "/"
                    + Uri.EscapeDataString(before.Substring(Math.Max(before.Length - 15, 0))) + "/"
                    + StringUtils.EscapeLongDataString(scrSel.SelectedText) + "/"
                    + Uri.EscapeDataString(after.Substring(0, Math.Min(after.Length, 15))));
            }

            // Selections of 1000 chars or more are cut to their first 1000, and the next up to 15
            // chars of the selection itself take the place of the after-context; for a 1005-char
            // selection those are chars 1000 to 1004.
            return new KeyValuePair<string, string>("cursor:" + user,
                scrSel.VerseRef + "/" + scrSel.StartPosition + "/"
                + Uri.EscapeDataString(before.Substring(Math.Max(before.Length - 15, 0))) + "/"
                + StringUtils.EscapeLongDataString(scrSel.SelectedText.Substring(0, 1000)) + "/"
                + Uri.EscapeDataString(scrSel.SelectedText.Substring(1000, Math.Min(scrSel.SelectedText.Length - 1000, 15))));
        }

        /// <summary>
        /// Reverses ToKVP: a value that does not split into exactly five parts yields null, and
        /// parsing errors in the parts are not caught here.
        /// </summary>
        public static ScriptureSelection FromKVPValue(string value, ScrText scrText)
        {
            string[] parts = value.Split('/');
            if (parts.Length == 5)
            {
                return new ScriptureSelection(new VerseRef(Uri.UnescapeDataString(parts[0]), scrText.Settings.Versification),
                    StringUtils.UnescapeLongDataString(parts[3]), int.Parse(parts[1]),
                    Uri.UnescapeDataString(parts[2]), Uri.UnescapeDataString(parts[4]));
            }
            return null;
        }

        public static void FromKVP(KeyValuePair<string, string> kvp, out string user, ScrText scrText, out ScriptureSelection scrSel)
        {
            scrSel = FromKVPValue(kvp.Value, scrText);
            // Strips the 7-character "cursor:" prefix; user stays null when the value could not be
            // decoded, which the caller uses to skip the entry.
            user = scrSel != null ? kvp.Key.Substring(7) : null;
        }

        public static bool IsCursorKVP(KeyValuePair<string, string> kvp)
        {
            return kvp.Key.StartsWith("cursor:", StringComparison.Ordinal);
        }

        public void AssignVerses(ScrText newScrText, List<VerseRef> verses, object usfmSource)
        {
        }

        public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm)
        {
            return GetAnnotations(scrText, verseRef);
        }

        /// <summary>
        /// Projects with no registered source get an empty list rather than null.
        /// </summary>
        public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef)
        {
            CursorScrTextAnnotationSource scrTextSource;
            if (sources.TryGetValue(scrText.Guid, out scrTextSource))
                return scrTextSource.GetAnnotations(verseRef);
            return new List<Annotation>();
        }

        /// <summary>
        /// One rule per entry in userColors, named to match Style values such as "greencursor"
        /// after the "annot_" prefix, with the actual colors resolved through the current theme.
        /// </summary>
        public string GetCss(double zoom)
        {
            return Theme.Current.ReplaceTokens(".annot_greencursor {background-color: (color:background_green)} .annot_goldcursor {background-color: (color:background_yellow)} .annot_bluecursor {background-color: (color:background_bluer)} .annot_greycursor {background-color: (color:background_gray)} .annot_violetcursor {background-color: (color:background_purple)}", true);
        }

        public void OnAnnotationsChanged(ScrText scrText)
        {
            AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(scrText));
        }

        public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

        public bool MaintainSelectionsOnWordBoundaries { get { return false; } }
        public bool AdjustForDuplicateSpaces { get { return false; } }
        public bool AllowAtEndOfEditableText { get { return false; } }
    }

    /// <summary>
    /// Holds the decoded cursors of one project; the list is rebuilt as a whole on every change of
    /// the synchronized pairs.
    /// </summary>
    class CursorScrTextAnnotationSource
    {
        private readonly ScrText scrText;
        private readonly SyncKVP syncKVP;
        /// <summary>
        /// Replaced, never mutated, so GetAnnotations always filters one complete list.
        /// </summary>
        private List<CursorAnnotation> annotations = new List<CursorAnnotation>();

        public CursorScrTextAnnotationSource(SyncKVP syncKVP, ScrText scrText)
        {
            this.syncKVP = syncKVP;
            this.scrText = scrText;
            // Nothing is decoded until the first KVPsChanged event, so the list starts empty.
            syncKVP.KVPsChanged += syncKVP_KVPsChanged;
        }

        private void syncKVP_KVPsChanged(object sender, EventArgs e)
        {
            var newAnnotations = new List<CursorAnnotation>();
            var manager = PTLiveControlCentre.Default.GetManager(scrText);
            // Without a manager for the project the update is dropped and the previous annotations
            // remain.
            if (manager == null)
                return;
            // ToList takes a snapshot of the pairs before iterating.
            foreach (var kvp in syncKVP.GetKVPs().ToList())
            {
                try
                {
                    if (!CursorAnnotationSource.IsCursorKVP(kvp))
                        continue;
                    string user;
                    ScriptureSelection scrSel;
                    CursorAnnotationSource.FromKVP(kvp, out user, scrText, out scrSel);

                    // The local user's own cursor, undecodable entries and users the manager does
                    // not report as active are left out.
                    if (user != scrText.User.Name && user != null && manager.IsActive(user))
                        newAnnotations.Add(new CursorAnnotation(scrSel, user));
                }
                catch (VerseRefException)
                {
                    // One bad entry is logged and skipped; the remaining pairs still become
                    // annotations.
                    Trace.TraceError("PTLive: Invalid Cursor KVP: {0}; {1}", kvp.Key, kvp.Value);
                }
            }
            annotations = newAnnotations;
            // The event is raised later on the UI thread, and always through the shared Default
            // instance.
            ProgressUtils.InvokeLaterOnUIThread(() =>
                CursorAnnotationSource.Default.OnAnnotationsChanged(scrText));
        }

        public List<Annotation> GetAnnotations(VerseRef verseRef)
        {
            // Matches on exact verse equality, so a cursor only shows in the verse it was recorded
            // in.
            return annotations.Where(annotation => annotation.ScriptureSelection.VerseRef.Equals(verseRef)).Cast<Annotation>().ToList();
        }
    }

    /// <summary>
    /// A remote user's cursor; the user name serves both as hover text and as the key for color
    /// lookups.
    /// </summary>
    class CursorAnnotation : Annotation
    {
        public CursorAnnotation(ScriptureSelection scrSel, string user)
        {
            ScriptureSelection = scrSel;
            userName = user;
        }

        public ScriptureSelection ScriptureSelection { get; }
        public ScriptureSelection RecalculatedScriptureSelection { get; set; }

        /// <summary>
        /// Yields for example "greencursor", matching a class that GetCss defines after its
        /// "annot_" prefix.
        /// </summary>
        public string Style { get { return CursorAnnotationSource.Default.GetUserColor(HoverText) + "cursor"; } }
        private readonly string userName;

        public string Icon
        {
            get
            {
                // The icon follows the same color, e.g. greenCursor.png under the PTLive/Icons
                // folder of the install base folder.
                return UriHelper.CreateUri(System.IO.Path.Combine(ParatextInfo.BaseFolder, "PTLive"))
                    + "/Icons/" + CursorAnnotationSource.Default.GetUserColor(HoverText) + "Cursor.png";
            }
        }

        /// <summary>
        /// Clicks are not handled.
        /// </summary>
        public bool Click(int button, bool onIcon, object control, Coordinates point) { return false; }
        public string HoverText { get { return userName; } }
    }
}
