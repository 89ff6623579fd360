/*
 * Lists the user's saved layouts from the _WindowCollections folder of the settings directory,
 * sorted by name. Each layout starts checked when the project already holds it. On OK, each layout
 * whose checked state differs from the project is added to the project or taken out of it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.WindowMenu
{
	/// <summary>Shares the user's saved layouts with a project: the checked layouts are kept in the project for its
	/// other users.</summary>
	public class ShareSavedLayoutForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private readonly List<KeyValuePair<string, WindowCollectionMemento>> layouts;

		public ShareSavedLayoutForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// The "{0}" in the title receives the project name.
			Text = string.Format(Text, scrText.Name);
			layouts = new WindowCollectionManager(Path.Combine(ScrTextCollection.SettingsDirectory, "_WindowCollections"))
				.WindowCollections.OrderBy(l => l.Key).ToList();
			// Items are added in the order of layouts, so list item i is layouts[i], and
			// ShareCheckedLayouts relies on this.
			foreach (var layout in layouts)
				lstLayouts.Items.Add(layout.Key, SharedWindowCollectionManager.IsCollectionInProject(scrText, layout.Key));
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			// The owner is used only when it is a Control; otherwise null is passed.
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		/// <summary>Shares the checked layouts with the project and takes the others out of it.</summary>
		public void ShareCheckedLayouts()
		{
			for (int i = 0; i < layouts.Count; i++)
			{
				bool isChecked = lstLayouts.GetItemChecked(i);
				// Only layouts whose state changed are updated; the others stay in the project as
				// they are.
				if (isChecked != SharedWindowCollectionManager.IsCollectionInProject(scrText, layouts[i].Key))
					SharedWindowCollectionManager.UpdateCollectionInProject(scrText, layouts[i].Key, layouts[i].Value, isChecked);
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			ShareCheckedLayouts();
			// This is set here because btnOk has no DialogResult, so the dialog closes only after
			// sharing.
			DialogResult = DialogResult.OK;
		}

		#region Windows Form Designer generated code

		private CheckedListBox lstLayouts;

		private void InitializeComponent()
		{
			lstLayouts = new CheckedListBox { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(300, 200), CheckOnClick = true };
			var btnOk = new Button { Text = "OK", Location = new System.Drawing.Point(156, 222) };
			btnOk.Click += btnOk_Click;
			var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(237, 222) };
			ClientSize = new System.Drawing.Size(324, 257);
			Controls.AddRange(new Control[] { lstLayouts, btnOk, btnCancel });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Text = "Share saved layouts with {0}";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
		}

		#endregion
	}
}
