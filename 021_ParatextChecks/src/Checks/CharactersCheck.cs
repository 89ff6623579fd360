using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectFileAccess;
using PtxUtils;
using PtxUtils.Text;
using UnicodeHelper;

namespace Paratext.Checks.Checks
{
	#region CharactersCheck class
	/// <summary>
	/// This class contains methods that check text for invalid or unknown characters or character pairs. All legal
	/// characters, including scripture text 'words' are contained within a file containing all valid character
	/// inventory items. Any character or character pair found within the scripture text that is not in this list
	/// will result in a Check Error. Invalid characters will have check error messages of "Invalid or unknown character" and
	/// invalid character combinations will have check error messages of "Invalid or unknown character combination".
	/// </summary>
	public class CharactersCheck : ScriptureInventoryBase
	{
		#region Constructor
		/// <summary>
		/// Constructor that sets the check messages
		/// </summary>
		public CharactersCheck() :base()
		{
		}
		#endregion

		#region Constants
		/// <summary>
		/// Parameter name for the valid characters
		/// </summary>
		public const string validItemsParameter = "ValidCharacters";
		/// <summary>
		/// Parameter name for the invalid characters
		/// </summary>
		public const string invalidItemsParameter = "InvalidCharacters";
		#endregion
		
		#region Private members
		private readonly string invalidCharMessage = Localizer.Str("CharactersCheck_1", "Invalid or unknown character: {0}");
		private readonly string invalidDiacriticMessage = Localizer.Str("CharactersCheck_2", "Invalid or unknown character diacritic combination: {0}");
		private readonly string invalidCharCombinationMessage = Localizer.Str("CharactersCheck_3", "Invalid or unknown character combination: {0}");
		private readonly string invalidWsCharMessage = Localizer.Str("CharactersCheck_4", "Invalid or unknown whitespace or invisible character: {0}");
		private CharacterCategorizer categorizer;
		#endregion

		#region overridden properties
		/// <summary>
		/// Gets the check type.
		/// </summary>
		/// <value>The check type.</value>
		public override Enum<CheckType> Type
		{
			get
			{
				return CheckType.Character;
			}
		}

		/// <summary>
		/// Get the format of USFM text that is needed to run this check.
		/// </summary>
		/// <returns></returns>
		public override CheckDataFormat NeededFormat { get { return CheckDataFormat.TextTokens; } }

		/// <summary>
		/// get the key used to store the check setting in the registry
		/// </summary>
		/// <value>The check mark settings key.</value>
		public override string CheckMarkSettingsKey
		{
			get
			{
				return "Check_Characters";
			}
		}

		/// <summary>
		/// Gets the localized check name.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetLocalizedCheckName(ChecksDataSource source)
		{
			if (source != null && source.CharacterShowCombinations)
				return Localizer.Str("CharactersCheck_Combinations", "Characters (combinations)");

			return base.GetLocalizedCheckName(source);
		}

		/// <summary>
		/// Get the command used to setup as localized text
		/// </summary>
		public override string LocalizedSetupCommand
		{
			get
			{
				return Localizer.Str("CharactersCheck_5", "'Tools > Checking inventories > Characters inventory'");
			}
		}

		/// <summary>
		/// Initialize the specified source.
		/// </summary>
		/// <param name="source">Source.</param>
		public override void Initialize(ChecksDataSource source)
		{
			// The categorizer has to be set before base.Initialize, because building the inventory
			// there can read AlwaysValidItems, which uses it.
			categorizer = source.CharacterCategorizer;

			// call the base first to create new inventory file so that it is 'loaded' when we add the tokens
			base.Initialize(source);
			// This is assigned after base.Initialize. SequencesFromToken and the
			// SetVerseAndNonVerseSeparately property both depend on it.
			checksDataSource = source;

			char ZWNJ = '\u200C';
			char ZWJ = '\u200D';
			// ensure ZWNJ & ZWJ are non-printing characters that are marked to not generate check errors
			if (source.ScrText.FileManager.IsWritable)
			{
				// The flag is set and saved before the two tokens are inserted, so ZWNJ and ZWJ
				// are added to the valid list at most once per project. If a user later marks them
				// invalid, they are not added back. Read-only projects are skipped entirely.
				if (!source.ScrText.Settings.AlreadyAppliedDefaultChars)
				{
					source.ScrText.Settings.AlreadyAppliedDefaultChars = true;
					source.ScrText.Settings.Save(false);
					// ensure ZWNJ and ZWJ are stored as 'no error' valid items
					InsertValidToken(ZWNJ.ToString());
					InsertValidToken(ZWJ.ToString());
				}
			}
		}

