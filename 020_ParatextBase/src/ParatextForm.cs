using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data.Themes;

namespace Paratext.Base
{
	/// <summary>
	/// A form of the program, drawn in the colours of the current theme.
	/// </summary>
	public class ParatextForm : Form
	{
		public ParatextForm()
		{
			BackColor = ThemeEx.GetColor(Theme.Current, "background_control");
			ForeColor = ThemeEx.GetColor(Theme.Current, "text_normal");
		}
	}
}
