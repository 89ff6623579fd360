using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Base.StudyBible
{
	/// <summary>Edits the study Bible categories (\cat) of a project, one a line.</summary>
	public class EditStudyBibleCategoriesForm : Form
	{
		private readonly TextBox categoriesBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };

		public EditStudyBibleCategoriesForm(List<string> categories, int fontSize)
		{
			Text = Localizer.Str("EditStudyBibleCategoriesForm_1", "Edit Categories");
			categoriesBox.Font = new System.Drawing.Font(categoriesBox.Font.FontFamily, fontSize);
			categoriesBox.Lines = categories.ToArray();
			var ok = new Button { Text = Localizer.Str("EditStudyBibleCategoriesForm_2", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			var cancel = new Button { Text = Localizer.Str("EditStudyBibleCategoriesForm_3", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.Add(categoriesBox);
			Controls.Add(ok);
			Controls.Add(cancel);
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(300, 300);
		}

		/// <summary>A category is a name with no backslash (it goes inside \cat ...\cat*).</summary>
		public static bool IsValidCategory(string category)
		{
			return !string.IsNullOrWhiteSpace(category) && !category.Contains("\\");
		}

		/// <summary>The valid categories, as the project setting keeps them (one a line).</summary>
		public string Categories
		{
			get { return string.Join(Environment.NewLine, categoriesBox.Lines.Select(l => l.Trim()).Where(IsValidCategory)); }
		}
	}
}
