/*
 * Adds a right-click menu item to the Scripture editor that opens a translation-guessing form for
 * the current selection. Each run passes the form the destination text and glossing engine
 * remembered from the last run. The form hands a new pair back through the DestTextSelected
 * callback. Once the form is shown, the deferred handler translates the selected text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Linguistics;
using NetLoc;
using PtxUtils.Progress;

namespace Paratext.Interlinear
{
	class GuessTranslationsForSelection : IScriptureEditorRightClickMenuItem
	{
		private RightClickMenuItemContext context;
		private ScrText destText;
		private LexemeGlossingEngine glossingEngine;

		public void Setup(RightClickMenuItemContext context)
		{
			this.context = context;
		}

		public Keys Shortcut
		{
			get { return Keys.None; }
		}

		public string Text
		{
			get
			{
				return Localizer.Str("GuessTranslationsForSelection_1", "Guess translations...");
			}
		}

		public string Name
		{
			get { return "ContextMenuGuessTranslations"; }
		}

		public Image Icon
		{
			get { return null; }
		}

		public bool Enabled
		{
			get { return true; }
		}

		public bool Visible
		{
			get { return true; }
		}

		public void Execute(object o, EventArgs ev)
		{
			// The cached engine only fits the source text it was built for, so switching texts
			// drops both cached values and the form gets nulls.
			if (glossingEngine != null && glossingEngine.MdlScrText != context.ScriptureText)
			{
				glossingEngine = null;
				destText = null;
			}

			var guessForm = new GuessTranslationsForm(context.ScriptureText, destText, glossingEngine, guessForm_DestTextSelected);

			guessForm.Shown += (sender, e) => ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				string selectedText = "";
				// The selection is cloned so that widening an empty selection to the nearest word
				// does not move the editor's own selection.
				var sel = context.Selection.Clone();
				if (string.IsNullOrEmpty(sel.SelectedText))
				{
					sel.ExpandSelectionToNearestWord(context.ScriptureText.CharacterCategorizer);
				}
				// If there is still no text, Translate receives an empty string.
				if (sel.SelectedText != null)
					selectedText = sel.SelectedText.Trim();

				guessForm.Translate(selectedText);
			});

			ProgressUtils.InvokeLaterOnUIThread(() => guessForm.Show(MainForm.Current));
		}

		/// <summary>
		/// Keeps the user's choice for the next Execute call.
		/// </summary>
		void guessForm_DestTextSelected(object sender, DestTextSelectedEventArgs e)
		{
			destText = e.DestText;
			glossingEngine = e.GlossingEngine;
		}
	}

	public sealed class DestTextSelectedEventArgs : EventArgs
	{
		public readonly ScrText DestText;
		public readonly LexemeGlossingEngine GlossingEngine;

		internal DestTextSelectedEventArgs(ScrText destText, LexemeGlossingEngine glossingEngine)
		{
			DestText = destText;
			GlossingEngine = glossingEngine;
		}
	}
}