		#endregion

		#region Run
		/// <summary>
		/// Runs the check.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="bookNum"></param>
		/// <param name="recordError"></param>
		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			foreach (var charSeq in GetReferences(source.TextTokens))
			{
				// if the character(s) are not valid or not in inventory
				if (!IsValid(charSeq))
				{
					// Based on the inventory list check case or diacritic issues and alert the user 
					UString usCharSeq = new UString(charSeq.InventoryText);
					// One code unit or code point gets the plain character message. A longer
					// sequence made only of letters is a letter combination, and anything else,
					// such as a letter plus a combining mark, is reported as a diacritic
					// combination.
					string errMsg = ((usCharSeq.Length < 2) ? invalidCharMessage :
						(usCharSeq.All(UCodepoint.IsLetter) ? invalidCharCombinationMessage : invalidDiacriticMessage));
					// A lone invisible character would show as nothing in the message, so it is
					// shown by hex code instead, followed by its name when one is known. The
					// trailing "{0}" is re-escaped as "{{0}}" so that the string.Format call below
					// still has a slot for the character itself.
					if (usCharSeq.Length == 1 && usCharSeq[0].IsNonPrintingCharacter())
					{
						string nonPrintingCharName = StringUtils.GetNameForNonprintingChar(usCharSeq[0]);
						if (!string.IsNullOrEmpty(nonPrintingCharName))
							nonPrintingCharName = " (" + nonPrintingCharName + ")";
						// show the non-printing character using hex code and go on to display the name if known
						errMsg = invalidWsCharMessage.Replace("{0}",
							$"{StringUtils.ToHexString(usCharSeq.ToString(), StringUtils.HexStringFormat.DisplayCharacter)}" +
							$"{nonPrintingCharName} {{0}}");
					}
					// The message id depends on length only, so a two-unit sequence gets the
					// combination id even when the plain character message was chosen above.
					recordError.RecordError(charSeq.Token, charSeq.Offset, charSeq.Length, Type,
						string.Format(errMsg, $"||{usCharSeq}||"),
						usCharSeq.Length > 1 ? MessageId.Char_CharComboInvalid : MessageId.Char_CharacterInvalid,
						VerseListItemType.Verse);
				}
			}
		}

		/// <summary>
		/// Indicates whether an inventory view's settings dialog should include the SetSeparateInventories checkbox
		/// </summary>
		public override bool SupportsSeparateInventories => true;

		/// <summary>
		/// The value of the SetSeparateInventories checkbox. (Setting it applies changes immediately)
		/// </summary>
		public override bool? SetVerseAndNonVerseSeparately
		{
			get
			{
				// Before Initialize has run, this reads as false and writes are ignored.
				if (checksDataSource == null)
					return false;
				return checksDataSource.ScrText.Settings.CharacterCheckSetSeparately;
			}

			set
			{
				if (checksDataSource == null)
					return;
				checksDataSource.ScrText.Settings.CharacterCheckSetSeparately = value;
			}
		}

		/// <summary>
		/// Inventories may have additional controls to adjust the way they are built that are not in the general
		/// Edit Inventory dialog.
		/// </summary>
		public override List<CMSOption> InventoryOptions => null;

		/// <summary>
		/// the name of the check (used for resource naming)
		/// </summary>
		/// <value>The name of the check.</value>
		public override string CheckName
		{
			get
			{
				return "Character";
			}
		}

