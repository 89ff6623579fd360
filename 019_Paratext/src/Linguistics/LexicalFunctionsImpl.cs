/*
 * Shows a modal RelatedLexemesForm built from all the arguments and returns the lexical form of
 * the lexeme the user picked.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.SubsystemInterfaces;

namespace Paratext.Linguistics
{
    internal class LexicalFunctionsImpl : ILexicalFunctions
    {
        public string SelectRelatedLexeme(LexiconV2 lexicon, string queryEntry, IEnumerable<RelatedLexeme> relatedLexemes, string queryEntryLanguage,
            string vernacularLanguage, bool showLookupBtn, string title, string helpText, bool editable)
        {
            using (var dlg = new RelatedLexemesForm(lexicon, queryEntry, relatedLexemes,
                queryEntryLanguage, vernacularLanguage, showLookupBtn, title, helpText, editable))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    return dlg.SelectedLexeme.LexicalForm;
                }
            }
            // Reached when the dialog closes with any result other than OK, so callers must handle
            // null.
            return null;
        }
    }
}
