using System.Linq;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using SIL.Scripture;

namespace ParatextBase
{
	/// <summary>The main window of the program: the open form that is the <see cref="ParatextMainWindow"/></summary>
	public static class MainWindow
	{
		private static ParatextMainWindow Current => Application.OpenForms.OfType<ParatextMainWindow>().FirstOrDefault();

		/// <summary>The windows of the main window (null when no main window is open)</summary>
		public static WindowCollectionBase BaseWindows => Current?.BaseWindows;

		public static VerseRef Reference => Current?.Reference ?? new VerseRef();

		/// <summary>True while the main window moves its windows to a new reference</summary>
		public static bool VerseUpdateInProgress
		{
			get => Current?.VerseUpdateInProgress ?? false;
			set
			{
				if (Current != null)
					Current.VerseUpdateInProgress = value;
			}
		}
	}
}
