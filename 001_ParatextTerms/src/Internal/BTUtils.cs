/*
 * Turns a language id into a display name for the user interface, preferring the localized full
 * name.
 */
using NetLoc;
using Paratext.Data.Languages;

namespace Paratext.Terms.Internal
{
    public static class BTUtils
    {
        public static string GetUILanguageName(LanguageId languageId)
        {
            string localizedLanguageName = ParatextLocalizer.Default.LanguageIdToFullName(languageId.Id);
            // Getting the raw id back means no localized name was found, so the ISO 639 name is
            // used instead.
            if (localizedLanguageName == languageId.Id)
                return languageId.Iso639Name;
            return localizedLanguageName;
        }
    }
}
