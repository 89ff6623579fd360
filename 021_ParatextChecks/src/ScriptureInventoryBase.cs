using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Checks.CMS;
using PtxUtils;

namespace Paratext.Checks
{
    /// <summary>
    /// The base class for includes the code which is common to all scripture inventory checks.
    /// </summary>
    public abstract class ScriptureInventoryBase : ScriptureCheckBase
    {
        /// <summary>
        /// The fraction of distinct inventory items that must be marked valid or invalid before
        /// setup counts as complete.
        /// </summary>
        private const float minimumPercentKnown = .9f;
        private bool? setupComplete = null;

        protected ChecksDataSource checksDataSource;
        readonly HashSet<string> validItemsHashSet = new HashSet<string>();
        readonly HashSet<string> invalidItemsHashSet = new HashSet<string>();

        public override bool SetupComplete
        {
            // Unknown (null) counts as complete until GetReferences has computed a value.
            get { var c = setupComplete; return c == null || c.Value; }
        }

        /// <summary>
        /// Name of this inventory class.
        /// </summary>
        public abstract string CheckName { get; }

        /// <summary>
        /// Returns the options to display in the tools menu for this inventory item.
        /// </summary>
        public abstract List<CMSOption> InventoryOptions { get; }

        /// <summary>
        /// Returns the column header for the inventory
        /// </summary>
        public abstract string InventoryColumnHeader { get; }

        /// <summary>
        /// This is the name of the key in the collection of settings to be used to store
        /// valid inventory items for this check.
        /// If this property is null, this check does not save its valid inventory items.
        /// </summary>
        protected abstract string ValidItemsParameterName { get; }

        /// <summary>
        /// This is the name of the key in the collection of settings to be used to store
        /// invalid inventory items for this check.
        /// If this property is null, this check does not save its invalid inventory items.
        /// </summary>
        protected abstract string InvalidItemsParameterName { get; }

        /// <summary>
        /// Valid characters to be considered part of the Inventory.
        /// For our inventories, we have ValidItems which are items always considered valid,
        /// as well as items we're deciding are valid based on the user's marking them as such,
        /// so we're naming this currentValidItems
        /// </summary>
        public string ValidItems
        {
            get
            {
                return HashSetToString(validItemsHashSet);
            }
            set
            {
                // Setting replaces the whole set, and items that are always valid are added back,
                // so they can never be removed.
                validItemsHashSet.Clear();
                validItemsHashSet.UnionWith(StringToIEnumerable(value));
                validItemsHashSet.UnionWith(AlwaysValidItems);
            }
        }

        public string InvalidItems
        {
            get
            {
                return HashSetToString(invalidItemsHashSet);
            }
            set
            {
                invalidItemsHashSet.Clear();
                invalidItemsHashSet.UnionWith(StringToIEnumerable(value));
            }
        }

        /// <summary>
        /// Valid and invalid items of the text outside verses and of study Bible content: the same items as in
        /// verses, unless a check keeps those inventories apart.
        /// </summary>
        public virtual string NonVerseValidItems => ValidItems;

        public virtual string NonVerseInvalidItems => InvalidItems;

        public virtual string StudyBibleValidItems => ValidItems;

        public virtual string StudyBibleInvalidItems => InvalidItems;

        public virtual bool ReloadProjectWhenInventoryItemsSaved
        {
            get { return false; }
        }

        public virtual IEnumerable<string> AlwaysValidItems => Enumerable.Empty<string>();

        /// <summary>
        /// Indicates whether an inventory view's settings dialog should include the SetSeparateInventories checkbox
        /// </summary>
        public virtual bool SupportsSeparateInventories => false;

        /// <summary>
        /// The value of the SetSeparateInventories checkbox; null where the check keeps one inventory.
        /// </summary>
        public virtual bool? SetVerseAndNonVerseSeparately
        {
            get { return null; }
            set { }
        }

        public override void Initialize(ChecksDataSource source)
        {
            checksDataSource = source;
            setupComplete = null;
            // A check whose parameter name is null or empty keeps whatever sets it already has.
            if (!string.IsNullOrEmpty(ValidItemsParameterName))
            {
                // The stored value must be a non-null string, because StringToIEnumerable reads
                // its Length.
                ValidItems = (string)checksDataSource.GetParameterValue(ValidItemsParameterName);
            }
            if (!string.IsNullOrEmpty(InvalidItemsParameterName))
            {
                InvalidItems = (string)checksDataSource.GetParameterValue(InvalidItemsParameterName);
            }
        }

