using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using System.Xml.XPath;
using JetBrains.Annotations;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.StudyBible;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.InternalShared.ScriptureEditor
{
    /// <summary>
    /// Handles the addition (and in the future, removal and updating) of annotations to USX nodes.
    /// </summary>
    public class Annotator
    {
        // expression used to find each node where we should start a new fragment.
        // note that we don't need to start a new fragment for a book because it is not a
        // stop node in FindFragments.
        private static readonly XPathExpression annotateVerseStop = XPathExpression.Compile(/*xp*/"verse | chapter[@number!='1'] | book");

        /// <summary>
        /// Iterated through a copy in every pass, so a source may add or remove sources while
        /// annotating without breaking the loop.
        /// </summary>
        private readonly List<AnnotationSource> annotationSources;
        private readonly ScrText scrText;
        private readonly int bookNum;
        private readonly ScrVers versification;

        /// <summary>
        /// Delegate twin of the compiled annotateVerseStop expression; the two must select the same
        /// nodes or the two platforms would split verses differently.
        /// </summary>
        private static bool AnnotateVerseStop(XPathNavigator nav)
        {
            var na = nav.Name;
            return na == /*nc*/ "verse" || na == /*nc*/ "book" || (na == /*nc*/ "chapter" && nav.GetAttribute("number", "") != "1");
        }

        /// <summary>
        /// Constructor for Annotator
        /// </summary>
        public Annotator(List<AnnotationSource> annotationSources, ScrText scrText, int bookNum, ScrVers versification)
        {
            // example of an empty data source is an empty bookmarks list
            this.annotationSources = annotationSources;
            this.scrText = scrText;
            this.bookNum = bookNum;
            this.versification = versification;
        }

        /// <summary>
        /// Break nodes into fragments
        /// </summary>
        /// <remarks>
        /// Mono compiled with AOT doesn't handle the expression class correctly.
        /// Instead of figuring out why, I just broke it into two implementations
        /// and use a simple function for mono.
        /// </remarks>
        internal static List<IFragment> FindFragments(ScrStylesheet stylesheet, XPathNavigator node, ref string verseUsfm, bool replaceInvisibleChars)
        {
            // Non-.NET runtimes take the delegate path and .NET takes the compiled XPath; both
            // produce the same fragments and USFM.
            if (!Platform.IsDotNet)
            {
                return UsxFragmenter.FindFragments(stylesheet, node, AnnotateVerseStop, out verseUsfm, replaceInvisibleChars);
            }

            return UsxFragmenter.FindFragments(stylesheet, node, annotateVerseStop, out verseUsfm, replaceInvisibleChars);
        }

        /// <summary>
        /// Adds annot elements for every source's annotations in one verse node and records each
        /// under its id in annots.
        /// </summary>
        private void AnnotateVerseNode(XPathNavigator node, VerseRef verseRef, Dictionary<string, Annotation> annots)
        {
            // for each type of annotation
            var usfm = string.Empty;
            // Fragments and usfm are built lazily and reset to null after any edit, because
            // inserting annot elements invalidates node references and offsets.
            List<IFragment> fragments = null;
            var stylesheet = this.scrText.ScrStylesheet(verseRef.BookNum);
            foreach (var annSource in this.annotationSources.ToList())
            {
                // get all annotations in this verse
                IEnumerable<Annotation> annotations = null;
                if (fragments == null)
                {
                    // Sources are first asked without USFM, which avoids fragmenting the node; a
                    // null result means the source needs the verse USFM.
                    annotations = annSource.GetAnnotations(this.scrText, verseRef);
                }

                if (annotations == null)
                {
                    fragments = FindFragments(stylesheet, node, ref usfm, this.scrText.Settings.AllowInvisibleChars);
                    annotations = annSource.GetAnnotations(this.scrText, verseRef, usfm);
                }

                if (annotations != null)
                {
                    var end = int.MaxValue;
                    bool foundAnnotations = false;

                    // Splicing from the last start position backwards keeps earlier offsets valid,
                    // since each insertion only changes text after it.
                    var orderedAnnotations = annotations.OrderByDescending(ann => ann.ScriptureSelection.StartPosition);

                    foreach (var annot in orderedAnnotations)
                    {
                        foundAnnotations = true;
                        string annId = null;
                        // Annotations at position 0 need no text location and are simply appended
                        // to the verse node.
                        bool spliceNotAtStart = annot.ScriptureSelection.StartPosition != 0;

                        if (spliceNotAtStart)
                        {
                            if (fragments == null)
                            {
                                fragments = FindFragments(stylesheet, node, ref usfm, this.scrText.Settings.AllowInvisibleChars);
                            }

                            annId = SpliceAnnotation(this.scrText.ScrStylesheet(verseRef.BookNum), annot, end, node,
                                ref fragments, ref usfm, annSource.MaintainSelectionsOnWordBoundaries, annSource.AdjustForDuplicateSpaces, annSource.AllowAtEndOfEditableText,
                                                     this.scrText.Settings.AllowInvisibleChars);
                            // A null id means the selection could not be placed in the text, so it
                            // falls back to a verse-start annotation.
                            if (annId == null)
                            {
                                // annotation referred to non-existent text
                                // so process it as if it were at the start of the verse
                                // (This is now the default behavior, since testimony translations almost
                                // never have the study text, and people are okay with it.)
                                spliceNotAtStart = false;
                            }
                            else
                            {
                                // Remembered so the next, earlier annotation can tell whether it
                                // overlaps this one and needs fresh fragments.
                                end = annot.ScriptureSelection.StartPosition;
                            }
                        }

                        if (!spliceNotAtStart)
                        {
                            // Sidebar annotations reuse the study-bible selection's Guid so the id
                            // stays stable across renders; others get a new Guid.
                            annId = annot.Style.StartsWith(/*nc*/ "sidebar") ?
                                ((StudyBibleScriptureSelection)annot.ScriptureSelection).Guid.ToString() :
                                Guid.NewGuid().ToString();
                            var annotNav = node.CreateNavigator();

                            annotNav.AppendChildElement(string.Empty, /*nc*/"annot", string.Empty, null);

                            // AppendChildElement leaves the navigator on the parent, so the new
                            // element is found again as the last annot child.
                            annotNav = annotNav.SelectSingleNode(/*xp*/"annot[last()]");

                            // annotation identifier
                            annotNav.CreateAttribute(string.Empty, /*nc*/"id", string.Empty, annId);
                            // annotation type identifier
                            annotNav.CreateAttribute(string.Empty, /*nc*/"style", string.Empty, annot.Style);

                            if (annot.Icon != null)
                            {
                                annotNav.CreateAttribute(string.Empty, /*nc*/"icon", string.Empty, annot.Icon);
                            }

                            // The appended element changes the node, so fragments must be rebuilt
                            // and no later annotation counts as overlapping.
                            fragments = null;
                            end = int.MaxValue;
                        }

                        // store this annotation so our caller can retrieve it
                        annots[annId] = annot;
                    }

                    // Any annotation may have changed the tree, so the next source must
                    // refragment.
                    if (foundAnnotations)
                    {
                        fragments = null;
                    }
                }
            }
        }

        /// <summary>
        /// Breaks up a Node into separate nodes and VerseRefs
        /// </summary>
        internal void BreakUsxIntoVerses(XPathNavigator nav, [NotNull] out List<XPathNavigator> nodes,
	        [NotNull] out List<VerseRef> verses)
        {
	        BreakUsxIntoVerses(nav, out nodes, out verses, this.bookNum, this.versification);
        }

		/// <summary>
		/// Pairs every book, chapter (except chapter 1) and verse node with the verse reference in
		/// effect there; nodes and verses always have equal length.
		/// </summary>
		public static void BreakUsxIntoVerses(XPathNavigator nav, [NotNull] out List<XPathNavigator> nodes,
			[NotNull] out List<VerseRef> verses, int bookNum, ScrVers versification)
        {
            // Starts at chapter 1, verse 0 so text before the first verse marker counts as the
            // introduction.
            var verseRef = new VerseRef(bookNum, 1, 0, versification);
            nodes = new List<XPathNavigator>();
            verses = new List<VerseRef>();
            IEnumerable<XPathNavigator> selected = nav.Select(/*xp*/"//book | //chapter[@number!='1'] | //verse").Cast<XPathNavigator>();
            if (Platform.IsMono)
            {
                // Mono 2.10 selectNodes generates a reused XPathNavigator which causes this next
                // loop to get the same final NavigationContext for each navigator..
                // To work around this bug we generate a clone of each navigator.
                selected = selected.Select(item => item.Clone());
            }
            // Each item is cloned again because the loop stores navigators, which must not move
            // when the selection enumerates further.
            var clonedCollection = selected.Select(item => item.Clone());

            foreach (var item in clonedCollection)
            {
                if (item.Matches(/*xp*/"book"))
                {
                    verseRef.ChapterNum = 1;
                    verseRef.VerseNum = 0;
                }
                if (item.Matches(/*xp*/"chapter"))
                {
                    // Setting the chapter from text may give a negative number for unparsable
                    // values; the check below then drops the node.
                    verseRef.Chapter = item.GetAttribute("number", "");
                    verseRef.VerseNum = 0;
                }
                else if (item.Matches(/*xp*/"verse"))
                {
                    verseRef.Verse = item.GetAttribute("number", "");
                }

                if (verseRef.ChapterNum >= 0 && verseRef.VerseNum >= 0)
                {
                    nodes.Add(item);
                    verses.Add(verseRef.Clone());
                }
            }

            // When no marker exists, the first child of nav is paired with chapter 1 verse 0; with
            // no child both lists stay empty.
            if (verses.Count == 0)
            {
                // if there weren't any verses, we still want to annotate the Node that was given
                // so that it can be positioned correctly - some dialogs/controls rely on the
                // annotation being there
                if (!nav.MoveToFirstChild())
                {
                    return;
                }

                // nav has been moved to its first child, so that child is the node annotated.
                nodes.Add(nav);
                verses.Add(verseRef);
            }
        }

        /// <summary>
        /// Annotates a string of USX with annotations from custom data sources
        /// </summary>
        /// <param name="nav">XPathNavigator containing USX code</param>
        /// <param name="usfmObj">Object containing USFM that can be used for advanced
        /// work with custom annotation provider classes</param>
        /// <returns>Dictionary of annotations that were added, indexed by id</returns>
        public Dictionary<string, Annotation> AnnotateUsx(XPathNavigator nav, object usfmObj)
        {
            // Ids map to the Annotation objects so callers can find an annotation from its id in
            // the markup.
            var annots = new Dictionary<string, Annotation>();

            // If we don't have any annotation sources, don't even bother to mess with the text
            if (this.annotationSources.Count == 0)
            {
                return annots;
            }
            BreakUsxIntoVerses(nav, out var nodes, out var verses);

            // let datasources know what verses and usfm they'll be dealing with
            // this is most useful for datasources that store annotations in whole
            // chapter documents (like translation tasks)
            foreach (var annSource in new List<AnnotationSource>(this.annotationSources))
            {
                // All sources learn the full verse list before any node is annotated, so
                // chapter-based sources can load once.
                annSource.AssignVerses(scrText, verses, usfmObj);
            }

            // nodes and verses are parallel lists from BreakUsxIntoVerses.
            for (var i = 0; i < nodes.Count; ++i)
            {
                AnnotateVerseNode(nodes[i], verses[i], annots);
            }

            return annots;
        }

        private static void AddStandardAttributes(Annotation annot, XPathNavigator node, string id)
        {
            // annotation identifier
            node.CreateAttribute("", "id", "", id);
            // annotation type identifier
            node.CreateAttribute("", /*nc*/"style", "", annot.Style);
            if (annot.Icon != null)
            {
                node.CreateAttribute("", /*nc*/"icon", "", annot.Icon);
            }
        }

        /// <summary>
        /// Inserts an annot for one selection within the verse text and returns its id, or null
        /// when it belongs at the verse start or cannot be placed.
        /// </summary>
        internal static string SpliceAnnotation(ScrStylesheet stylesheet, Annotation annot, int previousStart, XPathNavigator topNode,
            ref List<IFragment> fragments, ref string usfm, bool maintainWordBoundaries, bool adjustForDuplicateSpaces, bool allowAtEndOfEditableText, bool replaceInvisibleChars)
        {
            if (fragments.Count == 0)
            {
                return null;
            }

            // Marks every usfm offset that lies in editable text, including each fragment's end;
            // e.g. a fragment at 10 of length 5 marks 10 to 15. Matches may only land on marked
            // positions.
            var fragPosMask = new bool[usfm.Length + 1];
            foreach (var frag in fragments)
            {
                var fi = frag.Offset;
                int end = frag.Offset + frag.Text.Length;
                while (fi <= end)
                {
                    fragPosMask[fi++] = true;
                }
            }

            // always allow at start of usfm
            fragPosMask[0] = true;

            var selection = annot.RecalculatedScriptureSelection ?? annot.ScriptureSelection;
            var contextBeforeValidated = selection.ContextBefore;
            var selectedTextValidated = selection.SelectedText;
            var contextAfterValidated = selection.ContextAfter;
            var startPositionValidated = selection.StartPosition;

            // Matching always starts from the stored selection, not a prior recalculation, so
            // drift does not accumulate between renders.
            if (StringUtils.MatchAndReviseContexts(usfm, annot.ScriptureSelection.ContextBefore,
                annot.ScriptureSelection.SelectedText,
                annot.ScriptureSelection.ContextAfter,
                annot.ScriptureSelection.StartPosition, fragPosMask, maintainWordBoundaries, adjustForDuplicateSpaces, allowAtEndOfEditableText, ref contextBeforeValidated,
                ref selectedTextValidated, ref contextAfterValidated, ref startPositionValidated, out var endPositionValidated))
            {
                annot.RecalculatedScriptureSelection = new ScriptureSelection(
                    selection.VerseRef, selectedTextValidated, startPositionValidated,
                    contextBeforeValidated, contextAfterValidated);
            }
            
            // A match at 0 is treated like an unplaced selection and reported as null so the
            // caller attaches it at verse start.
            if (startPositionValidated == 0)
            {
                return null;
            }

            int annotScriptureStart;
            int annotScriptureLen;
            if (annot.RecalculatedScriptureSelection != null)
            {
                annotScriptureStart = annot.RecalculatedScriptureSelection.StartPosition;
                annotScriptureLen = annot.RecalculatedScriptureSelection.SelectedText.Length;
            }
            else
            {
                annotScriptureStart = annot.ScriptureSelection.StartPosition;
                annotScriptureLen = annot.ScriptureSelection.SelectedText.Length;
            }

            // An annotation ending at or past the previous annotation's start overlaps spliced
            // text, so fragments and usfm are rebuilt from the tree.
            var annotScriptureEnd = annotScriptureStart + annotScriptureLen;
            // need new fragment positions when annotation end > previous annotation start
            if (previousStart <= annotScriptureEnd)
            {
                // all node references are probably bad now, thanks to the transform
                // so we need to find them again
                fragments = FindFragments(stylesheet, topNode, ref usfm, replaceInvisibleChars);
            }

            // determine with node the annotation selection endpoint falls on
            IFragment fragment = FindOffsetInFragments(fragments, startPositionValidated);

            // include start marker
            var annId = Guid.NewGuid().ToString();

            // determine annotation position in the fragment
            int offsetInFragment = Math.Max(0, startPositionValidated - fragment.Offset);
            // determine end of annotation for this fragment
            int lenInFragment = Math.Min(endPositionValidated - startPositionValidated, fragment.Text.Length - offsetInFragment);

            if (annot.Style.StartsWith(/*nc*/"sidebar"))
            {
                annId = ((StudyBibleScriptureSelection)annot.ScriptureSelection).Guid.ToString();
            }

            // Offset and length may be adjusted so a surrogate pair is never split.
            var annSubstring = fragment.Text.SubstringWithSurrogates(ref offsetInFragment, ref lenInFragment);

            var nav = fragment.Nav.CreateNavigator();

            // Element fragments get an annot child with type=attribute, telling later processing
            // the offset and length apply inside the element.
            if (!fragment.FragmentInTextNode)
            {
                //FragmentInTextNode=false in this case means I can use XmlDocument functions to work.
                // First, embed in annotation tag AFTER last open tag.
                if (annot.Style.StartsWith(/*nc*/"sidebar"))
                {
                    // Sidebars go at the end of the element, other annotations at the start.
                    nav.AppendChildElement("", /*nc*/"annot", "", "");
                }
                else
                {
                    nav.PrependChildElement("", /*nc*/"annot", "", "");
                }

                if (annot.Style.StartsWith(/*nc*/"sidebar"))
                {
                    nav = nav.SelectSingleNode(/*xp*/"annot[last()]");
                }
                else
                {
                    nav.MoveToChild(XPathNodeType.Element);
                }

                AddStandardAttributes(annot, nav, annId);
                // tell code that attributes only apply within offset/length
                // attribute type=attribute also implies a node length indicator
                nav.CreateAttribute("", /*nc*/"type", "", "attribute");
            }
            else
            {
                // FragmentInTextNode=true in this case means I should avoid createAttribute functions and XmlDocument functions
                // Substitute for XmlElement.InnerXml, which works in xslt processor .net 2.1 breaking the text up into multiple
                // fragments throughout the text without regard to node structure
                // and avoiding trying to addAttribute(move it.
                var annotLength = annSubstring.Length;
                var innerText = nav.Value;
                // Offsets that run past the node text cannot be spliced, so the annotation is
                // reported as unplaced.
                if (innerText.Length < offsetInFragment + annotLength)
                {
                    // there was some problem getting the offset to point correctly
                    return null;
                }
                var innerTextBefore = innerText.Substring(0, offsetInFragment);
                var innerTextAfter = innerText.Substring(offsetInFragment + annotLength);
                // The text node is split in three: text before, the annot with the selected text,
                // and the rest inserted after.
                nav.SetValue(innerTextBefore);

                nav.InsertElementAfter("", "annot", "", annSubstring);
                nav.MoveToNext();

                // the behavior for style sidebar is to always annotate to the end of the paragraph style which is directly
                // before the sidebar style. So no need for special handling here like above.
                AddStandardAttributes(annot, nav, annId);
                // CDATA fails when the text contains "]]>", so the fallback inserts it escaped.
                try
                {
                    nav.InsertAfter("<![CDATA[" + innerTextAfter + "]]>");
                }
                catch
                {
                    nav.InsertAfter(SecurityElement.Escape(innerTextAfter));
                }
            }

            return annId;
        }

        /// <summary>
        /// Binary search for the fragment containing offset; an offset at a fragment's end may
        /// return that fragment rather than the next.
        /// </summary>
        private static IFragment FindOffsetInFragments(List<IFragment> fragments, int offset)
        {
            // Offsets outside all fragments have no owning node and are rejected.
            if (fragments.Count == 0 || offset < fragments[0].Offset || offset > fragments[fragments.Count - 1].TextRange.End)
            {
                throw new ArgumentException("offset must be within the text range for the list of fragments");
            }

            int min = 0;
            int max = fragments.Count - 1;

            int i;
            IFragment fragment;
            while (true)
            {
                i = (min + max) / 2;
                fragment = fragments[i];
                if (fragment.Offset > offset && min < i)
                {
                    max = i - 1;
                }
                else if (fragment.Offset + fragment.Text.Length <= offset && max > i)
                {
                    min = i + 1;
                }
                else
                {
                    break;
                }
            }

            // The search can stop on a fragment starting after offset; the previous one then holds
            // it.
            if (fragment.Offset > offset && i > 0)
            {
                return fragments[i - 1];
            }

            return fragment;
        }
    }
}
