/*
 * Finds and inventories the characters used in scripture text tokens and reports those not
 * accepted as valid. HandleSequences is the shared core: it skips verse and chapter numbers and
 * null text, splits each token's text into sequences, and calls back with each sequence and its
 * offset. RunAnnotationCheck and GetReferencesInternal both rely on it. Sequences are either
 * single characters with surrogate pairs kept together, or combinations from the language engine,
 * depending on the source's CharacterShowCombinations flag. Initialize must run first, because the
 * splitting and AlwaysValidItems read the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using Paratext.ToolsMenu;
using PtxUtils;

namespace Paratext.Checking.Checks
{
    public class CharactersCheck : ScriptureInventoryBase, IAnnotationCheck
    {
        public const string validItemsParameter = "ValidCharacters";
        public const string invalidItemsParameter = "InvalidCharacters";
        /// <summary>
        /// Stays null until Initialize assigns it, so reading AlwaysValidItems before then fails.
        /// </summary>
        private CharacterCategorizer categorizer;

        private LanguageCharacters characters;

        public void RunAnnotationCheck(ChecksDataSource source, IRecordAnnotationCheckError recordError)
        {
            // Every sequence that IsValid rejects is recorded as a span of key.Length UTF-16 units
            // starting at its offset within the token.
            HandleSequences(source.TextTokens, (token, key, offset) =>
                                                   {
                                                       if (!IsValid(key))
                                                       {
                                                           recordError.RecordError(token, offset, key.Length, Type);
                                                       }
                                                   });
        }

        public override Enum<CheckType> Type
        {
            get { return CheckType.Character; }
        }

        public override CheckDataFormat NeededFormat
        {
            get { return CheckDataFormat.TextTokens; }
        }

        public override string CheckMarkSettingsKey
        {
            get { return "Check_Characters"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetLocalizedCheckName(ChecksDataSource source)
        {
            // A null source, or one not showing combinations, falls back to the base class name.
            if (source != null && source.CharacterShowCombinations)
                return Localizer.Str("Characters (Combinations)");

            return base.GetLocalizedCheckName(source);
        }

        public override string LocalizedSetupCommand
        {
            get { return Localizer.Str("'Tools > Checking inventories > Characters inventory'"); }
        }

        public override void Initialize(ChecksDataSource source)
        {
            // categorizer and checksDataSource are read later by AlwaysValidItems, HandleSequences
            // and CharacterSequences, so both must be set here before any of those run.
            categorizer = source.CharacterCategorizer;
            base.Initialize(source);
            checksDataSource = source;
            characters = checksDataSource.LanguageCharacters;
        }

        private readonly string invalidCharMessage = Localizer.Str("Invalid or unknown character: {0}");
        private readonly string invalidDiacriticMessage = Localizer.Str("Invalid or unknown character diacritic combination: {0}");

        public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
        {
            foreach (var charStringSub in GetReferences(source.TextTokens, ""))
            {
                var str = charStringSub.InventoryText;
                if (IsValid(str)) continue;

                // The message is chosen by UTF-16 length. "x" gets the plain character message,
                // while "e" followed by a combining accent has length 2 and gets the diacritic
                // message. A surrogate pair also has length 2, so it takes the diacritic message
                // too.
                var msg = str.Length > 1 ? invalidDiacriticMessage : invalidCharMessage;

                // The offending text is wrapped in "||" inside the message, and the message id
                // follows the same length test as the wording.
                recordError.RecordError(charStringSub.Token, charStringSub.Offset, charStringSub.Length, this,
                    String.Format(msg, "||" + str + "||"), str.Length > 1? MessageId.Char_CharComboInvalid: MessageId.Char_CharacterInvalid);
            }
        }

        public override List<CMSOption> InventoryOptions
        {
            get { return null; }
        }

        public override string CheckName
        {
            get { return "Character"; }
        }

        public override string InventoryColumnHeader
        {
            get { return Localizer.Str("Character"); }
        }

        protected override string ValidItemsParameterName
        {
            get { return validItemsParameter; }
        }

        protected override string InvalidItemsParameterName
        {
            get { return invalidItemsParameter; }
        }

        public override bool ReloadProjectWhenInventoryItemsSaved { get { return true; } }

        protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
        {
            List<TextTokenSubstring> characterSequences = new List<TextTokenSubstring>();
            
            // An empty desiredKey means every sequence is collected; otherwise only exact matches
            // are kept.
            bool lookingForASpecificKey = desiredKey != "";

            HandleSequences(tokens, (token, key, offset) =>
            {
                if (!lookingForASpecificKey || desiredKey == key)
                {
                    TextTokenSubstring tts = new TextTokenSubstring(token, offset, key.Length);
                    characterSequences.Add(tts);
                }
            });
            return characterSequences;
        }

        public void InventoryTokens(int bookNum, TextInventory inventory, IEnumerable<ITextToken> tokens, bool characterAdvancedView)
        {
            foreach (var tok in tokens)
            {
                // Verse and chapter number tokens are left out of the inventory, the same way
                // HandleSequences leaves them out of checking.
                if (tok.TextType == TextType.VerseNumber || tok.TextType == TextType.ChapterNumber) continue;
                if (tok.Text == null) continue;

                // Combination splitting here depends on the characterAdvancedView argument, not on
                // the source's CharacterShowCombinations flag that HandleSequences uses.
                if (characterAdvancedView)
                {
                    InventoryCharacterSequence(inventory, bookNum, CharacterSequences(tok.Text));
                }
                else
                {
                    InventoryCharacterSequence(inventory, bookNum, SimpleCharacterSequences(tok.Text));
                }
            }
        }

        private void HandleSequences(IEnumerable<ITextToken> tokens, Action<ITextToken, string, int> handleSequence)
        {
            foreach (var tok in tokens)
            {
                if (tok.TextType == TextType.VerseNumber || tok.TextType == TextType.ChapterNumber) continue;
                // Null text is skipped here. InventoryTokens skips it as well.
                if (tok.Text == null) continue;

                // The same flag picks the splitter for both annotation checking and reference
                // gathering, so both see identical sequences.
                var sequences = checksDataSource.CharacterShowCombinations
                                    ? CharacterSequences(tok.Text)
                                    : SimpleCharacterSequences(tok.Text);

                // Offsets add up the sequence lengths. For "ab" they are 0 and 1, and for "é"
                // written as e plus a combining accent, then "b", they are 0 and 2. This works
                // only if the sequences, laid end to end, reproduce the token text.
                var offset = 0;
                foreach (var seq in sequences)
                {
                    handleSequence(tok, seq, offset);
                    offset += seq.Length;
                }
            }
        }

        private IEnumerable<string> CharacterSequences(string text)
        {
            return checksDataSource.LanguageEngine.CharacterSequences(text);
        }

        private static IEnumerable<string> SimpleCharacterSequences(string text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                // A high surrogate that is not the last character is returned together with the
                // next character, which is not checked to be a low surrogate, and the loop skips
                // past it. A high surrogate in the last position is returned alone.
                if (CharacterCategorizer.IsHighSurrogate(text[i]) && i < text.Length - 1)
                {
                    yield return text.Substring(i, 2);
                    i++;
                }
                else
                {
                    yield return text[i].ToString();
                }
            }
        }

        public override IEnumerable<string> AlwaysValidItems
        {
            get
            {
                var items = new List<string>();
                // Space, carriage return and line feed are always accepted. So are the
                // categorizer's letters and word-medial punctuation, except entries that contain a
                // control character.
                items.AddRange(" \r\n".Select(ch => ch.ToString()));
                items.AddRange(categorizer.Letters.Where(l => l.All(c => !char.IsControl(c))));
                items.AddRange(categorizer.WordMedialPunctuation.Where(l => l.All(c => !char.IsControl(c))));
                return items;
            }
        }

        private static void InventoryCharacterSequence(TextInventory inventory, int bookNum, IEnumerable<string> sequence)
        {
            foreach (string str in sequence)
            {
                // Space, CR and LF get no inventory entries, although they still pass the check
                // through AlwaysValidItems.
                if (str == " " || str == "\r" || str == "\n") continue;
                inventory.GetValue(str).AddReference(bookNum);
            }
        }
    }
}
