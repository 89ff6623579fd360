using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;

namespace Paratext.Base.CommonForms
{
	/// <summary>
	/// Lets the user choose one or more of the given projects (optionally narrowed to one kind of project).
	/// </summary>
	public class SelectScrTextsForm : Form, ISelectedScrTexts
	{
		private readonly List<ScrText> scrTexts;
		private readonly ListView lstProjects = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
		private readonly ComboBox cmbFilter = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly List<ScrText> initialSelections;

		/// <param name="caption">title of the dialog (null for the standard one)</param>
		/// <param name="allowBiblical">true to offer the source language texts too</param>
		/// <param name="allowStudyBible">true to offer study Bible additions projects too</param>
		public SelectScrTextsForm(string caption, IEnumerable<ScrText> scrTexts, List<ScrText> initialSelections = null,
			bool allowBiblical = true, bool allowStudyBible = true)
		{
			this.scrTexts = scrTexts.Where(s => (allowBiblical || !s.IsSourceLanguageText) &&
				(allowStudyBible || !s.Settings.IsStudyBibleAdditions)).OrderBy(s => s.Name).ToList();
			this.initialSelections = initialSelections ?? new List<ScrText>();
			Text = caption ?? Localizer.Str("SelectScrTextsForm_1", "Select Projects");
			lstProjects.Columns.Add(Localizer.Str("SelectScrTextsForm_2", "Type"), 100);
			lstProjects.Columns.Add(Localizer.Str("SelectScrTextsForm_3", "Name"), 100);
			lstProjects.Columns.Add(Localizer.Str("SelectScrTextsForm_4", "Full name"), 220);
			var btnOk = new Button { Text = Localizer.Str("SelectScrTextsForm_5", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var btnCancel = new Button { Text = Localizer.Str("SelectScrTextsForm_6", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(btnOk);
			buttons.Controls.Add(btnCancel);
			Controls.Add(lstProjects);
			Controls.Add(cmbFilter);
			Controls.Add(buttons);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Width = 480;
			Height = 400;
			cmbFilter.Items.Add(Localizer.Str("SelectScrTextsForm_7", "All projects"));
			cmbFilter.Items.AddRange(this.scrTexts.Select(GetProjectType).Distinct().ToArray<object>());
			cmbFilter.SelectedIndexChanged += (s, e) => FillList();
			cmbFilter.SelectedIndex = 0;
			FormClosing += (s, e) => Selections = lstProjects.SelectedItems.Cast<ListViewItem>().Select(i => (ScrText)i.Tag).ToList();
			FormClosed += (s, e) =>
			{
				if (DialogResult == DialogResult.OK && OpenWindows != null && Selections.Count > 0)
					OpenWindows(Selections.Select(scr => new ItemToOpen { Project = scr }).ToList(), OpenAsType.Default, false);
			};
		}

		/// <summary>When set, the chosen projects are opened with it as the dialog closes with OK</summary>
		public Action<List<ItemToOpen>, OpenAsType, bool> OpenWindows { get; set; }

		/// <summary>True to let the user choose more than one project.</summary>
		public bool AllowMultipleSelections
		{
			get { return lstProjects.MultiSelect; }
			set { lstProjects.MultiSelect = value; }
		}

		/// <summary>True to show the choice of the kind of project to list.</summary>
		public bool DisplayProjectFilters
		{
			get { return cmbFilter.Visible; }
			set { cmbFilter.Visible = value; }
		}

		/// <summary>The projects chosen (when the dialog was closed).</summary>
		public List<ScrText> Selections { get; private set; } = new List<ScrText>();

		public List<string> SelectionNames => Selections.Select(s => s.Name).ToList();

		/// <summary>The kind of the project, as shown to the user.</summary>
		public static string GetProjectType(ScrText scrText)
		{
			return scrText.Settings.TranslationInfo.Type.LocalizedString();
		}

		/// <summary>The full name of the project without the language name some names end with in parentheses.</summary>
		public static string ProjNameWithoutLanguageName(ScrText scrText)
		{
			string language = scrText.LanguageName;
			string fullName = scrText.FullName ?? "";
			return string.IsNullOrEmpty(language) ? fullName : Regex.Replace(fullName, @"\s*\(" + Regex.Escape(language) + @"\)\s*$", "");
		}

		private void FillList()
		{
			string type = cmbFilter.SelectedIndex > 0 ? (string)cmbFilter.SelectedItem : null;
			lstProjects.BeginUpdate();
			lstProjects.Items.Clear();
			foreach (ScrText scrText in scrTexts.Where(s => type == null || GetProjectType(s) == type))
			{
				var item = new ListViewItem(new[] { GetProjectType(scrText), scrText.Name, ProjNameWithoutLanguageName(scrText) }) { Tag = scrText };
				lstProjects.Items.Add(item);
				item.Selected = initialSelections.Contains(scrText);
			}
			lstProjects.EndUpdate();
		}
	}
}
