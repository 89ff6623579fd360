using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;

namespace CBUtilities
{
	/// <summary>
	/// Asks the user for the scripture project a tool writes into (Concordance Builder and Names Index Tool).
	/// </summary>
	public static class ProjectChooser
	{
		/// <returns>the chosen project, or null when the user cancels</returns>
		public static ScrText Choose(IWin32Window owner)
		{
			using (var dlg = new Form { Text = Localizer.Str("MainForm_ChooseProject", "Choose the project"), Width = 300, Height = 140,
				FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
			{
				var projects = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
				projects.Items.AddRange(ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly).ToArray());
				var ok = new Button { Text = Localizer.Str("MainForm_OK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				dlg.Controls.Add(projects);
				dlg.Controls.Add(ok);
				dlg.AcceptButton = ok;
				return dlg.ShowDialog(owner) == DialogResult.OK ? projects.SelectedItem as ScrText : null;
			}
		}
	}
}