		/// <summary>
		/// Gets the inventory column header.
		/// </summary>
		/// <value>The inventory column header.</value>
		public override string InventoryColumnHeader
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Localizer.Str("CharactersCheck_6", "Character");
			}
		}

		/// <summary>
		/// Gets the parameter name corresponding to "valid items".
		/// </summary>
		/// <value>The valid items parameter.</value>
		protected override string ValidItemsParameterName
		{
			get
			{
				return validItemsParameter;
			}
		}

		/// <summary>
		/// Gets the parameter name corresponding to "invalid items".
		/// </summary>
		/// <value>The invalid items parameter.</value>
		protected override string InvalidItemsParameterName
		{
			get
			{
				return invalidItemsParameter;
			}
		}

		/// <summary>
		/// Gets the locations of references to the item in question.
		/// </summary>
		/// <returns>The references.</returns>
		/// <param name="tokens">Tokens.</param>
		/// <param name="desiredKey">key or "" for all</param>
		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			List<TextTokenSubstring> characterSequences = new List<TextTokenSubstring>();
			// An empty key means every sequence is collected. Any other value keeps only the
			// sequences equal to it.
			bool lookingForASpecificKey = !string.IsNullOrEmpty(desiredKey);

			HandleSequences(tokens, (token, key, offset) =>
			{
				if ((lookingForASpecificKey == false) || (desiredKey == key))
				{
					TextTokenSubstring refDetails = new TextTokenSubstring(token, offset, key.Length);
					characterSequences.Add(refDetails);
				}
			});

			return characterSequences;
		}

		#endregion
		#region Methods
		/// <summary>
		/// Gets the character sequences in the text of the given token
		/// </summary>
		/// <param name="tok"></param>
		public IEnumerable<string> SequencesFromToken(ITextToken tok)
		{
			return CharacterSequences(tok.Text, checksDataSource.CharacterShowCombinations);
		}

		/// <summary>
		/// This implements the common logic for returning character sequences with offsets so that
		/// both the regular check and word character check return consistent data
		/// </summary>
		/// <param name="tokens"></param>
		/// <param name="handleSequence">called for each sequence; Item1: Token, Item2: Key, Item3: Offset</param>
		public void HandleSequences(IEnumerable<ITextToken> tokens, Action<ITextToken, string, int> handleSequence)
		{
			// select only text tokens
			foreach (ITextToken tok in tokens)
			{
				// Footnote and cross-reference text is skipped, and so are tokens with no text, so
				// they never produce inventory items or errors.
				if (tok.TextType != TextType.Note && tok.TextType != TextType.NoteAndRef && tok.Text!=null)
				{
					IEnumerable<string> sequences = SequencesFromToken(tok);
					// The offset is the running sum of the sequence lengths, which assumes the
					// language engine returns sequences that exactly tile the token text. For
					// example, "ab" split as "a","b" gives offsets 0 and 1.
					int offset = 0;
					foreach (var seq in sequences)
					{
						handleSequence(tok, seq, offset);
						offset += seq.Length;
					}
				}
			}
		}

		IEnumerable<string> CharacterSequences(string text, bool showCombinations)
		{
			return checksDataSource.LanguageEngine.CharacterSequences(text, showCombinations);
		}

		/// <summary>
		/// This splits text into single UTF-16 units, except that a high surrogate followed by
		/// another unit yields both units as one item. A high surrogate at the very end of the text
		/// is returned alone.
		/// </summary>
		static IEnumerable<string> SimpleCharacterSequences(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (char.IsHighSurrogate(text[i]) && i < text.Length - 1)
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
		#endregion

		#region Inventory-specific properties and methods
		/// <summary>
		/// returns any items that always need to be added to the inventory if not already found
		/// </summary>
		public override IEnumerable<string> AlwaysValidItems
		{
			get
			{
				List<string> result = new List<string>();
				// add some whitespace as always valid
				// each token is:
				// space, CR, LF
				result.AddRange(" \r\n".Select(ch => ch.ToString()));

				// add all letters in the inventory as always valid - this avoids
				// showing missing combinations of letters and diacritics, etc. 
				result.AddRange(categorizer.Letters.Where(l => l.All(c => !char.IsControl(c))));

				// add all punctuation (except at Start/End of word)
				result.AddRange(categorizer.WordMedialPunctuation.Where(l => l.All(c => !char.IsControl(c))));

				return result;
			}
		}
		#endregion
	}
	#endregion
}
