/*
 * Finds lexemes in a lexicon that are related to a given lexeme or biblical term, and builds
 * interlinear display strings for lexemes and word analyses. Both public GetRelatedLexemes
 * overloads turn their input into a gloss set per language and a set of semantic domain names.
 * They then pass both to a private scan that walks the senses of every non-stem lexeme. Results
 * are produced lazily, so the scan runs only when the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics
{
    public static class LexiconExtensions
    {
        public static IEnumerable<RelatedLexeme> GetRelatedLexemes(this Lexicon lexicon, Lexeme lexeme)
        {
            if (lexeme == null)
                yield break;

            // Only glosses in the lexicon's valid languages are kept. Language keys and gloss
            // texts compare case-insensitively, so "Lamb" under "EN" later matches "lamb" under
            // "en".
            HashSet<string> languages = new HashSet<string>(lexicon.ValidLanguages);
            Dictionary<string, HashSet<string>> glosses = lexeme.Senses.SelectMany(s => s.Glosses).Where(g => languages.Contains(g.Language))
                .GroupBy(g => g.Language).ToDictionary(g => g.Key, g => new HashSet<string>(g.Select(lt => lt.Text), StringComparer.InvariantCultureIgnoreCase),
                    StringComparer.InvariantCultureIgnoreCase);
            HashSet<string> semanticDomainNames = new HashSet<string>(lexeme.Senses.SelectMany(s => s.SemanticDomains).Select(sd => sd.Name), StringComparer.InvariantCultureIgnoreCase);
            foreach (RelatedLexeme relatedLexeme in GetRelatedLexemes(lexicon, glosses, semanticDomainNames))
            {
                // The scan finds the source lexeme through its own glosses and domains, so it is
                // dropped here by Equals.
                if (!relatedLexeme.Lexeme.Equals(lexeme))
                    yield return relatedLexeme;
            }

            // Explicit lexical relations come after all gloss and domain matches, labelled with
            // the relation name.
            foreach (LexicalRelation relation in lexeme.LexicalRelations)
                yield return new RelatedLexeme(relation.Lexeme, RelatedLexemeType.Lexical, relation.Name);
        }

        public static IEnumerable<RelatedLexeme> GetRelatedLexemes(this Lexicon lexicon, Term term)
        {
            // Term glosses are matched only under the localizer's language id, so without one
            // nothing can match.
            if (term == null || Localizer.Default?.LocLanguage == null)
                return Enumerable.Empty<RelatedLexeme>();

            Dictionary<string, HashSet<string>> glosses = new Dictionary<string, HashSet<string>>(
                StringComparer.InvariantCultureIgnoreCase);
            LocLanguage locLanguage = Localizer.Default.LocLanguage;
            // Entries are split on ";" but not trimmed, so "lamb; sheep" yields "lamb" and "
            // sheep".
            glosses[locLanguage.Id] = new HashSet<string>(term.Gloss.Split(new[] { ";" },
                    StringSplitOptions.RemoveEmptyEntries),
                StringComparer.InvariantCultureIgnoreCase);
            return GetRelatedLexemes(lexicon, glosses,
                new HashSet<string>(term.SemanticDomains, StringComparer.InvariantCultureIgnoreCase));
        }

        private static IEnumerable<RelatedLexeme> GetRelatedLexemes(Lexicon lexicon,
            Dictionary<string, HashSet<string>> glosses, HashSet<string> semanticDomainNames)
        {
            // Maps each language id used by a standard project to a display name, and the first
            // project for an id wins. Only the keys are read below: a valid language is checked
            // only if some project uses it.
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            foreach (ScrText scrText in ScrTextCollection.ScrTexts(IncludeProjects.Standard).Where(st => !string.IsNullOrEmpty(st.Settings.LanguageID.Id)))
            {
                if (!mapping.ContainsKey(scrText.Settings.LanguageID.Id))
                    mapping[scrText.Settings.LanguageID.Id] = scrText.DisplayLanguageName;
            }

            foreach (Lexeme lexeme in lexicon.Lexemes.Where(l => l.Type != LexemeType.Stem))
            {
                foreach (LexiconSense sense in lexeme.Senses)
                {
                    // Keys compare exactly here, and ToDictionary throws if a sense has two
                    // glosses with the same language.
                    Dictionary<string, string> lexemeGlosses = sense.Glosses.ToDictionary(lt => lt.Language, lt => lt.Text);
                    foreach (string cultureInfo in lexicon.ValidLanguages.Where(mapping.ContainsKey))
                    {
                        if (lexemeGlosses.TryGetValue(cultureInfo, out string gloss) &&
                            glosses.TryGetValue(cultureInfo, out HashSet<string> glossSet) &&
                            glossSet.Contains(gloss))
                        {
                            yield return new RelatedLexeme(lexeme, RelatedLexemeType.Gloss,
                                gloss);
                            // Each sense yields at most one gloss match, from the first qualifying
                            // language in lexicon order. Domains are still checked afterwards, so
                            // one lexeme can be yielded several times.
                            break;
                        }
                    }

                    foreach (LexiconSemanticDomain semanticDomain in
                             sense.SemanticDomains)
                    {
                        if (semanticDomainNames.Contains(semanticDomain.Name))
                        {
                            yield return new RelatedLexeme(lexeme, RelatedLexemeType.SemanticDomain, semanticDomain.Name);
                        }
                    }
                }
            }
        }

        public static string InterlinearDisplayString(this Lexeme lexeme)
        {
            // Affix forms get markers showing where they attach: prefix "un" becomes "un-" and
            // suffix "ed" becomes "-ed". An empty affix form yields "", and an unknown type falls
            // back to the lexeme Id.
            switch (lexeme.Type)
            {
                case LexemeType.Root:
                    return "/" + lexeme.LexicalForm + "/";
                case LexemeType.Stem:
                case LexemeType.Word:
                    return lexeme.LexicalForm;
                case LexemeType.Suffix:
                    return (lexeme.LexicalForm.Length > 0 ? "-" : "") + lexeme.LexicalForm;
                case LexemeType.Prefix:
                    return (lexeme.LexicalForm.Length > 0 ? lexeme.LexicalForm + "-" : "");
                case LexemeType.Infix:
                    return (lexeme.LexicalForm.Length > 0 ? "<" + lexeme.LexicalForm + ">" : "");
                case LexemeType.Phrase:
                    return "[" + lexeme.LexicalForm + "]";
                default:
                    return lexeme.Id;
            }
        }
        public static string InterlinearDisplayString(this WordAnalysis wordAnalysis)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Each lexeme of the analysis is appended in order with a separator suited to its
            // type.
            foreach (Lexeme lexeme in wordAnalysis)
            {
                switch (lexeme.Type)
                {
                    case LexemeType.Prefix:
                        builder.Append(lexeme.LexicalForm + "+ ");
                        break;
                    case LexemeType.Suffix:
                        builder.Append("+" + lexeme.LexicalForm + " ");
                        break;
                    case LexemeType.Infix:
                        builder.Append("<" + lexeme.LexicalForm + ">");
                        break;
                    default:
                        builder.Append(lexeme.LexicalForm + " ");
                        break;
                }
            }

            // Prefix "re", word "build" and suffix "ing" give "re+ build +ing " before the
            // trailing space is trimmed. An infix adds no space, so it abuts the next form.
            return builder.ToString().TrimEnd();
        }
    }
}
