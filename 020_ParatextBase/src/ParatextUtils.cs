using System;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using System.Windows.Forms;

namespace Paratext.Base
{
	/// <summary>
	/// Helpers of the program's windows.
	/// </summary>
	public static class ParatextUtils
	{
		/// <summary>Runs the action with the control's layout suspended, laying it out once afterwards</summary>
		public static void PerformWhileLayoutSuspended(Control control, Action action)
		{
			control.SuspendLayout();
			try
			{
				action();
			}
			finally
			{
				control.ResumeLayout(true);
			}
		}

		/// <summary>
		/// Fills the combo with the projects (the ScrTexts themselves) of the kinds given that the filter (null: all)
		/// lets through, and selects the given project; when it is not among them and selectFirst is set, the first.
		/// </summary>
		public static void FillProjectCombo(ComboBox combo, ScrText selected, bool selectFirst, IncludeProjects includeProjects,
			Predicate<ScrText> filter)
		{
			combo.Items.Clear();
			combo.Items.AddRange(ScrTextCollection.ScrTexts(includeProjects).Where(s => filter == null || filter(s)).ToArray<object>());
			if (selected != null && combo.Items.Contains(selected))
				combo.SelectedItem = selected;
			else if (selectFirst && combo.Items.Count > 0)
				combo.SelectedIndex = 0;
		}

		/// <summary>Why the short name can not name a project (null when it can).</summary>
		public static string ValidateShortName(string shortName)
		{
			if (shortName == null || !Regex.IsMatch(shortName, @"^[A-Za-z0-9_\-]+$"))
				return Localizer.Str("ProjectPropertiesForm_2", "The short name must be letters, digits, '_' or '-'.");
			return null;
		}

		/// <summary>Puts the text on the clipboard in the given format (nothing for empty text, which the clipboard refuses)</summary>
		public static void CopyToClipboard(string text, TextDataFormat format)
		{
			if (!string.IsNullOrEmpty(text))
				Clipboard.SetText(text, format);
		}
	}
}
