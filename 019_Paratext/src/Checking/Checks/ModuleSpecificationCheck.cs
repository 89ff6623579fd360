/*
 * Runs a check on one book against the Bible module associated with it in the project settings. It
 * returns early when no module is associated. Otherwise it collects the errors that the project's
 * BibleModuleManager reports for the book and shows them in a list window on the UI thread. The
 * nested handler lets that list window reload by running the same check again against its owning
 * text form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paratext.Data;
using Paratext.Data.Find;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Checking.Checks
{
	public class ModuleSpecificationCheck
	{
		private readonly ScrText scrText;
		private readonly int bookNum;

		public ModuleSpecificationCheck(ScrText scrText, int bookNum)
		{
			this.scrText = scrText;
			this.bookNum = bookNum;
		}

		public void Run(TextForm textForm)
		{
			var moduleName = Path.GetFileName(scrText.Settings.BibleModuleAssociations.GetAssociatedModule(bookNum));
			if (moduleName == null)
				return;

			var bibleModuleManager = BibleModuleManager.Get(scrText);

			var errors = new List<VerseListItem>();
			// Each reported selection and message becomes one list item, tagged as a grammar
			// error.
			bibleModuleManager.GetErrors(bookNum, (selection, message) => errors.Add(new VerseListItem(selection, message, VerseListItemType.GrammarError)));
			// If the user cancelled while errors were being gathered, nothing is shown, even if
			// some errors were already collected.
			if (Progress.Mgr.Cancelled)
				return;

			ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					var listWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
					// Passing this check into the handler is what lets ReloadList rerun it later.
					listWindow.LoadCheckResults(new ModuleSpecificationCheckVerseListHandler(this, "Bible Module Specification Check"), errors, textForm);
				});
		}

		private class ModuleSpecificationCheckVerseListHandler : DefaultVerseListHandler
		{
			private readonly ModuleSpecificationCheck moduleSpecificationCheck;

			public ModuleSpecificationCheckVerseListHandler(ModuleSpecificationCheck checks, string headerText)
				: base(headerText, VerseListType.ModuleSpecificationCheck)
			{
				moduleSpecificationCheck = checks;
			}

			public override bool SupportsReload
			{
				get { return true; }
			}

			public override void ReloadList(object owningForm)
			{
				// The owning form must be a TextForm; any other type throws InvalidCastException
				// at this cast.
				moduleSpecificationCheck.Run((TextForm)owningForm);
			}
		}
	}
}
