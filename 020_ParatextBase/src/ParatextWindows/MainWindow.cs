using System.Linq;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextBase
{
	/// <summary>The main window of the program: the open form that is the <see cref="ParatextMainWindow"/></summary>
	public static class MainWindow
	{
		private static ParatextMainWindow current;

		/// <summary>The main window: the one set here (it sets itself while being made, before it is among the open
		/// forms), else the open form that is one</summary>
		public static ParatextMainWindow Current
		{
			private get => current ?? Application.OpenForms.OfType<ParatextMainWindow>().FirstOrDefault();
			set => current = value;
		}

		/// <summary>The windows of the main window (null when no main window is open)</summary>
		public static WindowCollectionBase BaseWindows => Current?.BaseWindows;

		public static VerseRef Reference => Current?.Reference ?? new VerseRef();

		/// <summary>The right-to-left setting of the main window (No when no main window is open)</summary>
		public static RightToLeft RightToLeft => Current?.RightToLeft ?? RightToLeft.No;

		/// <summary>The dictionary of the given name (null when no main window is open)</summary>
		public static ScrText FindDictionary(string name) => Current?.FindDictionary(name);

		public static void ShowProjectProperties(ScrText scrText, int tabIndex = 0) => Current?.ShowProjectProperties(scrText, tabIndex);

		/// <summary>Shows the reference in the project's windows</summary>
		public static void DisplayReference(ParatextWindow callingWindow, ScrText scrText, VerseRef verseRef, bool makeScrolledWindowActive)
		{
			Current?.DisplayReference(callingWindow, scrText, verseRef, makeScrolledWindowActive);
		}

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
