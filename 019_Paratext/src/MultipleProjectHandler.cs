using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Data;

namespace Paratext
{
	/// <summary>
	/// A command chosen with Shift held runs on several projects: the user picks them.
	/// </summary>
	static class MultipleProjectHandler
	{
		/// <summary>True when the command was chosen with Shift held</summary>
		public static bool IsMultipleProjectOperation => (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

		/// <summary>The projects the user picks (null when cancelled)</summary>
		/// <param name="initialProject">the project first selected (may be null)</param>
		/// <param name="filter">which editable projects are offered (all when null)</param>
		public static List<ScrText> Projects(ScrText initialProject, Func<ScrText, bool> filter = null)
		{
			IEnumerable<ScrText> projects = ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly)
				.Where(scr => scr.Permissions.HaveRoleNotObserver)
				.Where(filter ?? (scr => true));
			var initial = initialProject != null ? new List<ScrText> { initialProject } : null;
			using (var form = new SelectScrTextsForm(Localizer.Str("Choose projects"), projects, initial, false, false))
			{
				form.AllowMultipleSelections = true;
				if (form.ShowDialog() != DialogResult.OK || form.Selections.Count == 0)
					return null;
				return form.Selections;
			}
		}
	}
}
