/*
 * Gives a DataGridView combo box column for enum-typed cells. LateSetup checks that ValueType is
 * an enum, binds the drop-down to one localized wrapper per enum value, then sets the column's
 * minimum width from its item labels. It must run after ValueType is set and the column belongs to
 * a grid. Each wrapper keeps the enum value as Code, which is stored in the cell, and its
 * localized text as Label, which is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Base
{
	public class SimpleGridEnumComboColumn : DataGridViewComboBoxColumn, ISimpleGridColumn
    {
        Type tEnum;
        Type tItem;
        Type tItems;

        #region ISimpleGridColumn Members

        public void LateSetup()
        {
            if (!ValueType.IsEnum)
            {
                throw new ApplicationException("Programmer error: this column only works for enumerated properties.");
            }
            SetupComboItems();
            SetupColumnWidth();
        }

        private void SetupComboItems()
        {
            tEnum = ValueType;
            // The wrapper type is closed over the enum at runtime, since the enum is known only
            // from ValueType.
            tItem = typeof(LocalizedEnum<>).MakeGenericType(tEnum);
            tItems = typeof(BindingList<>).MakeGenericType(tItem);
            DisplayMember = "Label";
            ValueMember = "Code";
            IBindingList blEnumList = (IBindingList)Activator.CreateInstance(tItems); ;
            foreach (Enum en in Enum.GetValues(tEnum))
            {
                // Calls LocalizedEnum's constructor with the boxed enum value.
                blEnumList.Add(Activator.CreateInstance(tItem, en));
            }
            DataSource = blEnumList;
        }

        private void SetupColumnWidth()
        {
            int nMaxWidth = 0;
            // Needs DataGridView to be non-null, so the column must already be added to a grid.
            using (Graphics g = DataGridView.CreateGraphics())
            {
                foreach (Object o in Items)
                {
                    int nWidth = (int)g.MeasureString(o.ToString(), HeaderCell.InheritedStyle.Font).Width;
                    nMaxWidth = (nWidth > nMaxWidth ? nWidth : nMaxWidth);
                }
            }
            // Padding on the widest label, for example 85 becomes a minimum width of 115.
            nMaxWidth += 30;
            MinimumWidth = nMaxWidth;
        }
        #endregion

        private sealed class LocalizedEnum<T>
        {
            private readonly T code;
            private readonly string label;

            public LocalizedEnum(T enumValue)
            {
                code = enumValue;
                // The cast yields null when T is not an enum type.
                var enumT = enumValue as Enum;
                if (enumT == null)
                {
                    throw new ApplicationException("Programmer error: Expected an enumerated type to initialize this class.");
                }
                label = Localizer.Str(Localizer.EnumToLok(enumT));
            }
            public string Label { get { return label; } }
            public T Code { get { return code; } }
            /// <summary>
            /// Makes any text rendering or measuring of an item use its localized label.
            /// </summary>
            public override string ToString() { return Label; }
        }
    }
}