        /// <summary>
        /// GetReferences is called to construct inventory tokens from tokens.
        /// As well as recognizing the tokens, this method keeps track of the number of
        /// distinct items marked valid or invalid. When at least 90% of the distinct items
        /// have been marked, the setup is determined to be complete.
        /// </summary>
        public List<TextTokenSubstring> GetReferences(IEnumerable<ITextToken> tokens, string desiredKey = null)
        {
            List<TextTokenSubstring> result = GetReferencesInternal(tokens, desiredKey);

            // An empty result counts as complete because there is nothing to classify.
            if (result.Count == 0)
            {
                setupComplete = true;
                return result;
            }

            // We've found something. Do our statistics.
            List<string> uniqueStrings = result.Select(it => it.InventoryText).Distinct().ToList();
            int numRecognizedTokens = uniqueStrings.Count(item => validItemsHashSet.Contains(item));
            int numUnrecognizedTokens = uniqueStrings.Count(item => invalidItemsHashSet.Contains(item));

            // if 90% of the data in this case is decided to be valid or invalid, we have completed the setup
            setupComplete = ((float)(numRecognizedTokens + numUnrecognizedTokens) / uniqueStrings.Count >= minimumPercentKnown);

            return result;
        }

        /// <summary>
        /// This subclass function does the work of getting references within GetReferences.
        /// </summary>
        protected abstract List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey);

        /// <summary>
        /// Test if a string is in the set of valid items
        /// </summary>
        /// <param name="item">the item in question</param>
        /// <returns>true if the item is valid</returns>
        public bool IsValid(string item)
        {
            return validItemsHashSet.Contains(item);
        }

        /// <summary>
        /// Test if the inventory text of a found item is in the set of valid items
        /// </summary>
        public bool IsValid(TextTokenSubstring tts)
        {
            return IsValid(tts.InventoryText);
        }

        /// <summary>
        /// Marks an item valid (and no longer invalid), saving the inventory when it changes
        /// </summary>
        protected void InsertValidToken(string item)
        {
            bool changed = invalidItemsHashSet.Remove(item);
            changed |= validItemsHashSet.Add(item);
            if (changed)
                Save();
        }

        /// <summary>
        /// Save the inventory data to the project settings
        /// </summary>
        public void Save()
        {
            bool lockRequired = false;
            if (!string.IsNullOrEmpty(ValidItemsParameterName))
            {
                checksDataSource.SetParameterValue(ValidItemsParameterName, ValidItems);
                lockRequired = true;
            }

            if (!string.IsNullOrEmpty(InvalidItemsParameterName))
            {
                checksDataSource.SetParameterValue(InvalidItemsParameterName, InvalidItems);
                lockRequired = true;
            }

            // Settings are saved before the lock is taken, so listeners notified on release see
            // the saved values.
            checksDataSource.Save();

            if (lockRequired)
            {
                // The lock is taken and released at once only to notify listeners of the inventory
                // settings; a null lock means no notification is sent.
                var lck = WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(checksDataSource.ScrText,
                    "InventorySettings"), "");
                lck?.ReleaseAndNotify();
            }
        }

        /// <summary>
        /// Convert a string of items separated by spaces to a collection of strings.
        /// </summary>
        private static IEnumerable<string> StringToIEnumerable(string value)
        {
            if (value.Length > 0)
            {
                // A leading space is the encoded form of the space item itself; every other item
                // has its inner spaces quoted.
                if (value[0] == ' ')
                    yield return " ";
                // For example, " a b" gives the items " ", "a" and "b".
                value = value.Trim(' ');
                if (value != "")
                {
                    foreach (string nextItem in value.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                        yield return StringUtils.UnquoteSpaces(nextItem);
                }
            }
        }

        /// <summary>
        /// Convert each string in a set of strings to a space separated string.
        /// </summary>
        private static string HashSetToString(HashSet<string> set)
        {
            var sb = new StringBuilder();
            foreach (string character in set)
            {
                // The space item is always put first so that StringToIEnumerable can find it by
                // the leading space; the other items keep the set's enumeration order.
                if (character == " ")
                    sb.Insert(0, character + " ");
                else
                {
                    if (sb.Length > 0)
                        sb.Append(' ');
                    sb.Append(StringUtils.QuoteSpaces(character));
                }
            }
            return sb.ToString();
        }
    }
}
