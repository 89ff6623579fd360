using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace CBUtilities
{
	/// <summary>
	/// Shows the warnings a check found. For each the user may choose one of its corrections, or mark it ignored
	/// (then it is not shown by later checks); OK gives the chosen corrections as one action.
	/// </summary>
	public class WarningForm : Form
	{
		private readonly List<Warning> warnings;
		private readonly ListBox uiWarnings = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		private readonly ComboBox uiOptions = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly CheckBox uiIgnore = new CheckBox { Dock = DockStyle.Top, Text = Localizer.Str("WarningForm_Ignore", "Ignore this warning") };
		// The chosen correction of each warning (-1: none) and whether it is ignored.
		private readonly int[] chosen;
		private readonly bool[] ignored;

		public WarningForm(List<Warning> warnings, List<string> ignoredWarnings)
		{
			this.warnings = warnings;
			chosen = Enumerable.Repeat(-1, warnings.Count).ToArray();
			ignored = warnings.Select(w => ignoredWarnings.Contains(w.Id)).ToArray();
			Width = 600;
			Height = 450;
			uiWarnings.Items.AddRange(warnings.Select(w => w.Text).ToArray());
			uiWarnings.SelectedIndexChanged += (s, e) => ShowWarning();
			uiOptions.SelectedIndexChanged += (s, e) => { if (uiWarnings.SelectedIndex >= 0) chosen[uiWarnings.SelectedIndex] = uiOptions.SelectedIndex - 1; };
			uiIgnore.CheckedChanged += (s, e) => { if (uiWarnings.SelectedIndex >= 0) ignored[uiWarnings.SelectedIndex] = uiIgnore.Checked; };
			var ok = new Button { Dock = DockStyle.Bottom, Text = Localizer.Str("WarningForm_OK", "OK"), DialogResult = DialogResult.OK };
			ok.Click += (s, e) => Close();
			Controls.Add(uiWarnings);
			Controls.Add(uiIgnore);
			Controls.Add(uiOptions);
			Controls.Add(ok);
			AcceptButton = ok;
		}

		public Font WarningFont
		{
			get { return uiWarnings.Font; }
			set { uiWarnings.Font = value; }
		}

		/// <summary>
		/// The corrections chosen, in the order of the warnings.
		/// </summary>
		public CompoundAction WarningAction
		{
			get
			{
				var action = new CompoundAction();
				for (int i = 0; i < warnings.Count; i++)
					if (chosen[i] >= 0)
						action.AddAction(warnings[i].OptionActions[chosen[i]]);
				return action;
			}
		}

		public List<string> IgnoredWarnings
		{
			get { return warnings.Where((w, i) => ignored[i]).Select(w => w.Id).ToList(); }
		}

		public List<string> NonIgnoredWarnings
		{
			get { return warnings.Where((w, i) => !ignored[i]).Select(w => w.Id).ToList(); }
		}

		private void ShowWarning()
		{
			int i = uiWarnings.SelectedIndex;
			uiOptions.Items.Clear();
			uiOptions.Items.Add(Localizer.Str("WarningForm_NoChange", "(no change)"));
			uiOptions.Items.AddRange(warnings[i].OptionTexts.ToArray());
			uiOptions.SelectedIndex = chosen[i] + 1;
			uiIgnore.Checked = ignored[i];
		}
	}
}
