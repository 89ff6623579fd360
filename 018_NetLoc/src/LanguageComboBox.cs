using System.Windows.Forms;

namespace NetLoc
{
	/// <summary>
	/// A combo box for choosing a language: its items are <see cref="LocLanguage"/>s, shown by their names.
	/// </summary>
	public class LanguageComboBox : ComboBox
	{
		public LanguageComboBox()
		{
			DisplayMember = nameof(LocLanguage.CombinedName);
			ValueMember = nameof(LocLanguage.Id);
		}
	}
}
