/*
 * Builds an inventory of the distinct text pieces (characters, markers or other substrings) found
 * in the selected chapters, and marks each piece as good, bad or unknown. Each piece maps to an
 * item that collects the verse references where it occurs. Build clears everything and then
 * fetches each chapter's tokens from the data source. ProcessTokens either splits those tokens
 * into character sequences or asks the check for substrings. RecalculateStatus then loads the
 * check's space-separated valid and invalid lists for the current text type. Status is held in two
 * dictionaries apart from the items, so Combine replaces items but keeps status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Checks;
using Paratext.Data.Checking;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using PtxUtils;
using NetLoc;
using Paratext.Data.Languages;
using SIL.Scripture;

namespace Paratext.Checking
{
	/// <summary>
	/// Store TextInventory items in a dictionary keyed by their text, along with their valid/invalid status.
	/// </summary>
	[Serializable]
	public class TextInventory : Dictionary<string, TextInventoryItem>
	{
		public enum ItemStatus
		{
			unknown, good, bad
		}

		/// <summary>
		/// Used as sets: the values are always true, and SetStatus keeps a word in at most one of
		/// the two dictionaries.
		/// </summary>
		Dictionary<string,bool> validItems = new Dictionary<string, bool>();
		Dictionary<string,bool> invalidItems = new Dictionary<string, bool>();
		/// <summary>
		/// Replaced in full on every RecalculateStatus, unlike the two status dictionaries above.
		/// </summary>
		private HashSet<string> alwaysValidItems = new HashSet<string>();

		/// <summary>
		/// Decides which tokens SkipToken keeps and which of the check's status lists
		/// RecalculateStatus reads.
		/// </summary>
		private InventoryTextType inventoryTextType;

		public TextInventory(InventoryTextType inventoryTextType)
		{
			this.inventoryTextType = inventoryTextType;
		}

		public TextInventory()
			: this(InventoryTextType.AllText)
		{
		}

		/// <summary>
		/// Build frequency reference inventory for a scripture text.
		/// </summary>
		public void Build(ChecksDataSource checksDataSource, ScriptureInventoryBase check)
		{
			// This also drops all status; the RecalculateStatus call after the loop restores it
			// from the check.
			ClearInventory();

			try
			{
				foreach (var selCh in checksDataSource.SelectedPassageSet.SelectedChapters)
				{
					// Verse references are added because every item records the VerseRef of the
					// token it came from.
					var neededFormat = check.NeededFormat | CheckDataFormat.IncludeVerseRef;
					checksDataSource.GetText(selCh.BookNum, selCh.ChapterNum, neededFormat);
					ProcessTokens(checksDataSource.TextTokens, checksDataSource, check, selCh);
				}
			}
			catch (RequiredCheckSettingsMissingException e)
			{
				// A missing setting ends the loop at that chapter, but the items gathered so far
				// stay and status is still recalculated.
				Alert.Show(e.Message, Localizer.Str("TextInventory_1", "Paratext"), AlertButtons.Ok, AlertLevel.Warning,
					AlertDefaultButton.Button1, false);
			}
			RecalculateStatus(check);
		}

		public void RecalculateStatus(ScriptureInventoryBase check)
		{
			// Words are only added or moved between good and bad here. A word that has left the
			// check's lists keeps its old status unless ClearInventory ran first.
			if (inventoryTextType == InventoryTextType.NonVerseText)
			{
				SetStatusForItems(check.NonVerseValidItems, ItemStatus.good);
				SetStatusForItems(check.NonVerseInvalidItems, ItemStatus.bad);
			}
			else if (inventoryTextType == InventoryTextType.StudyBibleContent)
			{
				SetStatusForItems(check.StudyBibleValidItems, ItemStatus.good);
				SetStatusForItems(check.StudyBibleInvalidItems, ItemStatus.bad);
			}
			else
			{
				SetStatusForItems(check.ValidItems, ItemStatus.good);
				SetStatusForItems(check.InvalidItems, ItemStatus.bad);
			}

			alwaysValidItems.Clear();
			alwaysValidItems.UnionWith(check.AlwaysValidItems);
		}

		public void ClearInventory()
		{
			Clear();
			validItems.Clear();
			invalidItems.Clear();
		}

		private void InventoryTokens(CharactersCheck check, TextInventory inventory, IEnumerable<ITextToken> tokens)
		{
			foreach (var tok in tokens)
			{
				// Passing true drops verse and chapter numbers from the character inventory.
				if (SkipToken(tok, true))
					continue;
				InventoryCharacterSequence(inventory, tok.VerseRef, check.SequencesFromToken(tok));
			}
		}

		public void ResetFilterCounts()
		{
			foreach (var item in Values)
				item.ResetFilter();
		}

		public void ProcessTokens(IEnumerable<ITextToken> textTokens, ChecksDataSource checksDataSource, ScriptureInventoryBase check,
			SelectedChapter chapter)
		{
			var cc = check as CharactersCheck;
			if (cc != null)
			{
				InventoryTokens(cc, this, textTokens);
				return;
			}
			// With combinations on, each key pairs the current marker with the one before it. For
			// example, "p" followed by "v" gives the keys "p" and then "v p". SkipToken is not
			// applied on this path.
			if (check is MarkerCheck && checksDataSource.MarkerShowCombinations)
			{
				string prevInventory = null;
				foreach (var textTokenSubstring in check.GetReferences(textTokens, ""))
				{
					string inventory = textTokenSubstring.InventoryText;
					if (prevInventory != null)
						inventory = inventory + " " + prevInventory;
					var value = GetValue(inventory);
					value.AddReference(textTokenSubstring.Token.VerseRef);
					prevInventory = textTokenSubstring.InventoryText;
				}
			}
			else
			{
				foreach (var textTokenSubstring in check.GetReferences(textTokens, ""))
				{
					// Passing false means verse and chapter number tokens are never skipped,
					// whatever the text type.
					if (SkipToken(textTokenSubstring.Token, false))
						continue;

					var value = GetValue(textTokenSubstring.InventoryText);
					value.AddReference(textTokenSubstring.Token.VerseRef);
				}
			}
		}

		bool SkipToken(ITextToken tok, bool skipChapterVerse)
		{
			// Verse and chapter numbers bypass the text-type filter, and the caller's flag alone
			// decides whether they are skipped.
			if (tok.TextType == TextType.VerseNumber || tok.TextType == TextType.ChapterNumber)
				return skipChapterVerse;
			switch (inventoryTextType)
			{
				case InventoryTextType.AllText:
					return false;
				case InventoryTextType.VerseText:
					return tok.TextType != TextType.VerseText;
				case InventoryTextType.NonVerseText:
					return tok.TextType == TextType.VerseText || tok.IsStudyBibleContent;
				case InventoryTextType.RegularContent:
					return tok.IsStudyBibleContent;
				case InventoryTextType.StudyBibleContent:
					return !tok.IsStudyBibleContent;
				// An unrecognised text type skips every token.
				default:
					return true;
			}
		}

		private static void InventoryCharacterSequence(TextInventory inventory,
			VerseRef vref, IEnumerable<string> sequence)
		{
			foreach (string s in sequence)
			{
				// Only a single space, CR and LF are left out; tabs and other whitespace are
				// inventoried.
				if (s != " " && s != "\r" && s != "\n")
					inventory.GetValue(s).AddReference(vref);
			}
		}

		public void Combine(TextInventory sourceInventory1, TextInventory sourceInventory2)
		{
			// Only the items are replaced; the good, bad and always-valid sets of this inventory
			// stay as they were.
			Clear();
			foreach (var key in sourceInventory1.Keys.Union(sourceInventory2.Keys))
			{
				TextInventoryItem inventoryItem1;
				if (sourceInventory1.TryGetValue(key, out inventoryItem1))
				{
					TextInventoryItem inventoryItem2;
					if (sourceInventory2.TryGetValue(key, out inventoryItem2))
					{
						// need to combine the items
						this[key] = TextInventoryItem.CombineItems(inventoryItem1, inventoryItem2);
					}
					else
					{
						this[key] = inventoryItem1;
					}
				}
				else
				{
					// The key came from the union of both key sets, so when it is missing from the
					// first inventory it must be in the second.
					this[key] = sourceInventory2[key];
				}
			}
		}

		public string ValidItems
		{
			get
			{
				if (validItems.Count == 0)
					return "";

				return ItemsToString(validItems);
			}
		}

		public string InvalidItems
		{
			get
			{
				if (invalidItems.Count == 0)
					return "";

				return ItemsToString(invalidItems);
			}
		}

		private void SetStatusForItems(string value, ItemStatus desiredStatus)
		{
			// An empty or whitespace-only list leaves every status unchanged.
			if (value.Trim() == "")
				return;

			// The format is one space between words, which is what ItemsToString writes using
			// QuoteSpaces.
			var words = value.Split(' ');
			foreach (string word in words)
				SetStatus(StringUtils.UnquoteSpaces(word), desiredStatus);
		}

		public TextInventoryItem GetValue(string key)
		{
			TextInventoryItem value;
			// An item is created the first time a key is seen, with its Text set to that key.
			if (!TryGetValue(key, out value))
			{
				value = new TextInventoryItem();
				value.Text = key;
				this[key] = value;
			}
			return value;
		}

		public bool IsAlwaysValid(string key)
		{
			return alwaysValidItems.Contains(key);
		}

		public ItemStatus GetStatus(string word)
		{
			// Valid is checked first, though SetStatus keeps the two dictionaries disjoint.
			if (validItems.ContainsKey(word))
				return ItemStatus.good;
			if (invalidItems.ContainsKey(word))
				return ItemStatus.bad;
			return ItemStatus.unknown;
		}

		public void SetStatus(string word, ItemStatus desiredStatus)
		{
			switch (desiredStatus)
			{
				case ItemStatus.good:
					validItems[word] = true;
					if (invalidItems.ContainsKey(word))
						invalidItems.Remove(word);
					break;
				case ItemStatus.bad:
					invalidItems[word] = true;
					if (validItems.ContainsKey(word))
						validItems.Remove(word);
					break;
				// Unknown simply removes the word from both dictionaries.
				case ItemStatus.unknown:
					if (invalidItems.ContainsKey(word))
						invalidItems.Remove(word);
					if (validItems.ContainsKey(word))
						validItems.Remove(word);
					break;
			}
		}

		private string ItemsToString(Dictionary<string, bool> items)
		{
			StringBuilder sb = new StringBuilder();
			// Keys come out in the dictionary's enumeration order, separated by single spaces.
			foreach (string key in items.Keys)
			{
				if (sb.Length > 0)
					sb.Append(" ");
				sb.Append(StringUtils.QuoteSpaces(key));
			}
			return sb.ToString();
		}
	}
}
