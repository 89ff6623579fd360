using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;

namespace CBUtilities
{
	/// <summary>
	/// Asks the user for the scripture project, and the book, a tool writes into (Concordance Builder and Names Index Tool).
	/// </summary>
	public static class ProjectChooser
	{
		/// <returns>the chosen project, or null when the user cancels</returns>
		public static ScrText Choose(IWin32Window owner)
		{
			return Choose(owner, Localizer.Str("MainForm_ChooseProject", "Choose the project"),
				ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly).ToArray()) as ScrText;
		}

		/// <returns>the chosen book id, or null when the user cancels</returns>
		public static string ChooseBook(IWin32Window owner)
		{
			return Choose(owner, Localizer.Str("MainForm_ChooseBook", "Choose the book to write into"),
				SIL.Scripture.Canon.AllBookIds.ToArray()) as string;
		}

		private static object Choose(IWin32Window owner, string title, object[] items)
		{
			using (var dlg = new Form { Text = title, Width = 300, Height = 140,
				FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
			{
				var choices = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
				choices.Items.AddRange(items);
				var ok = new Button { Text = Localizer.Str("MainForm_OK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				dlg.Controls.Add(choices);
				dlg.Controls.Add(ok);
				dlg.AcceptButton = ok;
				return dlg.ShowDialog(owner) == DialogResult.OK ? choices.SelectedItem : null;
			}
		}
	}
}
