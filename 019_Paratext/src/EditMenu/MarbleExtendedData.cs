/*
 * Builds what the find results list shows and does for one hit in a Marble resource: a message
 * line, moving the resource window to the hit, and opening a nested find dialog. The constructor
 * fixes the resource, search word, matched token and context flag for the hit. A null token means
 * the word has no link in that resource, which changes both the message and the scroll target.
 * GetMessage reads the selection's verse tokens, then either renders the whole verse around the
 * match or lists only the matching words.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Marble;

namespace Paratext.EditMenu
{
    public class MarbleExtendedData : IExtendedItemData
    {
        private readonly MarbleScrText scrText;
        private readonly string searchWord;
        private readonly MarbleToken token;
        private readonly bool showInContext;

        public MarbleExtendedData(MarbleScrText scrText, string searchWord, MarbleToken token, bool showInContext)
        {
            this.scrText = scrText;
            this.searchWord = searchWord;
            this.token = token;
            this.showInContext = showInContext;
        }

        public string GetMessage(ScriptureSelection selection)
        {
            // A null token gives the localized not-linked message before any verse tokens are
            // read.
            if (token == null)
            {
                return string.Format(
                    Localizer.Str("FindReplaceForm_35", "{0} not linked in {1}"),
                    searchWord, scrText.Name);
            }

            var verseTokens = scrText.GetVerseTokens(selection.VerseRef);
            return showInContext ? GetResultInContext(verseTokens) : GetFoundText(verseTokens);
        }

        public void ScrollToSelectedText(object paratextWindow, ScriptureSelection selection)
        {
            if (!(paratextWindow is MarbleForm marbleWin))
                return;

            // When showInContext is false, we know that the search itself is insensitive to
            // diacritics, so we can always select just the token if there is one; otherwise,
            // select the entire verse.
            if (token == null)
                marbleWin.Reference = selection.VerseRef;
            else
                marbleWin.SelectWord(selection.VerseRef, token.Id);
        }

        public void PerformFind(object paratextWindow, ScriptureSelection selection)
        {
            if (!(paratextWindow is MarbleForm marbleWin))
                return;

            // The dialog starts from this hit's verse, text and token, and using disposes it once
            // the modal dialog closes.
            using var findAndReplaceForm = FindReplaceForm.CreateEnhancedResourceFindReplaceForm(
                scrText, selection.VerseRef, selection.SelectedText, token,
                marbleWin.UseTransliteratedForm, marbleWin, false);

            findAndReplaceForm.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the verse text from link, plain, paragraph-start and reference tokens, and
        /// records the span from where the first matching token starts to where the last one ends,
        /// so separated matches are covered by one span.
        /// </summary>
        private string GetResultInContext(List<MarbleToken> verseTokens)
        {
            var resultTextBuilder = new StringBuilder();
            var startMatch = -1;
            var lengthMatch = 0;

            MarbleToken previousToken = null;
            foreach (var t in verseTokens.Where(t => t.Type == MarbleTokenType.TextLink || t.Type == MarbleTokenType.PlainText || t.Type == MarbleTokenType.ParagraphStart || t.Type == MarbleTokenType.Reference))
            {
                if (t.Type == MarbleTokenType.ParagraphStart)
                {
                    // A paragraph start adds one separating space, but none at the start of the
                    // verse; the next text link then adds no second space.
                    if (previousToken != null)
                        resultTextBuilder.Append(" ");
                    previousToken = t;
                    continue;
                }

                // A token counts as a match when its TargetLinks equals the searched token's.
                if (token.TargetLinks == t.TargetLinks)
                {
                    // startMatch is taken before any space is added, so the span can begin with
                    // that space.
                    if (startMatch == -1)
                        startMatch = resultTextBuilder.Length;

                    // This is the starting token that we are looking for and we have seen other text links, so let's add a space.
                    if (previousToken != null && previousToken.Type == MarbleTokenType.TextLink)
                        resultTextBuilder.Append(" ");

                    resultTextBuilder.AppendFormat("{0}", t.Value);
                    // Example: "in" then matching "the" gives "in the", startMatch 2, lengthMatch
                    // 6 - 2 = 4, the space included.
                    lengthMatch = resultTextBuilder.Length - startMatch;
                    previousToken = t;
                    continue;
                }

                // Only adjacent text links get a space between them; plain text and references are
                // appended as they are.
                if (t.Type == MarbleTokenType.TextLink && previousToken != null && previousToken.Type == MarbleTokenType.TextLink)
                    resultTextBuilder.Append(" ");

                resultTextBuilder.Append(t.Value);
                previousToken = t;
            }

            // With no matching token a fixed English message is returned; otherwise
            // StringInContext gets the text, the match offset and length, and 30.
            return startMatch < 0 ?
                "No verse text found" :
                scrText.Language.StringInContext(resultTextBuilder.ToString(), startMatch, lengthMatch, 30);
        }

        private string GetFoundText(List<MarbleToken> verseTokens)
        {
            // Returns an empty string when no linked word in the verse matches.
            return string.Join(" … ", verseTokens
                .Where(t => t.Type == MarbleTokenType.TextLink && t.TargetLinks == token.TargetLinks)
                .Select(t => t.Value));
        }
    }
}
