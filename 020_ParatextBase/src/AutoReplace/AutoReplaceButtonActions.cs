/*
 * Keeps one "show invisible characters" flag in step across a checkable split toolbar button, an
 * optional menu item and an optional annotation source. Button clicks, menu clicks and the
 * Ctrl+Shift+Space shortcut coming from the base class all go through the ShowInvisibleCharacters
 * setter, which updates every control. AllowInvisibleCharacters gates the flag: while it is false,
 * the flag cannot be turned on and the controls show unchecked. The remembered flag is kept, so
 * the check returns when invisible characters are allowed again.
 */
using System;
using System.Windows.Forms;

namespace Paratext.Base.AutoReplace
{
	/// ------------------------------------------------------------------------------------
	public class AutoReplaceButtonActions : AutoReplaceButtonActionsBase
	{
		/// <summary>
		/// Raised with the new value after a real change to ShowInvisibleCharacters;
		/// AllowInvisibleCharacters changes never raise it.
		/// </summary>
		public event Action<bool> ShowInvisibleCharactersChanged;

		private readonly ToolStripMenuItem menuItem;
		private readonly AutoReplaceAnnotationSource annotationSource;

		/// ------------------------------------------------------------------------------------
		public AutoReplaceButtonActions(
			ToolStripSplitButtonCheckable toolbarButton, ToolStripMenuItem menuItem,
			AutoReplaceAnnotationSource annotationSource, bool settingsOrToolDialog, bool itemsDisabled = false)
			: base(toolbarButton, settingsOrToolDialog, itemsDisabled)
		{
			// Clicking the button part, not the drop-down arrow, feeds the button's Checked state
			// into ShowInvisibleCharacters.
			toolbarButton.ButtonClick += toolbarButton_ButtonClick;
			this.annotationSource = annotationSource;
			this.menuItem = menuItem;

			if (menuItem != null)
			{
				// CheckOnClick makes the item toggle its own Checked before Click fires, so
				// menuItem_Click reads the new state.
				menuItem.CheckOnClick = true;
				menuItem.Click += menuItem_Click;
			}
		}

		/// ------------------------------------------------------------------------------------
		private bool invisibleCharactersShowing;
		public bool ShowInvisibleCharacters
		{
			get { return invisibleCharactersShowing; }
			set
			{
				// Setting the current value does nothing, so the event fires only on real changes.
				if (value == invisibleCharactersShowing)
					return;

				// Turning the flag on is refused silently while not allowed; turning it off always
				// goes through.
				if (value && !AllowInvisibleCharacters)
					return;

				toolbarButton.Checked = value;

				if (menuItem != null)
					menuItem.Checked = value;

				if (annotationSource != null)
					annotationSource.Enabled = value;

				// The field is set before the event is raised, so handlers that read the getter
				// see the new value.
				invisibleCharactersShowing = value;
				ShowInvisibleCharactersChanged?.Invoke(value);
			}
		}

		/// ------------------------------------------------------------------------------------
		public override bool AllowInvisibleCharacters
		{
			get
			{
				return invisibleCharactersAllowed;
			}
			set
			{
				// The base ignores unchanged values and handles button visibility or enabling, but
				// this override still reapplies the check state every time.
				base.AllowInvisibleCharacters = value;

				// Example: showing is true and allowed becomes false, so checkIt is false and the
				// controls uncheck, but invisibleCharactersShowing stays true; allowing again
				// gives checkIt true and restores the checks.
				var checkIt = value && invisibleCharactersShowing;

				toolbarButton.Checked = checkIt;

				if (menuItem != null)
				{
					menuItem.Enabled = invisibleCharactersAllowed;
					menuItem.Checked = checkIt;
				}

				if (annotationSource != null)
					annotationSource.Enabled = checkIt;
			}
		}

		/// ------------------------------------------------------------------------------------
		protected override void OnShortCutKeyPressed()
		{
			// The shortcut toggles the flag; while not allowed, only the off direction takes
			// effect.
			ShowInvisibleCharacters = !ShowInvisibleCharacters;
		}

		/// ------------------------------------------------------------------------------------
		private void toolbarButton_ButtonClick(object sender, EventArgs e)
		{
			ShowInvisibleCharacters = toolbarButton.Checked;
		}

		/// ------------------------------------------------------------------------------------
		private void menuItem_Click(object sender, EventArgs e)
		{
			ShowInvisibleCharacters = menuItem.Checked;
		}
	}
}
