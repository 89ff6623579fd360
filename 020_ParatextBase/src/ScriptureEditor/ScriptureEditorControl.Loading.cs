using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Loading the text into the panes: each pane converts USFM to XHTML with a converter of its view.
	/// </summary>
	public partial class ScriptureEditorControl
	{
		/// <summary>
		/// Loads the chapter (byChapter) or book of verseRef from getText into the main pane with the view, and
		/// the secondary panes the view names. Edits are saved through putText (null: nothing is saved).
		/// </summary>
		public void LoadText(ScrText scrText, IGetText getText, IPutText putText, ScriptureView view,
			VerseRef verseRef, bool byChapter)
		{
			ReleaseLock();
			this.scrText = scrText;
			this.getText = getText;
			this.putText = putText;
			this.view = view;
			this.byChapter = byChapter;
			baseVerseRef = verseRef.Clone();
			if (byChapter)
				baseVerseRef.VerseNum = baseVerseRef.ChapterNum == 1 ? 0 : 1;
			else
				baseVerseRef = new VerseRef(verseRef.BookNum, 1, 0, verseRef.Versification);

			string usfm = getText.GetText(baseVerseRef, byChapter, false);
			loading = true;
			try
			{
				LoadPane(UsfmPane, view, usfm);
				UsfmPane.UserCanEdit = putText != null && scrText.Settings.Editable &&
					scrText.Permissions.CanEdit(verseRef.BookNum, byChapter ? verseRef.ChapterNum : 0);

				DisposeSecondaryPanes();
				foreach (SecondaryViewSetting setting in view.Settings.SecondaryViews ?? new SecondaryViewSetting[0])
				{
					var pane = new UsfmSinglePaneControl(this);
					AddSecondaryPane(pane, setting, false);
					secondaryPanes.Add(Tuple.Create(setting, pane));
					SetCollapsedState(secondaryPanes.Count - 1, setting.Collapsed);
					LoadPane(pane, SecondaryView(setting), usfm);
				}
			}
			finally
			{
				loading = false;
			}
			Modified = false;
		}

		/// <summary>Shows the loaded text with another view; false when unsaved edits were kept (cancelled).</summary>
		public bool SetView(ScriptureView newView)
		{
			if (scrText == null)
			{
				view = newView;
				return true;
			}
			if (!PromptAndSave())
				return false;
			LoadText(scrText, getText, putText, newView, Reference, byChapter);
			return true;
		}

		/// <summary>Shows or hides the secondary pane of the category.</summary>
		public void SetSecondaryView(SecondaryViewCategories category, bool show)
		{
			int index = secondaryPanes.FindIndex(p => p.Item1.Category == category);
			if (index >= 0)
				SetCollapsedState(index, !show);
		}

		/// <summary>Loads the secondary pane of the category again (after the notes shown changed).</summary>
		public void ReloadSecondaryPane(SecondaryViewCategories category)
		{
			var entry = secondaryPanes.FirstOrDefault(p => p.Item1.Category == category);
			if (entry != null)
				LoadPane(entry.Item2, SecondaryView(entry.Item1), UsfmPane.Usfm);
		}

		private ScriptureView SecondaryView(SecondaryViewSetting setting)
		{
			return view.ViewSource?.GetViewByName(setting.Name) ?? view;
		}

		private void LoadPane(UsfmSinglePaneControl pane, ScriptureView paneView, object usfm)
		{
			var converter = new ViewUsfmXhtmlConverter(paneView, scrText, baseVerseRef,
				new List<AnnotationSource>(), showNotes);
			pane.LoadUsfm(scrText, paneView, converter, scrText.ScrStylesheet(baseVerseRef.BookNum), baseVerseRef, usfm);
		}

		private void DisposeSecondaryPanes()
		{
			if (secondaryPanes.Count == 0)
				return;
			secondaryPanes.Clear();
			// Put the main pane back alone (SetMainPane disposes the old pane tree, so it is taken out first).
			UsfmPane.Parent?.Controls.Remove(UsfmPane);
			SetMainPane(UsfmPane);
		}
	}
}
