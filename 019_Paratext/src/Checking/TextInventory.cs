using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Checks;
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
	public class TextInventoryItemInstanceFinder
	{
		private readonly ScrText scrText;
		private readonly ChecksDataSource checksDataSource;
		private readonly ScriptureInventoryBase check;
		private readonly InventoryTextType textType;
		private readonly LocationFilter<TextInventoryItem> locationFilter;

		private string keyInFocus;
		private List<VerseListItem> instances;
		
		public TextInventoryItemInstanceFinder(ScrText scrText, ChecksDataSource checksDataSource, ScriptureInventoryBase check, InventoryTextType textType, LocationFilter<TextInventoryItem> locationFilter)
		{
			this.scrText = scrText;
			this.checksDataSource = checksDataSource;
			this.check = check;
			this.locationFilter = locationFilter;
			this.textType = textType;
		}

		/// <summary>
		/// Collects display rows for each occurrence of item.Text in the selected chapters that
		/// contain it. A maxInstances of zero or less means there is no limit. earlyExit is polled
		/// between chapters and between tokens. When it fires, the rows found so far are returned.
		/// </summary>
		public List<VerseListItem> Find(TextInventoryItem item, int maxInstances, out bool maxExceeded, Func<bool> earlyExit, Action<List<VerseListItem>> earlyUpdate)
		{
			if (earlyExit == null)
				throw new ArgumentNullException("earlyExit");
			if (earlyUpdate == null)
				throw new ArgumentNullException("earlyUpdate");

			instances = new List<VerseListItem>();
			maxExceeded = false;
			int lastVerseRefEarlyUpdate = -1;

			// In combination mode the key is empty so that every marker is returned. Each one is
			// paired with the marker before it as "current previous", the same key that
			// ProcessTokens builds.
			var showCombinations = check is MarkerCheck && checksDataSource.MarkerShowCombinations;
			if (showCombinations)
				keyInFocus = "";
			else
				keyInFocus = item.Text;

			foreach (var selCh in checksDataSource.SelectedPassageSet.SelectedChapters.Where((sc) => item.ContainsChapter(sc)))
			{
				if (earlyExit())
					return instances;
				checksDataSource.GetText(selCh.BookNum, selCh.ChapterNum, check.NeededFormat);
				string prevInventory = null;
				foreach (var textTokenSubstring in check.GetReferences(checksDataSource.TextTokens, keyInFocus))
				{
					if (earlyExit())
						break;
					if (locationFilter.AcceptReference(textTokenSubstring.Token.VerseRef)
						&& IsSelectedTextType(textTokenSubstring))
					{
						string inventory = textTokenSubstring.InventoryText;
						if (showCombinations && prevInventory != null)
							inventory = inventory + " " + prevInventory;
						if (inventory == item.Text)
						{
							RecordInstance(textTokenSubstring);
							int instancesCount = instances.Count;
							if (instancesCount >= maxInstances && maxInstances > 0)
							{
								maxExceeded = true;
								break;
							}
							if (instancesCount > 0)
							{
								// Every one of the first 49 hits is reported, and after that only
								// once per 50. For example, updates go out at 50 and 100, but not
								// at 51 through 99.
								if (instancesCount < 50 || instancesCount / 50 > lastVerseRefEarlyUpdate)
								{
									lastVerseRefEarlyUpdate = instancesCount / 50;
									earlyUpdate(instances);
								}
							}
						}
						// The previous marker is only updated for tokens that pass both filters,
						// so filtered-out tokens never form part of a pair.
						prevInventory = textTokenSubstring.InventoryText;
					}
				}

				if (instances.Count >= maxInstances && maxInstances > 0)
					break;
			}
			return instances;
		}

		private void RecordInstance(TextTokenSubstring tts)
		{
			ParatextTextToken tok = (ParatextTextToken) tts.Token;
			string before = FindContextStringStart(tok, tts.Offset);
			string selectionText = tok.Text.Substring(tts.Offset, tts.Length);
			if (check is UncapitalizedStylesCheck)
				selectionText = " \\" + keyInFocus + " " + selectionText;
			string after;
			// An empty marker match at a paragraph start begins its trailing context 25 characters
			// in and carries on past the first boundary, so the paragraph text still shows.
			if (check is MarkerCheck && tok.IsParagraphStart && tts.Length == 0)
				after = FindContextStringEnd(tok, tts.Offset + 25, true);
			else
				after = FindContextStringEnd(tok, tts.Offset + tts.Length, false);
			string display = checksDataSource.ScrText.Language.EmphasizeMiddleString(before, selectionText, after);
			int posInVerse = tok.VerseOffset + tts.Offset;
			var scriptureSelection = new ScriptureSelection(tok.VerseRef, selectionText, posInVerse);
			var vli = new VerseListItem(scriptureSelection, display, VerseListItemType.Normal);
			instances.Add(vli);
		}

		/// <summary>
		/// Walks backward from tokStart and builds context text. It stops at the first whitespace
		/// once at least 25 characters are collected, at a paragraph start, at a verse or chapter
		/// number, or where the text moves into or out of note text.
		/// </summary>
		private static string FindContextStringStart(ParatextTextToken tok, int tokStart)
		{
			int i = tokStart;
			StringBuilder bld = new StringBuilder();
			while (true)
			{
				while (i > 0)
				{
					char ch = tok.Text[i - 1];
					if (Char.IsWhiteSpace(ch) && bld.Length >= 25)
						return bld.ToString();
					bld.Insert(0, ch);
					i--;
				}
				if (tok.IsParagraphStart)
					break;
				ParatextTextToken next = tok;
				tok = (ParatextTextToken)tok.PrevToken;
				if (tok == null || tok.TextType == TextType.VerseNumber ||
					tok.TextType == TextType.ChapterNumber ||
					((tok.TextType == TextType.NoteText) != (next.TextType == TextType.NoteText)))
				{
					break;
				}
				i = tok.Text.Length;
			}

			return bld.ToString();
		}

		/// <summary>
		/// Uses the same rules as SkipToken, except that an unknown type throws here, while
		/// SkipToken skips the token.
		/// </summary>
		private bool IsSelectedTextType(TextTokenSubstring tts)
		{
			switch (textType)
			{
				case InventoryTextType.AllText:
					return true;
				case InventoryTextType.VerseText:
					return tts.Token.TextType == TextType.VerseText;
				case InventoryTextType.NonVerseText:
					return tts.Token.TextType != TextType.VerseText && !tts.Token.IsStudyBibleContent;
				case InventoryTextType.RegularContent:
					return !tts.Token.IsStudyBibleContent;
				case InventoryTextType.StudyBibleContent:
					return tts.Token.IsStudyBibleContent;
				default:
					throw new ArgumentOutOfRangeException("textType", textType, null);
			}
		}

		/// <summary>
		/// The forward counterpart of FindContextStringStart. An offset past the end of the token
		/// simply moves on to the next token.
		/// </summary>
		private static string FindContextStringEnd(ParatextTextToken tok, int tokEnd, bool skipFirstEnd)
		{
			int i = tokEnd;
			StringBuilder bld = new StringBuilder();

			// Keeps the verse number apart from the text that follows it.
			if (tok.TextType == TextType.VerseNumber)
				bld.Append(" ");
			while (true)
			{
				while (i < tok.Text.Length)
				{
					char ch = tok.Text[i];
					if (Char.IsWhiteSpace(ch) && bld.Length >= 25)
						return bld.ToString();
					bld.Append(ch);
					i++;
				}
				ParatextTextToken prev = tok;
				tok = (ParatextTextToken)tok.NextToken;
				if (tok == null || tok.IsParagraphStart)
					break;
				if (tok.TextType == TextType.VerseNumber ||
					tok.TextType == TextType.ChapterNumber ||
					((tok.TextType == TextType.NoteText) != (prev.TextType == TextType.NoteText)))
				{
					if (skipFirstEnd)
						skipFirstEnd = false;
					else
						break;
				}
				else
					i = 0;
			}
			return bld.ToString();
		}
	}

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

		Dictionary<string,bool> validItems = new Dictionary<string, bool>();
		Dictionary<string,bool> invalidItems = new Dictionary<string, bool>();
		private HashSet<string> alwaysValidItems = new HashSet<string>();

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
			// Statuses are cleared here as well, so every build starts with no good or bad items.
			ClearInventory();

			try
			{
				foreach (var selCh in checksDataSource.SelectedPassageSet.SelectedChapters)
				{
					var neededFormat = check.NeededFormat | CheckDataFormat.IncludeVerseRef;
					checksDataSource.GetText(selCh.BookNum, selCh.ChapterNum, neededFormat);
					ProcessTokens(checksDataSource.TextTokens, checksDataSource, check, selCh);
				}
			}
			catch (RequiredCheckSettingsMissingException e)
			{
				Alert.Show(e.Message, Localizer.Str("TextInventory_1", "Paratext"), AlertButtons.Ok, AlertLevel.Warning,
					AlertDefaultButton.Button1, false);
			}
			// This runs even when settings were missing, so statuses are still loaded from the
			// check.
			RecalculateStatus(check);
		}

		/// <summary>
		/// Picks the valid and invalid lists that match this inventory's text type. SetStatus only
		/// adds or moves entries, so statuses set earlier remain unless a list names them again.
		/// </summary>
		public void RecalculateStatus(ScriptureInventoryBase check)
		{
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
					if (SkipToken(textTokenSubstring.Token, false))
						continue;

					var value = GetValue(textTokenSubstring.InventoryText);
					value.AddReference(textTokenSubstring.Token.VerseRef);
				}
			}
		}

		bool SkipToken(ITextToken tok, bool skipChapterVerse)
		{
			// Verse and chapter numbers skip the text-type test. Character inventories drop them,
			// while substring inventories always keep them.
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
				default:
					return true;
			}
		}

		private static void InventoryCharacterSequence(TextInventory inventory,
			VerseRef vref, IEnumerable<string> sequence)
		{
			foreach (string s in sequence)
			{
				// Bare space, CR and LF are never inventoried as characters.
				if (s != " " && s != "\r" && s != "\n")
					inventory.GetValue(s).AddReference(vref);
			}
		}

		/// <summary>
		/// Replaces the contents with the union of the keys. Items found in only one source are
		/// stored as the same objects, not copies. Statuses are not merged.
		/// </summary>
		public void Combine(TextInventory sourceInventory1, TextInventory sourceInventory2)
		{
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
			// The list is space-separated, and spaces inside an item are quoted. This is the
			// reverse of ItemsToString.
			if (value.Trim() == "")
				return;

			var words = value.Split(' ');
			foreach (string word in words)
				SetStatus(StringUtils.UnquoteSpaces(word), desiredStatus);
		}

		/// <summary>
		/// Creates an empty item on first use, so every key in the dictionary has an item.
		/// </summary>
		public TextInventoryItem GetValue(string key)
		{
			TextInventoryItem value;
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
			if (validItems.ContainsKey(word))
				return ItemStatus.good;
			if (invalidItems.ContainsKey(word))
				return ItemStatus.bad;
			return ItemStatus.unknown;
		}

		/// <summary>
		/// Good and bad are kept exclusive, so GetStatus never sees a word in both lists.
		/// </summary>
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
