using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.Data.UI
{
	/// <summary>
	/// Lets the user choose another project whose translation priorities are to be copied into a project (like a
	/// project plan based on another project's plan).
	/// </summary>
	public class SelectTranslationPriorityForm : Form
	{
		/// <summary>The priorities of a project, as a list to copy from.</summary>
		public class PriorityList
		{
			internal PriorityList(ScrText source, TranslationPriorities priorities)
			{
				Source = source;
				Id = source.Guid.ToString();
				string file = Path.Combine(source.Directory, ProjectProgress.TranslationPriorities.FileName);
				Version = File.GetLastWriteTimeUtc(file).ToString("yyyy-MM-ddTHH:mm:ssZ");
				TranslationPriorities = priorities.AllPriorities;
			}

			internal ScrText Source { get; }
			/// <summary>The project the list comes from (its id).</summary>
			public string Id { get; }
			/// <summary>When the list was last changed.</summary>
			public string Version { get; }
			public IReadOnlyList<TranslationPriority> TranslationPriorities { get; }
			public override string ToString() => Source.Name;
		}

		private readonly ListBox lstLists = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

		public SelectTranslationPriorityForm(ScrText scrText)
		{
			Text = Localizer.Str("SelectTranslationPriorityForm_1", "Copy priorities from a project");
			Width = 360;
			Height = 320;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			var btnOk = new Button { Text = Localizer.Str("Button_OK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var btnCancel = new Button { Text = Localizer.Str("Button_Cancel", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(btnOk);
			buttons.Controls.Add(btnCancel);
			Controls.Add(lstLists);
			Controls.Add(buttons);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			lstLists.DoubleClick += (s, e) => { if (SelectedList != null) DialogResult = DialogResult.OK; };

			// Every other project that has priorities of its own.
			foreach (ScrText other in ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly))
			{
				if (other == scrText)
					continue;
				var priorities = TranslationPriorities.Get(other);
				if (priorities.AllPriorities.Count > 0)
					lstLists.Items.Add(new PriorityList(other, priorities));
			}
			if (lstLists.Items.Count > 0)
				lstLists.SelectedIndex = 0;
		}

		/// <summary>The chosen list (null when there is none).</summary>
		public PriorityList SelectedList => lstLists.SelectedItem as PriorityList;

		public string SelectedListName => SelectedList?.Source.Name;

		/// <summary>The versification of the chosen list's books and chapters.</summary>
		public ScrVers SelectedListVersification => SelectedList?.Source.Settings.Versification;
	}
}
