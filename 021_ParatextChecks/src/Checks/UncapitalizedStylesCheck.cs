using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Checks.CMS;
using NetLoc;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using UnicodeHelper;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Text occurring after a style marker should be capitalized.
	/// </summary>
	public class UncapitalizedStylesCheck : ScriptureInventoryBase
	{
		public const string validItemsParameter = "ValidUncapitalizedStyles";
		public const string invalidItemsParameter = "InvalidUncapitalizedStyles";

		#region Overrides of CheckBase<TextTokenSubstring>

		public override PtxUtils.Enum<CheckType> Type
		{
			get { return CheckType.StylesCapitalization; }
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
			return Localizer.Str("UncapitalizedStylesCheck_1", "Markers followed by lowercase letter");
		}

		public override string LocalizedSetupCommand
		{
			get { return Localizer.Str("UncapitalizedStylesCheck_2", "'Tools > Checking inventories > Markers followed by lowercase'"); }
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			List<TextTokenSubstring> capTTS = GetReferences(source.TextTokens, "");
			string errorMsg = Localizer.Str("UncapitalizedStylesCheck_3", "Text of marker/style does not begin with a capital: {0}");
			foreach (TextTokenSubstring tts in capTTS.Where(tts => !IsValid(tts)))
			{
				recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type, string.Format(errorMsg, "||" + tts.InventoryText + "||"),
					MessageId.CapStyle_MarkerTextNotCapital, VerseListItemType.Context);
			}
		}
		#endregion

		#region Overrides of ScriptureInventoryBase

		/// <summary>
		/// The list of options available when customizing the inventory.
		/// </summary>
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

		/// <summary>
		/// This is used when the inventory is saved to the project.
		/// </summary>
		public override string CheckName
		{
			get { return "No Capital after Style"; }
		}

		/// <summary>
		/// This is used for spelling inventory.
		/// </summary>
		public override string InventoryColumnHeader
		{
			get { return Localizer.Str("UncapitalizedStylesCheck_4", "Uncapitalized Styles"); }
		}

		/// <summary>
		/// Override this to collect the references corresponding to the specific token or multigraph.
		/// This is only called if the desiredKey is non-empty.
		/// </summary>
		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			// Each processor keeps its own style state, so notes and figures do not affect which
			// main-text token counts as first after a marker.
			var noteProcessor = new ProcessUncapitalizedStyles(checksDataSource);
			var normalProcessor = new ProcessUncapitalizedStyles(checksDataSource);

			var result = new List<TextTokenSubstring>();
			foreach (var tok in tokens)
			{
				switch (tok.TextType)
				{
					case TextType.Note:
					case TextType.Figure:
						normalProcessor.ProcessToken(tok, desiredKey, result);
						break;

					case TextType.VerseText:
					case TextType.ChapterNumber:
					case TextType.VerseNumber:
						noteProcessor.ProcessToken(tok, desiredKey, result);
						break;
				}
			}
			return result;
		}
		#endregion
	}

	class ProcessUncapitalizedStyles : ProcessStyles
	{
		private readonly CharacterCategorizer categorizer;
		private readonly LanguageCharacters characters;
		private readonly List<UCodepoint> glottalStops = new List<UCodepoint>();

		public ProcessUncapitalizedStyles(ChecksDataSource checksDataSource)
		{
			categorizer = checksDataSource.CharacterCategorizer;
			characters = checksDataSource.LanguageCharacters;
			// Each token gets its own processor instance, with glottal stops handled as in the
			// punctuation check.
			numCharsToExtract = 1;
			if (checksDataSource.LanguageCharacters.NoCaseLetters.Contains('ꞌ'))
				glottalStops.Add('ꞌ');
			if (checksDataSource.LanguageCharacters.NoCaseLetters.Contains('ʼ'))
				glottalStops.Add('ʼ');
		}

		protected override bool IgnoreEmptyTokens => true;

		protected override bool ShouldTokenBeEvaluated(ITextToken tok)
		{
			// All we need to do here is check if the text of the token starts
			// with a lowercase character. If it does, then, because it's the
			// first token after a style token, we have an error.
			// (empty tokens will not make it to this point)
			return IsFirstWordFormingCharacterLower(tok);
		}

		private bool IsFirstWordFormingCharacterLower(ITextToken tok)
		{
			var text = new UString(tok.Text);
			for (int i = 0; i < text.Length; i++)
			{
				// Searches the text as written. The first cased multigraph or cased letter
				// decides, and anything before it, such as punctuation, digits or glottal stops,
				// is passed over.
				var multigraph = characters.GetMultigraph(text, i);
				if (multigraph != null && characters.IsCasedMultigraph(multigraph))
					return characters.IsLowerMultigraph(multigraph);

				UCodepoint cc = text[i];
				//  Find first word forming character, in case there are punctuation or other things before it.
				if (categorizer.IsWordFormingCharacter(cc, true) && !glottalStops.Contains(cc))
				{
					if (categorizer.IsLower(cc) || categorizer.IsUpper(cc))
					{
						return categorizer.IsLower(cc);
					}
				}
			}
			// A token with no cased letter at all is not reported.
			return false;
		}
	}
}
