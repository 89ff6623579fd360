/*
 * Stores an inventory window's saved state: the selected check type and its compound, location and
 * text-type filters, with the window type given as the inventory form's type name and a localized
 * display name.
 */
using Paratext.Base.ParatextWindows;
using Paratext.Checks;
using Paratext.Data.Filters;
using PtxUtils;
using NetLoc;

namespace Paratext.Checking
{
    public class InventoryFormMemento : ParatextWindowMemento
    {
        /// <summary>
        /// Selected check type
        /// </summary>
        public Enum<Paratext.Data.Checking.CheckType> CheckType;

        public CustomCompoundFilter CompoundFilter;
        public CustomLocationFilterBase LocationFilter;
        public InventoryTextType TextTypeFilter;

        public override string WindowType
        {
            // Includes the assembly in the name, so the value pins down the exact window class.
            get { return typeof(InventoryForm).AssemblyQualifiedName; }
        }

        public override string LocalizedName
        {
            get { return Localizer.Str("InventoryFormMemento_1", "Inventory tool"); }
        }
    }
}
