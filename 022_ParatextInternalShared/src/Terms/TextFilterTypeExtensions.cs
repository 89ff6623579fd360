/*
 * Turns a text filter type into the localized label used, for example, in the find filter's
 * description.
 */
using NetLoc;

namespace Paratext.Data.Terms
{
    public static class TextFilterTypeExtensions
    {
        /// <summary>
        /// Each label is localized again on every call, so it follows the current interface
        /// language.
        /// </summary>
        public static string LocalizedString(this TextFilterType filterType)
        {
            switch (filterType)
            {
                case TextFilterType.TermGreek:
                    return Localizer.Str("Greek term");
                case TextFilterType.TermHebrew:
                    return Localizer.Str("Hebrew term");
                case TextFilterType.TermOther:
                    return Localizer.Str("Term");
                case TextFilterType.Renderings:
                    return Localizer.Str("Renderings");
                case TextFilterType.Notes:
                    return Localizer.Str("Rendering descriptions");
                case TextFilterType.Glossary:
                    return Localizer.Str("Glossary");
                case TextFilterType.ScriptureReference:
                    return Localizer.Str("Scripture reference");
                case TextFilterType.GlossSentence:
                    return Localizer.Str("Gloss sentence");
                case TextFilterType.ProjectSentence:
                    return Localizer.Str("Project sentence");
                // Gloss and every type without its own case, such as GlossWords and OrListOfRegex,
                // share this label.
                default:
                    return Localizer.Str("Gloss");
            }
        }
    }
}
