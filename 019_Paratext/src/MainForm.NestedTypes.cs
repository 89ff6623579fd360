/*
 * Holds nested helpers for MainForm: a verse-list handler for sending, and a wrapper that exposes
 * a ToolStripMenuItem's state and click through IMenuItem. It also keeps the function keys used
 * for window combos.
 */
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Find;
using Paratext.SubsystemInterfaces;
using Paratext.WindowMenu;

namespace Paratext
{
    public partial class MainForm : ParatextSnappingForm, ParatextMainWindow, IMessageFilter, IUpdateMenus, IWindowMenuProvider,
        IActiveWindowProvider, IWindowLayoutHandler
    {
        /// <summary>
        /// Static, so every MainForm shares this one array of five keys, ordered F6 through F10.
        /// </summary>
        static readonly Keys[] windowComboShortcuts = { Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10 };

        #region Sub-classes

        class SendVerseListHandler : DefaultVerseListHandler
        {
            /// <summary>
            /// Fixes the list type to Send; the header text given here is also what Parameter
            /// returns.
            /// </summary>
            public SendVerseListHandler(string headerText) : base(headerText, VerseListType.Send, null)
            {
            }
            /// <summary>
            /// Gets the property that should be selected when sending and retrieving data.
            /// </summary>
            /// <value>The parameter.</value>
            public override string Parameter => headerText;
        }

        /// <summary>
        /// A wrapper on a menu item to expose some details of ParatextMenuItem, so we don't need a reference to SWL.PWE in our plugin.
        /// </summary>
        class MenuItemWrapper : IMenuItem
        {
            /// <summary>
            /// Holds a live reference set once in the constructor, so each property read reflects
            /// the menu item's current state.
            /// </summary>
            private ToolStripMenuItem menuItem;

            public MenuItemWrapper(ToolStripMenuItem menuItem)
            {
                this.menuItem = menuItem;
            }

            #region IMenuItem Members

            public bool Available
            {
                get { return menuItem.Available; }
            }

            public bool Enabled
            {
                get { return menuItem.Enabled; }
            }

            public string Name
            {
                get { return menuItem.Name; }
            }

            public string Text
            {
                get { return menuItem.Text; }
            }

            public bool Checked
            {
                get { return menuItem.Checked; }
            }

            public bool IsBinaryOption
            {
                // True only for BinaryMenuItem or DisplayOptionsMenuItem; a plain checkable
                // ToolStripMenuItem reports false even when Checked is true.
                get { return (menuItem is BinaryMenuItem) || (menuItem is DisplayOptionsMenuItem); }
            }

            public void PerformClick()
            {
                // Raises the item's Click as though the user clicked it.
                menuItem.PerformClick();
            }
            #endregion
        }
        #endregion
    }
}
