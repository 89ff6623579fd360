/*
 * Context-menu item in the scripture editor that marks the selected verse or verses of a derived
 * translation as finished, through the translation manager.
 */
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.DerivedTranslation;
using Paratext.Base.ScriptureEditor;

namespace Paratext.DerivedTranslation
{
	public class MarkSelectionAsFinished : IScriptureEditorRightClickMenuItem
	{
		RightClickMenuItemContext context;
		readonly DerivedTranslationManager manager;

		public MarkSelectionAsFinished(DerivedTranslationManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// Setup must run before Text, Enabled or Execute, because all three read the context.
		/// </summary>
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
				// The selection counts as one verse unless its start reference comes before its
				// end verse.
				var oneVerse = !(context.Reference < context.Selection.EndVerseRef);
				return oneVerse
					? Localizer.Str("MarkSelectionAsFinished_2", "Mark Selected Verse As Finished")
					: Localizer.Str("MarkSelectionAsFinished_1", "Mark Selected Verses As Finished");
			}
		}

		public string Name
		{
			get { return "ContextMenuMarkAsFinished"; }
		}

		public Image Icon
		{
			get { return null; }
		}

		public bool Enabled
		{
			// Enabled only when the project's settings say a base translation exists.
			get { return context.ScriptureText.Settings.TranslationInfo.BaseTranslationExists; }
		}

		public bool Visible
		{
			get { return true; }
		}

		public void Execute(object o, System.EventArgs ev)
		{
			manager.MarkRangeAsFinished(context.Selection.VerseRef, context.Selection.EndVerseRef);
		}
	}
}
