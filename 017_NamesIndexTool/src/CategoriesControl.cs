/*
 * Lets the user pick which entry categories of a names index to include. LoadData must run first:
 * it stores the index, fills the checked list with each distinct non-empty category and its entry
 * count, and checks those already in IncludedCategories. Selecting a category lists its entries'
 * names on the right. SaveData writes the checked categories back to the index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PtxUtils.UI;
using CBUtilities;
using System.Diagnostics.CodeAnalysis;
using NetLoc;
using NamesIndexTool.Data;

namespace NamesIndexTool
{
	public class CategoriesControl : UserControl
	{
		NamesIndex ni;
		private System.ComponentModel.IContainer components = null;
		private GroupBox uiAdditionItemsGroupBox;
		private ListBox uiMembers;
		private CheckedListBox uiCategories;
		private TableLayoutPanel tableLayoutPanel3;

		public CategoriesControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public void LoadData(NamesIndex ni)
		{
			this.ni = ni;

			uiMembers.Font = ni.Format.DisplayFont;

			List<string> categories = new List<string>();
			foreach (NIEntry e in ni.Entries)
			{
				if (e.Category.Length > 0)
					categories.Add(e.Category);
			}
			// Positions in this deduplicated, sorted list match item positions in uiCategories,
			// which the checking loop below relies on.
			categories = ListUtilities.FindUniqueItems(categories);
			categories.Sort();
			uiCategories.Items.Clear();
			foreach (string category in categories)
			{
				int count = 0;
				foreach (NIEntry e in ni.Entries)
				{
					if (e.Category == category)
						count++;
				}
				// The label shows the entry count while the value keeps the bare name; for
				// example, three "Places" entries give "Places [3]".
				uiCategories.Items.Add(new DisplayValue(category + " [" + count.ToString() + "]", category));
			}

			uiMembers.Items.Clear();

			foreach (string category in ni.IncludedCategories)
			{
				int index = categories.IndexOf(category);
				if (index != -1)
				{
					uiCategories.SetItemChecked(index, true);
				}
			}

			if (categories.Count > 0)
			{
				uiAdditionItemsGroupBox.Enabled = true;
				// Setting the selection raises SelectedIndexChanged, which fills the member list
				// for the first category.
				uiCategories.SelectedIndex = 0;
			}
			else
			{
				uiAdditionItemsGroupBox.Enabled = false;
			}
		}

		public void SaveData()
		{
			// The list is rebuilt from the check boxes, so unchecked categories are dropped.
			ni.IncludedCategories = new List<string>();
			foreach (DisplayValue dv in uiCategories.CheckedItems)
			{
				ni.IncludedCategories.Add(dv.Value as string);
			}
		}

		private void uiCategories_SelectedIndexChanged(object sender, EventArgs e)
		{
			uiMembers.Items.Clear();
			if (uiCategories.SelectedIndex == -1)
				return;

			List<string> members = new List<string>();
			foreach (NIEntry entry in ni.Entries)
			{
				if ((entry.Category == (uiCategories.SelectedItem as DisplayValue).Value as string) &&
					!entry.Name.StartsWith("[")) // skip empty non-matching list entries
				{
					members.Add(entry.Name);
				}
			}
			// The names are sorted with the index's own comparer rather than default string order.
			members.Sort(ni.StringComparer);
			foreach (string member in members)
			{
				uiMembers.Items.Add(member);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.uiAdditionItemsGroupBox = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.uiMembers = new System.Windows.Forms.ListBox();
			this.uiCategories = new System.Windows.Forms.CheckedListBox();
			this.uiAdditionItemsGroupBox.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiAdditionItemsGroupBox
			// 
			this.uiAdditionItemsGroupBox.Controls.Add(this.tableLayoutPanel3);
			this.uiAdditionItemsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiAdditionItemsGroupBox.Location = new System.Drawing.Point(0, 0);
			this.uiAdditionItemsGroupBox.Name = "uiAdditionItemsGroupBox";
			this.uiAdditionItemsGroupBox.Size = new System.Drawing.Size(425, 197);
			this.uiAdditionItemsGroupBox.TabIndex = 23;
			this.uiAdditionItemsGroupBox.TabStop = false;
			this.uiAdditionItemsGroupBox.Text = "Additional items to include:";
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.ColumnCount = 2;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Controls.Add(this.uiMembers, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.uiCategories, 0, 0);
			this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 18);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Size = new System.Drawing.Size(419, 176);
			this.tableLayoutPanel3.TabIndex = 0;
			// 
			// uiMembers
			// 
			this.uiMembers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiMembers.FormattingEnabled = true;
			this.uiMembers.IntegralHeight = false;
			this.uiMembers.ItemHeight = 16;
			this.uiMembers.Location = new System.Drawing.Point(212, 3);
			this.uiMembers.Name = "uiMembers";
			this.uiMembers.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.uiMembers.Size = new System.Drawing.Size(204, 170);
			this.uiMembers.TabIndex = 13;
			// 
			// uiCategories
			// 
			this.uiCategories.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiCategories.FormattingEnabled = true;
			this.uiCategories.IntegralHeight = false;
			this.uiCategories.Location = new System.Drawing.Point(3, 3);
			this.uiCategories.Name = "uiCategories";
			this.uiCategories.Size = new System.Drawing.Size(203, 170);
			this.uiCategories.TabIndex = 12;
			this.uiCategories.SelectedIndexChanged += new System.EventHandler(this.uiCategories_SelectedIndexChanged);
			// 
			// CategoriesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uiAdditionItemsGroupBox);
			this.Name = "CategoriesControl";
			this.Size = new System.Drawing.Size(425, 197);
			this.uiAdditionItemsGroupBox.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
