using Paratext.Checks;
using PtxUtils;
using PtxUtils.UndoRedo;
using NetLoc;

namespace Paratext.Checking
{
    /// <summary>
    /// Internal class representing a group of changes to a text inventory, or possibly two in "sync mode".
    /// </summary>
    class InventoryUndoRedoChange : UndoRedoChange
    {
        /// <summary>
        /// The list of items selected in the list.
        /// </summary>
        private string[] selectedItems;
        /// <summary>
        /// The inventory, for the current focused view.
        /// </summary>
        private TextInventory primaryInventory;
        /// <summary>
        /// The other inventory in "sync mode", or null if not in "sync mode."
        /// </summary>
        private TextInventory secondaryInventory;
        /// <summary>
        /// One entry per selected item, in the same order as selectedItems, captured when the
        /// change is built.
        /// </summary>
        private TextInventory.ItemStatus[] primaryBeforeStatus;
        private TextInventory.ItemStatus[] secondaryBeforeStatus;

        /// <summary>
        /// The new status after performing the change.
        /// </summary>
        private TextInventory.ItemStatus redoStatus;


        /// <summary>
        /// Constructs the undo object for the given inventory, and set of selected objects
        /// along with the new status.
        /// </summary>
        /// <param name="selectedItems">Items being changed</param>
        /// <param name="inventory">The inventory for the current focused view</param>
        /// <param name="newStatus">The new status for the inventory.</param>
        public InventoryUndoRedoChange(string[] selectedItems, TextInventory inventory, TextInventory.ItemStatus newStatus)
        {
            this.selectedItems = selectedItems;
            this.primaryInventory = inventory;
            // Statuses are read before the new status is applied; reading them afterwards would
            // make undo a no-op.
            this.primaryBeforeStatus = new TextInventory.ItemStatus[selectedItems.Length];
            for (int i = 0; i < selectedItems.Length; i++)
                this.primaryBeforeStatus[i] = inventory.GetStatus(selectedItems[i]);
            this.redoStatus = newStatus;
        }


        /// <summary>
        /// Add a "sync mode" secondary inventory to this item.
        /// </summary>
        /// <param name="inventory">The secondary inventory</param>
        public void AddSecondaryInventory(TextInventory inventory)
        {
            this.secondaryInventory = inventory;
            // Must be called before the new status reaches the secondary inventory, or its
            // before-status will already be the new one.
            this.secondaryBeforeStatus = new TextInventory.ItemStatus[selectedItems.Length];
            for (int i = 0; i < selectedItems.Length; i++)
                this.secondaryBeforeStatus[i] = inventory.GetStatus(selectedItems[i]);
        }


        /// <summary>
        /// Handles undo by restoring the previous check status. 
        /// </summary>
        public void Undo()
        {
            // The always-valid test uses only the primary inventory, so it also decides whether
            // the secondary item is touched.
            for (int i = 0; i < selectedItems.Length; i++)
            {
                // Don't ever change the status of permanent wordlevel items
                if (!primaryInventory.IsAlwaysValid(selectedItems[i]))
                {
                    // Before-status is indexed in step with selectedItems, so each item gets back
                    // exactly its own earlier status.
                    primaryInventory.SetStatus(selectedItems[i], primaryBeforeStatus[i]);
                    if (secondaryInventory != null)
                        secondaryInventory.SetStatus(selectedItems[i], secondaryBeforeStatus[i]);
                }
            }
        }


        /// <summary>
        /// Handles redo by restoring the new check status.
        /// </summary>
        public void Redo()
        {
            for (int i = 0; i < selectedItems.Length; i++)
            {
                // Don't ever change the status of permanent wordlevel items
                if (!primaryInventory.IsAlwaysValid(selectedItems[i]))
                {
                    // Unlike undo, one status is applied to every item in both inventories,
                    // because the change set them all alike.
                    primaryInventory.SetStatus(selectedItems[i], redoStatus);
                    if (secondaryInventory != null)
                        secondaryInventory.SetStatus(selectedItems[i], redoStatus);
                }
            }
        }


        /// <summary>
        /// A description of the change. 
        /// </summary>
        public string Description
        {
            get
            {
                // With one item the count is omitted; for three items the text reads "Changed
                // status of 3 items".
                if (selectedItems.Length == 1)
                    return Localizer.Str("InventoryForm_SingleChange", "Changed status");
                else
                    return string.Format(Localizer.Str("InventoryForm_MultipleChanges", "Changed status of {0} items"),
                        selectedItems.Length);
            }
        }
    }
}
