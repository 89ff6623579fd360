using System.Collections.Generic;

namespace Paratext.ScriptureBurrito.Metadata
{
    /// <summary>
    /// A dictionary mapping LanguageCodes to text, for text that may have multiple translations
    /// </summary>
    public sealed class LocalizedText : Dictionary<LanguageCode, string>
    {
        /// <summary>
        /// Starts empty; entries are added per language code.
        /// </summary>
        public LocalizedText() : base() { }

        public LocalizedText(LanguageCode langCode, string text)
        {
            // One-entry form for text known in a single language. Add throws on a repeated key, so
            // each language code appears at most once.
            Add(langCode, text);
        }
    }
}
