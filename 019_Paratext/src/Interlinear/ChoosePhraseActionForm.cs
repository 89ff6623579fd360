using System.Windows.Forms;
using NetLoc;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Asks what to do when a glossed phrase is unlinked: stop using the phrase at this place only, or remove the
	/// phrase (and its glosses) from the project's lexicon.
	/// </summary>
	public partial class ChoosePhraseActionForm : Form
	{
		public ChoosePhraseActionForm(string projectName, string phrase)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			lblMessage.Text = string.Format(Localizer.Str("ChoosePhraseActionForm_1",
				"The phrase \"{0}\" has glosses in the lexicon of {1}."), phrase, projectName);
		}

		/// <summary>True to stop using the phrase only here; false to remove the phrase from the lexicon</summary>
		public bool DontUseHere => rbDontUseHere.Checked;
	}
}
