using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>The study Bible categories (\cat) offered in the editor, one a line.</summary>
		public string Categories
		{
			get { return GetSetting("Categories"); }
			set { SetSetting("Categories", value ?? ""); }
		}

		public List<string> CategoriesList
		{
			get { return Categories.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToList(); }
		}
	}
}
