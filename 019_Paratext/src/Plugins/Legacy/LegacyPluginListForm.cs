using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Plugins;
using Localizer = NetLoc.Localizer;

namespace Paratext.Plugins.Legacy
{
	/// <summary>
	/// The plug-in manager (Paratext > Advanced > Plugin manager...): the installed add-ins with their version and
	/// description, each checked while it is enabled; unchecking one disables it (from the program's next start on).
	/// </summary>
	public class LegacyPluginListForm : Form
	{
		public LegacyPluginListForm(IReadOnlyList<IPluginInfo> addIns)
		{
			Text = Localizer.Str("Plugin manager");
			Width = 500;
			Height = 300;
			StartPosition = FormStartPosition.CenterParent;
			var list = new CheckedListBox { Name = "addInsList", Dock = DockStyle.Fill, CheckOnClick = true };
			foreach (IPluginInfo addIn in addIns)
				list.Items.Add(addIn.Name + " " + addIn.Version + (string.IsNullOrEmpty(addIn.Description) ? "" : " - " + addIn.Description), addIn.Enabled);
			list.ItemCheck += (sender, e) => addIns[e.Index].SetEnabledState(e.NewValue == CheckState.Checked, this);
			var close = new Button { Name = "closeButton", Text = Localizer.Str("Close"), Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			Controls.Add(list);
			Controls.Add(close);
			AcceptButton = CancelButton = close;
		}
	}
}
