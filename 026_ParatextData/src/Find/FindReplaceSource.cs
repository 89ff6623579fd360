using System.Collections.Generic;
using Paratext.Data.Filters;

namespace Paratext.Data.Find
{
	/// <summary>
	/// Text that can be searched (and where text can be replaced) by the find and replace dialog.
	/// </summary>
	public abstract class FindReplaceSource
	{
		protected ScrText scrText;

		protected FindReplaceSource(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>Searches another project from now on</summary>
		public virtual void ChangeScrText(ScrText newScrText)
		{
			scrText = newScrText;
		}

		/// <summary>Adds an item for each match of the text in the passages to the list; returns the number of matches</summary>
		public abstract int DoFind(string findText, SelectedPassages passages, FindReplaceOptions options, bool showInContext,
			List<VerseListItem> items);

		/// <summary>
		/// Adds an item for each verse of the passages that holds all of the first three texts, or all of the last three
		/// (empty texts left out); returns the number of verses found
		/// </summary>
		public abstract int DoFind(string findText1, string findText2, string findText3, string findText4, string findText5,
			string findText6, SelectedPassages passages, FindReplaceOptions options, bool showInContext, List<VerseListItem> items);

		/// <summary>Replaces each match of the text in the passages; returns the number of replacements</summary>
		public abstract int DoReplace(string findText, string replaceText, FindReplaceOptions options, SelectedPassages passages,
			bool isRegex, bool showProgress, bool suspendNotifications);
	}
}
