/*
 * Finds places where the text following a style marker starts with a lowercase letter, and reports
 * those not listed as valid. GetReferencesInternal sends note and caption tokens to one
 * ProcessUncapitalizedStyles instance and verse and other text to a second one. Both add their
 * hits to one shared list, in token order. ProcessUncapitalizedStyles extracts a single character
 * after each style. It only evaluates tokens whose first cased word-forming character is
 * lowercase, and it skips over glottal stops that the language lists as having no case.
 */
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.ToolsMenu;
using PtxUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Checking.Checks
{
    /// <summary>
    /// Scripture Check.  Scans text looking for style markers followed by lowercase characters
    /// </summary>
    public class UncapitalizedStylesCheck : ScriptureInventoryBase
    {
        public const string validItemsParameter = "ValidUncapitalizedStyles";
        public const string invalidItemsParameter = "InvalidUncapitalizedStyles";

        public override Enum<CheckType> Type
        {
            get { return CheckType.Capitalization; }
        }

        public override CheckDataFormat NeededFormat
        {
            get { return CheckDataFormat.TextTokens; }
        }

        public override string CheckMarkSettingsKey
        {
            get { return ""; }
        }

        public override string GetLocalizedCheckName(ChecksDataSource source)
        {
            return Localizer.Str("Markers followed by lowercase letter");
        }

        public override string LocalizedSetupCommand
        {
            get { return Localizer.Str("'Tools > Checking inventories > Markers followed by lowercase'"); }
        }

        public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
        {
            List<TextTokenSubstring> refs = GetReferences(source.TextTokens, "");
            
            string errorMessage = Localizer.Str("Text of marker/style does not begin with a capital: {0}");
            // Only items that IsValid rejects are reported, with the extracted text wrapped in
            // "||" inside the message.
            foreach (var tts in refs.Where(tts => !IsValid(tts.InventoryText)))
                recordError.RecordError(tts.Token, tts.Offset, tts.Length, this,
                    string.Format(errorMessage, "||" + tts.InventoryText + "||"), MessageId.CapStyle_MarkerTextNotCapital);
        }

        public override List<CMSOption> InventoryOptions
        {
            get { return null; }
        }

        protected override string ValidItemsParameterName
        {
            get { return validItemsParameter; }
        }

        protected override string InvalidItemsParameterName
        {
            get { return invalidItemsParameter; }
        }

        public override string CheckName
        {
            get { return "No Capital after Style"; }
        }

        public override string InventoryColumnHeader
        {
            get { return Localizer.Str("Uncapitalized Styles"); }
        }

        protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
        {
            // Separate processor objects handle the two token groups, so note and caption text and
            // main text are processed apart. Token types outside both groups are never examined.
            var processStyles = new ProcessUncapitalizedStyles(checksDataSource);
            var processAttributes = new ProcessUncapitalizedStyles(checksDataSource);
            var uncapitalizedStyles = new List<TextTokenSubstring>();

            foreach (var token in tokens)
            {
                if (token.TextType == TextType.NoteText || token.TextType == TextType.PictureCaption)
                {
                    processAttributes.ProcessToken(token, desiredKey, uncapitalizedStyles);
                }
                if (token.TextType == TextType.VerseText || token.TextType == TextType.Other ||
                    token.TextType == TextType.Unknown)
                {
                    processStyles.ProcessToken(token, desiredKey, uncapitalizedStyles);
                }
            }

            return uncapitalizedStyles;
        }


    }

    /// <summary>
    /// Process tokens to get at the style markers (and their starting positions in the token's text)
    /// </summary>
    internal class ProcessUncapitalizedStyles : ProcessStyles
    {
        private readonly CharacterCategorizer categorizer;
        // glottal stops are treated as neither upper nor lower case for these checks, so they are special-cased
        private readonly List<char> glottalStops = new List<char>();

        public ProcessUncapitalizedStyles(ChecksDataSource checksDataSource)
        {
            categorizer = checksDataSource.CharacterCategorizer;
            // This sets the base class field so that exactly one character following the style is
            // extracted as the inventory text.
            numCharsToExtract = 1; // want one letter after the style
            // A saltillo or modifier letter apostrophe is treated as a glottal stop only when the
            // language's no-case letters include it. Otherwise the list stays empty and no
            // character is skipped.
            if (checksDataSource.LanguageCharacters.NoCaseLetters.Contains('ꞌ'))
            {
                glottalStops.Add('ꞌ');
            }
            if (checksDataSource.LanguageCharacters.NoCaseLetters.Contains('ʼ'))
            {
                glottalStops.Add('ʼ');
            }
        }

        protected override bool IgnoreEmptyTokens
        {
            get { return true; }
        }

        /// <summary>
        /// Tokens whose text starts with an uppercase letter, or has no cased letter at all, are
        /// not evaluated.
        /// </summary>
        protected override bool ShouldTokenBeEvaluated(ITextToken tok)
        {
            return IsFirstWordFormingCharacterLower(tok);
        }

        private bool IsFirstWordFormingCharacterLower(ITextToken tok)
        {
            // The scan stops at the first word-forming character that is not a glottal stop and
            // has case. For "ꞌaba", with ꞌ registered as a glottal stop, it skips ꞌ and returns
            // true for "a". For "Aba" it returns false.
            for (int i = 0; i < tok.Text.Length; i++)
            {
                var c = tok.Text[i];
                if (categorizer.IsWordFormingCharacter(c) && !glottalStops.Contains(c))
                {
                    if (categorizer.IsLower(c) || categorizer.IsUpper(c))
                    {
                        return categorizer.IsLower(c);
                    }
                }
            }
            // This is reached when no cased word-forming character exists, including for empty
            // text, so such tokens are treated as not lowercase.
            return false;
        }
    }
}
