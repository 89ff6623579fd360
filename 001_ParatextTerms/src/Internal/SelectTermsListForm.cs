using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Chooses the biblical terms list a terms window shows: a standard list shipped with the program, the
	/// project list of any project that has one, or the user's own list. Also exports lists to a file.
	/// </summary>
	public sealed class SelectTermsListForm : Form
	{
		private readonly ListBox lists = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		private readonly ScrText scrText;

		/// <summary>
		/// Offers the standard lists, the project lists and the user's own list (each when asked) and the current one.
		/// </summary>
		internal SelectTermsListForm(ScrText scrText, BiblicalTermsInfo current, bool showStandardLists = true,
			bool showProjectLists = true, bool showMyList = false)
		{
			this.scrText = scrText;
			Text = Localizer.Str("SelectTermsListForm_1", "Select Biblical Terms List");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 260);
			MinimizeBox = MaximizeBox = false;

			var choices = new List<BiblicalTermsInfo>();
			foreach (BiblicalTermsListType type in showStandardLists ? new[] { BiblicalTermsListType.Major, BiblicalTermsListType.All,
				BiblicalTermsListType.Pt, BiblicalTermsListType.Pt6 } : new BiblicalTermsListType[0])
			{
				var info = new BiblicalTermsInfo(type);
				if (File.Exists(info.FullPath))
					choices.Add(info);
			}
			foreach (ScrText project in ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly))
			{
				if (showProjectLists && (project == scrText || BiblicalTerms.ListExists(project)))
					choices.Add(BiblicalTerms.GetProjectBiblicalTerms(project).Info);
			}
			if (showMyList)
				choices.Add(BiblicalTerms.GetMyBiblicalTerms().Info);
			if (current != null && !choices.Contains(current))
				choices.Add(current);
			lists.DisplayMember = nameof(BiblicalTermsInfo.Display);
			lists.Items.AddRange(choices.ToArray());
			lists.SelectedItem = current;
			lists.DoubleClick += (s, e) => { if (lists.SelectedItem != null) DialogResult = DialogResult.OK; };

			var ok = new Button { Text = Localizer.Str("SelectTermsListForm_2", "OK"), DialogResult = DialogResult.OK };
			var cancel = new Button { Text = Localizer.Str("SelectTermsListForm_3", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(lists);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The list chosen (null if none)</summary>
		public BiblicalTermsInfo SelectedList => lists.SelectedItem as BiblicalTermsInfo;

		/// <summary>
		/// Lets the user choose a terms list for the project; null when cancelled or when the current list was kept.
		/// </summary>
		public static BiblicalTermsInfo SelectTermsList(ScrText scrText, BiblicalTermsInfo current)
		{
			using (var form = new SelectTermsListForm(scrText, current))
			{
				if (form.ShowDialog() != DialogResult.OK || form.SelectedList == null || form.SelectedList.Equals(current))
					return null;
				return form.SelectedList;
			}
		}

		/// <summary>
		/// Adds the terms of a list file (asked for when none is given) that the project's own list lacks to that
		/// list, and saves it.
		/// </summary>
		public void ImportBiblicalTermsList(string filePath)
		{
			if (filePath == null)
			{
				using (var dialog = new OpenFileDialogAdapter())
				{
					dialog.Filter = Localizer.Str("SelectTermsListForm_4", "Biblical terms lists") + " (*.xml)|*.xml";
					if (dialog.ShowDialog(this) != DialogResult.OK)
						return;
					filePath = dialog.FileName;
				}
			}
			BiblicalTerms imported;
			try
			{
				using (var reader = new StreamReader(filePath))
					imported = (BiblicalTerms)new XmlSerializer(typeof(BiblicalTerms)).Deserialize(reader);
			}
			catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
			{
				Alert.Show(string.Format(Localizer.Str("SelectTermsListForm_8", "{0} is not a biblical terms list:"), filePath) +
					Environment.NewLine + e.Message, Localizer.Str("SelectTermsListForm_9", "Import Biblical Terms List"), AlertLevel.Error);
				return;
			}
			BiblicalTerms projectList = BiblicalTerms.GetProjectBiblicalTerms(scrText);
			projectList.MergeWith(imported);
			projectList.Save();
		}

		/// <summary>Asks for the file to export to; null when cancelled.</summary>
		public static string GetExportFile(IWin32Window owner, SaveFileDialogAdapter saveFileDialog)
		{
			saveFileDialog.Filter = Localizer.Str("SelectTermsListForm_4", "Biblical terms lists") + " (*.xml)|*.xml";
			saveFileDialog.DefaultExt = "xml";
			return saveFileDialog.ShowDialog(owner) == DialogResult.OK ? saveFileDialog.FileName : null;
		}

		/// <summary>Runs the save and tells the user whether it worked.</summary>
		public static void SaveWithMessage(IWin32Window owner, string filePath, Action save)
		{
			try
			{
				save();
				Alert.Show(string.Format(Localizer.Str("SelectTermsListForm_5", "The biblical terms list was saved to {0}."), filePath),
					Localizer.Str("SelectTermsListForm_6", "Export Biblical Terms List"));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Alert.Show(string.Format(Localizer.Str("SelectTermsListForm_7", "The biblical terms list could not be saved to {0}:"), filePath) +
					Environment.NewLine + e.Message, Localizer.Str("SelectTermsListForm_6", "Export Biblical Terms List"), AlertLevel.Error);
			}
		}

		/// <summary>Exports a copy of a whole terms list to a file the user chooses.</summary>
		public static void CopyBiblicalTermsList(BiblicalTermsInfo info, IWin32Window owner, SaveFileDialogAdapter saveFileDialog)
		{
			string exportFilePath = GetExportFile(owner, saveFileDialog);
			if (exportFilePath == null)
				return;
			SaveWithMessage(owner, exportFilePath, () => File.Copy(info.FullPath, exportFilePath, true));
		}
	}
}
