/*
 * Maps key combinations to actions and to top-level menu accelerators for a Windows Forms menu.
 * AddShortcutsForMenus reads each top-level item's ampersand letter as an Alt+letter accelerator
 * and recursively registers a click action for every descendant menu item that has shortcut keys.
 * TryShortCut and TryAccelerator look up a combined Keys value built by ConsolidateKeys. On a hit,
 * they first re-enable the registered items and ask the menu updater to refresh, so the later
 * Enabled checks see current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.ParatextWindows
{
    /// <summary>
    /// Class to handle Keyboard shortcuts and Alt menu access
    /// </summary>
    public class KeyboardShortcutHelper
    {
        /// <summary>
        /// Combines to Keys.F | Keys.Alt.
        /// </summary>
        public static readonly Keys mainMenuAcceleratorKey = ConsolidateKeys(Keys.F, false, false, true);
        /// <summary>
        /// Combines to the Alt modifier alone. Passed as openMenuKey to AddShortcutsForMenus, it
        /// adds no entry, because that method skips keys with no non-modifier part.
        /// </summary>
        public static readonly Keys windowMenuAcceleratorKey = ConsolidateKeys(Keys.None, false, false, true);

        private readonly IUpdateMenus menuUpdater;

        /// <summary>
        /// Keyed by the combined key-plus-modifier value. A later registration for the same keys
        /// replaces the earlier action.
        /// </summary>
        private readonly Dictionary<Keys, Action> shortcutKeysToActionMap = new Dictionary<Keys, Action>();
        /// <summary>
        /// Maps Alt+letter to the letter and its top-level menu item. The entry for the open-menu
        /// key has an empty letter and a null item.
        /// </summary>
        private readonly Dictionary<Keys, Tuple<string, ToolStripMenuItem>> topMenuAcceleratorMap = new Dictionary<Keys, Tuple<string, ToolStripMenuItem>>();
        private readonly List<ToolStripMenuItem> menuItemsWithShortCuts = new List<ToolStripMenuItem>();

        public KeyboardShortcutHelper(IUpdateMenus menuUpdater)
        {
            this.menuUpdater = menuUpdater;
        }

        public void SetMenuState(bool enabled)
        {
            foreach (var menuItem in menuItemsWithShortCuts)
            {
                menuItem.Enabled = enabled;
            }
        }

        public bool TryShortCut(Keys keyPressed, bool isShiftPressed, bool isCtrlPressed, bool isAltPressed)
        {
            // For example, S with Ctrl pressed becomes Keys.S | Keys.Control, the same form that
            // ToolStripMenuItem.ShortcutKeys uses.
            return TryShortCut(ConsolidateKeys(keyPressed, isShiftPressed, isCtrlPressed, isAltPressed));
        }

        public bool TryShortCut(Keys pressedKeys)
        {
            if (shortcutKeysToActionMap.TryGetValue(pressedKeys, out Action action))
            {
                // The refresh runs before the action because the click action checks Enabled at
                // call time, which must reflect the current context.
                UpdateMenus();
                action();
                return true;
            }
            return false;
        }

        public bool TryAccelerator(Keys accelerator, out string acceleratorLetter)
        {
            acceleratorLetter = null;
            if (topMenuAcceleratorMap.TryGetValue(accelerator, out Tuple<string, ToolStripMenuItem> acceleratorMenuPair))
            {
                UpdateMenus();
                // The null-item entry registered for the open-menu key always succeeds. A real
                // menu succeeds only if it is Available and has an enabled child menu item.
                if (acceleratorMenuPair.Item2 == null || ActiveMenu(acceleratorMenuPair.Item2))
                {
                    acceleratorLetter = acceleratorMenuPair.Item1;
                    return true;
                }
            }
            return false;
        }

        public bool ShortCutExists(Keys keyPressed, bool isShiftPressed, bool isCtrlPressed, bool isAltPressed)
        {
            return ShortCutExists(ConsolidateKeys(keyPressed, isShiftPressed, isCtrlPressed, isAltPressed));
        }

        public bool ShortCutExists(Keys pressedKeys)
        {
            return shortcutKeysToActionMap.ContainsKey(pressedKeys);
        }

        public bool AcceleratorExists(Keys keyPressed, bool isShiftPressed, bool isCtrlPressed, bool isAltPressed)
        {
            return AcceleratorExists(ConsolidateKeys(keyPressed, isShiftPressed, isCtrlPressed, isAltPressed));
        }

        public bool AcceleratorExists(Keys pressedKeys)
        {
            return topMenuAcceleratorMap.ContainsKey(pressedKeys);
        }

        public void AddShortcut(Keys keys, Action action)
        {
            shortcutKeysToActionMap[keys] = action;
        }

        public void RemoveShortcut(Keys keys)
        {
            shortcutKeysToActionMap.Remove(keys);
        }

        public void AddShortcutsForMenus(IMenuItemsProvider menuItemProvider, Keys openMenuKey)
        {
            foreach (ToolStripMenuItem menuItem in menuItemProvider.Items)
            {
                // For example, "&File" yields "F", which parses to Keys.F and is stored as Keys.F
                // | Keys.Alt.
                string accelerator = GetMenuAcceleratorKey(menuItem.Text);
                if (accelerator != null)
                {
                    accelerator = accelerator.ToUpperInvariant();
                    // IsDefined matches enum names case-sensitively, so letters pass while a digit
                    // such as "1" or a literal "&" does not and gets no accelerator.
                    if (Enum.IsDefined(typeof(Keys), accelerator))
                    {
                        Keys acceleratorKey = (Keys)Enum.Parse(typeof(Keys), accelerator);
                        acceleratorKey |= Keys.Alt;
                        topMenuAcceleratorMap[acceleratorKey] = new Tuple<string, ToolStripMenuItem>(accelerator, menuItem);
                    }
                }

                // Shortcut search runs even for top-level items without an accelerator.
                FindShortcuts(menuItem);
            }

            // The key is registered only if it contains a non-modifier key.
            if ((openMenuKey & ~Keys.Modifiers) != 0)
            {
                topMenuAcceleratorMap[openMenuKey] = new Tuple<string, ToolStripMenuItem>("", null);
            }
        }

        public static string GetMenuAcceleratorKey(string menuText)
        {
            if (menuText == null)
                return null;

            // Only the first ampersand counts. In "Save && Exit" the next character is "&", which
            // fails the enum check later.
            int pos = menuText.IndexOf("&", StringComparison.Ordinal);
            // A trailing ampersand has no following letter, so it yields null.
            if (pos >= 0 && pos < menuText.Length - 1)
            {
                char key = char.ToUpperInvariant(menuText[pos + 1]);
                return $"{key}";
            }

            return null;
        }

        public static Keys ConsolidateKeys(Keys keyPressed, bool isShiftPressed, bool isCtrlPressed, bool isAltPressed)
        {
            Keys pressedKeys = keyPressed;
            if (isShiftPressed)
            {
                pressedKeys |= Keys.Shift;
            }
            if (isCtrlPressed)
            {
                pressedKeys |= Keys.Control;
            }
            if (isAltPressed)
            {
                pressedKeys |= Keys.Alt;
            }

            return pressedKeys;
        }

        public static string GetStringForKey(Keys key)
        {
            var sb = new StringBuilder();

            // Modifiers are always written in Ctrl, Alt, Shift order. For example, S|Control|Shift
            // gives "Ctrl+Shift+S", and Control alone gives "Ctrl".
            if ((key & Keys.Control) != 0)
                sb.Append("Ctrl+");

            if ((key & Keys.Alt) != 0)
                sb.Append("Alt+");

            if ((key & Keys.Shift) != 0)
                sb.Append("Shift+");

            // remove modifier keys
            key &= ~Keys.Modifiers;

            if (key != Keys.None)
                sb.Append(key.ToString());
            else if (sb.Length > 0)
                sb.Length -= 1; // remove '+' from the end

            return sb.ToString();
        }

        static Action CreateClickAction(ToolStripMenuItem menuItem)
        {
            // Clickability is checked when the action runs, not when it is registered, so a hidden
            // or disabled item is silently ignored.
            return () =>
            {
                if (MenuItemClickable(menuItem))
                {
                    if (UsageTracker.Default != null)
                    {
                        UsageTracker.Default.TrackMenuShortCutUsage(menuItem);
                    }
                    menuItem.PerformClick();
                }
            };
        }

        static bool MenuItemClickable(ToolStripMenuItem menuItem)
        {
            // Enabled is checked only on the item itself. Available is checked on it and on every
            // ancestor up to the root.
            bool clickable = menuItem.Available && menuItem.Enabled;
            ToolStripItem parent = menuItem.OwnerItem;

            while (clickable && parent != null)
            {
                clickable = clickable && parent.Available;
                parent = parent.OwnerItem;
            }

            return clickable;
        }

        private void FindShortcuts(ToolStripMenuItem menuItem)
        {
            // OfType skips separators and other non-menu items. Items without shortcuts are still
            // searched, so nested submenus are reached depth first.
            foreach (ToolStripMenuItem childMenu in menuItem.DropDownItems.OfType<ToolStripMenuItem>())
            {
                if (childMenu.ShortcutKeys != Keys.None)
                {
                    menuItemsWithShortCuts.Add(childMenu);
                    AddShortcut(childMenu.ShortcutKeys, CreateClickAction(childMenu));
                }

                FindShortcuts(childMenu);
            }
        }

        void UpdateMenus()
        {
            // All registered items are re-enabled first, so the updater only needs to disable what
            // is unavailable. If there is no updater, they stay enabled.
            SetMenuState(true);
            menuUpdater?.UpdateMenuStatus();
        }

        private bool ActiveMenu(ToolStripMenuItem menu)
        {
            // A top-level menu counts as active only if it is available and at least one direct
            // child menu item is enabled.
            if (!menu.Available)
                return false;

            foreach (ToolStripItem item in menu.DropDownItems)
            {
                if (item is ToolStripMenuItem menuItem && menuItem.Enabled)
                    return true;
            }

            return false;
        }
    }
}
