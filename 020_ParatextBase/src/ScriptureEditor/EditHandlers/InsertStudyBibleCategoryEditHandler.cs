/*
 * Pressing Ctrl-Shift-Y in a Study Bible project, with the selection inside a sidebar or study
 * note, pops up a menu at the caret that lists the project's valid categories, then a separator,
 * then "Edit categories...". A click on that menu is handed to HandleCategoryClick on the UI
 * thread. There it is ignored, opens the category editor and saves, or inserts the chosen category
 * through UsfmSnippetInserter. HandleCategoryClick's index checks rely on that exact menu layout.
 */
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Adaptor;
using Paratext.Base.StudyBible;
using Paratext.Data.StudyBible;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Handles Ctrl-Shift-Y (category insert)
	/// </summary>
	public class InsertStudyBibleCategoryEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		/// <summary>
		/// Constructor
		/// </summary>
		public InsertStudyBibleCategoryEditHandler(Control editorControl, IHtmlEditorAdaptor htmlEditor, EditHandlerContext context)
			: base(editorControl, htmlEditor)
		{
			this.context = context;
		}

		/// <summary>
		/// First prehandler of events from the editor control
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if ((e.EventType == "keydown") && !e.AltKey && e.CtrlKey && e.ShiftKey && e.keyCode == 89) // ctrl-shift-Y
			{
				PerformInsert();
				// CancelBubble stops the keydown from reaching parent elements, and returning 0
				// suppresses the editor's own handling.
				e.CancelBubble = true;

				// This has to be here to prevent default action of ctrl-shift-Y
				return 0;
			}
			return 1;
		}

		private void PerformInsert()
		{
			// Both regular Study Bible projects and additions projects may take categories.
			if (!context.ScriptureText.Settings.IsStudyBible && !context.ScriptureText.Settings.IsStudyBibleAdditions)
			{
				Alert.Show(Localizer.Str("InsertStudyBibleCategoryEditHandler_1", "The current Scripture project is not a Study Bible."), Localizer.Str("InsertStudyBibleCategoryEditHandler_2", "Paratext"));
				return;
			}

			var selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2) as IHTMLTextRangeMetrics;
			if (selection == null)
				return;


			// Categories are only offered where a category can go, so nothing else is shown
			// outside a sidebar or study note.
			if (!IsInSideBarOrStudyNote(context.UsfmSelectable, context.Usfm))
				return;

			var categoryMenu = new ContextMenuStrip();
			categoryMenu.Items.Clear();
			// Invalid entries are dropped here, so menu item i is categoriesList[i] for every
			// category item.
			var categoriesList = context.ScriptureText.Settings.CategoriesList.Where(c => EditStudyBibleCategoriesForm.IsValidCategory(c)).ToList();
			// Only valid categories are kept in categoriesList, so the clicked menu index matches
			// the list index.
			foreach (var item in categoriesList)
				categoryMenu.Items.Add(item);

			categoryMenu.Items.Add(new ToolStripSeparator());
			categoryMenu.Items.Add(Localizer.Str("InsertStudyBibleCategoryEditHandler_3", "Edit categories..."));

			categoryMenu.Show(editorControl, new System.Drawing.Point(selection.offsetLeft, selection.offsetTop));
			// ContextMenuStrip.Show does not block, so a handler attached after Show still
			// receives the click.
			categoryMenu.ItemClicked += (s, clickEvent) =>
			{
				var iClicked = categoryMenu.Items.IndexOf(clickEvent.ClickedItem);
				ProgressUtils.InvokeLaterOnUIThreadAllowingReEntry(() =>
				HandleCategoryClick(categoryMenu, categoriesList, iClicked));
			};
		}


		/// <summary>
		/// Determines whether the current selection is inside a sidebar or a study note.
		/// </summary>
		public static bool IsInSideBarOrStudyNote(UsfmSelectable usfmSelectable, object usfm)
		{
			var usfmSelection = usfmSelectable.UsfmSelection;
			if (usfmSelection == null)
			{
				return false;
			}

			// Study Bible additions are checked by the type of the selected addition rather than
			// by scanning marker text.
			if (usfmSelection is StudyBibleUsfmSelection stdSelection && usfm is StudyBibleSourceObject sbso)
			{
				var attachment = sbso.Additions.FirstOrDefault(x => x.Guid == stdSelection.SelectedAddition);
				return attachment != null && (attachment.Type == ModificationType.AddSidebar || attachment.Type == ModificationType.AddUsfm);
			}

			// For a Before of "\esb \cat a\cat* text", the last "\esb " has no "\esbe" after it,
			// so the selection is inside a sidebar. Once "\esbe" follows it, the check moves on to
			// an open "\ef" note.
			var lastPos = usfmSelection.Before.LastIndexOf(@"\esb ");
			if (lastPos >= 0 && !usfmSelection.Before.Substring(lastPos).Contains(@"\esbe"))
				return true;

			lastPos = usfmSelection.Before.LastIndexOf(@"\ef ");
			if (lastPos >= 0 && !usfmSelection.Before.Substring(lastPos).Contains(@"\ef*"))
				return true;

			return false;
		}

		private void HandleCategoryClick(ToolStripDropDown categoryMenu, System.Collections.Generic.List<string> categoriesList, int iClicked)
		{
			// With three categories the menu holds five items: indices 0 to 2 are categories, 3
			// (Count-2) is the separator and 4 (Count-1) is the edit item.
			if (iClicked == categoryMenu.Items.Count - 2)
			{
				// The only separator item
				return;
			}
			else if (iClicked == categoryMenu.Items.Count - 1)
			{
				using (EditStudyBibleCategoriesForm f = new EditStudyBibleCategoriesForm(context.ScriptureText.Settings.CategoriesList, context.ScriptureText.Language.FontSize))
				{
					f.ShowDialog();
					// Categories are written and the project saved only when the editor closes
					// with OK.
					if (f.DialogResult == DialogResult.OK)
					{
						context.ScriptureText.Settings.Categories = f.Categories;
						context.ScriptureText.Save();
					}
				}
				return;
			}

			UsfmSnippetInserter.InsertCategory(
				context.ScrStylesheet,
				context.BaseReference,
				context.UsfmSelectable,
				categoriesList[iClicked]);
		}
	}
}
