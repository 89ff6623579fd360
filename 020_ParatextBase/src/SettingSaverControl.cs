using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Base
{
	/// <summary>
	/// Chooses, saves and deletes named settings (filters, project lists): a box to pick or type a name, with Save
	/// and Delete buttons. The form that holds it keeps the items and answers its events.
	/// </summary>
	public class SettingSaverControl : UserControl
	{
		/// <summary>The name shown when no saved item is chosen</summary>
		public static string defaultText = "";

		private readonly ComboBox cboItems;
		private readonly Button btnSave;
		private readonly Button btnDelete;
		private List<object> items = new List<object>();
		private bool settingText;

		/// <summary>A saved item was chosen</summary>
		public event EventHandler ItemSelected;
		/// <summary>The user asked to save the current settings under the current name</summary>
		public event EventHandler ItemSave;
		/// <summary>The user asked to delete the current item</summary>
		public event EventHandler ItemDeleted;

		public SettingSaverControl()
		{
			cboItems = new ComboBox { Width = 150, DropDownStyle = ComboBoxStyle.DropDown };
			btnSave = new Button { Text = Localizer.Str("SettingSaverControl_1", "Save"), AutoSize = true };
			btnDelete = new Button { Text = Localizer.Str("SettingSaverControl_2", "Delete"), AutoSize = true };
			var panel = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { cboItems, btnSave, btnDelete });
			Controls.Add(panel);

			cboItems.SelectedIndexChanged += (s, e) =>
			{
				if (!settingText && cboItems.SelectedIndex >= 0)
					ItemSelected?.Invoke(this, EventArgs.Empty);
				UpdateUI();
			};
			cboItems.TextChanged += (s, e) => UpdateUI();
			btnSave.Click += (s, e) =>
			{
				ItemSave?.Invoke(this, EventArgs.Empty);
				UpdateUI();
			};
			btnDelete.Click += (s, e) =>
			{
				ItemDeleted?.Invoke(this, EventArgs.Empty);
				UpdateUI();
			};
		}

		/// <summary>True when the settings shown differ from the saved item (enables Save)</summary>
		public Func<bool> IsDataDirty { get; set; } = () => true;

		/// <summary>True when saving is allowed at all</summary>
		public Func<bool> SaveEnabled { get; set; } = () => true;

		public int ComboWidth
		{
			get { return cboItems.Width; }
			set { cboItems.Width = value; }
		}

		/// <summary>Longest name the user may type (0 for no limit)</summary>
		public int MaxItemNameChars
		{
			get { return cboItems.MaxLength; }
			set { cboItems.MaxLength = value; }
		}

		/// <summary>The name in the box</summary>
		public string CurrentItemName
		{
			get { return cboItems.Text; }
			set
			{
				settingText = true;
				try
				{
					string name = string.IsNullOrEmpty(value) ? defaultText : value;
					int index = items.FindIndex(item => item.ToString() == name);
					cboItems.SelectedIndex = index;
					cboItems.Text = name;
				}
				finally
				{
					settingText = false;
				}
				UpdateUI();
			}
		}

		/// <summary>The saved item of the name in the box (null for none)</summary>
		public object CurrentItem
		{
			get
			{
				string name = CurrentItemName.Trim();
				return items.FirstOrDefault(item => item.ToString() == name);
			}
		}

		/// <summary>Shows the saved items (named by their ToString), keeping the name in the box</summary>
		public void Setup(IEnumerable savedItems)
		{
			string name = CurrentItemName;
			items = savedItems.Cast<object>().ToList();
			settingText = true;
			try
			{
				cboItems.Items.Clear();
				cboItems.Items.AddRange(items.Select(item => (object)item.ToString()).ToArray());
				cboItems.Text = name;
			}
			finally
			{
				settingText = false;
			}
			UpdateUI();
		}

		/// <summary>Enables Save for a name that may be saved and differs from the saved item, Delete for a saved item</summary>
		public void UpdateUI()
		{
			string name = CurrentItemName.Trim();
			bool named = name.Length > 0 && name != defaultText;
			btnSave.Enabled = named && SaveEnabled() && (CurrentItem == null || IsDataDirty());
			btnDelete.Enabled = CurrentItem != null;
		}
	}
}
