/*
 * The form lists the project's saved canons, followed by any standard canon whose Id none of them
 * uses; the saved ones start checked. The default combo always holds exactly the checked canons,
 * in list order, and it is rebuilt on every check change. Its index therefore lines up with
 * CheckedCanons(), which both the check handler and SaveCanons rely on. OK is disabled while
 * nothing is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// The canons a project publishes (its custom_canon.xml): its own canons and the standard ones (Old and New
	/// Testament, New Testament, Old Testament, with the deuterocanon), each checked when published, and which of them
	/// is the default.
	/// </summary>
	public class CanonsForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private readonly List<CustomCanon> canons;
		public CheckedListBox lstCanons;
		public ComboBox cmbDefault;
		private Label lblCanons;
		private Label lblDefault;
		private Button btnOK;
		private Button btnCancel;

		public CanonsForm(ScrText scrText)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			this.scrText = scrText;
			Text = string.Format(Localizer.Str("CanonsForm_1", "Canons of {0}"), scrText.Name);

			CanonsData saved = CanonsData.Load(scrText);
			canons = saved.Canons.ToList();
			// A saved canon with a standard Id replaces that standard canon, so it is never listed
			// twice.
			foreach (CustomCanon standard in StandardCanons().Where(c => canons.All(s => s.Id != c.Id)))
				canons.Add(standard);
			foreach (CustomCanon canon in canons)
				lstCanons.Items.Add(canon.Name, saved.Canons.Contains(canon));
			FillDefaultCombo(saved.DefaultCanon, CheckedCanons());
			lstCanons.ItemCheck += lstCanons_ItemCheck;
		}

		private static IEnumerable<CustomCanon> StandardCanons()
		{
			yield return NewCanon(1, Localizer.Str("CanonsForm_2", "Old and New Testament"), "OTNT", Canon.IsBookOTNT);
			yield return NewCanon(2, Localizer.Str("CanonsForm_3", "New Testament"), "NT", Canon.IsBookNT);
			yield return NewCanon(3, Localizer.Str("CanonsForm_4", "Old Testament"), "OT", Canon.IsBookOT);
			yield return NewCanon(4, Localizer.Str("CanonsForm_5", "Old and New Testament with Deuterocanon"), "OTNTDC", Canon.IsCanonical);
		}

		private static CustomCanon NewCanon(int id, string name, string abbreviation, Func<int, bool> inCanon)
		{
			return new CustomCanon(Canon.AllBookNumbers.Where(inCanon).Select(Canon.BookNumberToId))
				{ Id = id, Name = name, Abbreviation = abbreviation, Description = name };
		}

		/// <summary>The checked canons (with the item at changedIndex taken as newValue, while it is being changed).</summary>
		private List<CustomCanon> CheckedCanons(int changedIndex = -1, CheckState newValue = CheckState.Unchecked)
		{
			// ItemCheck fires before the check state changes, so the changing item is counted by
			// its new value, not by GetItemChecked.
			return Enumerable.Range(0, canons.Count)
				.Where(i => i == changedIndex ? newValue == CheckState.Checked : lstCanons.GetItemChecked(i)).Select(i => canons[i]).ToList();
		}

		private void FillDefaultCombo(CustomCanon selected, List<CustomCanon> checkedCanons)
		{
			cmbDefault.Items.Clear();
			foreach (CustomCanon canon in checkedCanons)
				cmbDefault.Items.Add(canon.Name);
			int index = checkedCanons.IndexOf(selected);
			// A default that is no longer checked falls back to the first item. With nothing
			// checked, Math.Min(0, -1) gives -1, which leaves no selection.
			cmbDefault.SelectedIndex = index >= 0 ? index : Math.Min(0, cmbDefault.Items.Count - 1);
			btnOK.Enabled = cmbDefault.Items.Count > 0;
		}

		private void lstCanons_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// The combo still shows the checked list as it was before this change, so its index is
			// mapped through CheckedCanons() first. The canon stays selected if it is still
			// checked.
			CustomCanon selected = cmbDefault.SelectedIndex >= 0 ? CheckedCanons()[cmbDefault.SelectedIndex] : null;
			FillDefaultCombo(selected, CheckedCanons(e.Index, e.NewValue));
		}

		/// <summary>Saves the checked canons as the project's canons, the one chosen in the list below as the default.</summary>
		public void SaveCanons()
		{
			var data = new CanonsData();
			data.Canons.AddRange(CheckedCanons());
			for (int i = 0; i < data.Canons.Count; i++)
				data.Canons[i].Default = i == cmbDefault.SelectedIndex;
			data.Save(scrText);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Saving happens before the OK button's DialogResult closes the form.
			SaveCanons();
		}

		/// <inheritdoc />
		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void InitializeComponent()
		{
			lblCanons = new Label { Text = "&Canons published:", Left = 12, Top = 12, AutoSize = true };
			lstCanons = new CheckedListBox { Name = "lstCanons", Left = 12, Top = 32, Width = 336, Height = 120, CheckOnClick = true };
			lblDefault = new Label { Text = "&Default canon:", Left = 12, Top = 164, AutoSize = true };
			cmbDefault = new ComboBox { Name = "cmbDefault", Left = 12, Top = 184, Width = 336, DropDownStyle = ComboBoxStyle.DropDownList };
			btnOK = new Button { Name = "btnOK", Text = "OK", Left = 192, Top = 224, DialogResult = DialogResult.OK };
			btnOK.Click += btnOK_Click;
			btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 273, Top = 224, DialogResult = DialogResult.Cancel };
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(360, 260);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "CanonsForm";
			Controls.AddRange(new Control[] { lblCanons, lstCanons, lblDefault, cmbDefault, btnOK, btnCancel });
		}
	}
}
