/*
 * Shows a grid of localization keys with their English text and current translation, where only
 * the translation column can be edited. On OK it writes the translations into the localizer's
 * loaded language and saves that language to disk, as the language's .xlf file when one exists and
 * otherwise as an .xml file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NetLoc
{
	/// <summary>
	/// Lets a translator edit, in place, the current language's text of the given keys (those of one window),
	/// then saves the language file and applies the change.
	/// </summary>
	public class LocDataEditorForm : Form
	{
		private readonly ParatextLocalizer localizer;
		private readonly List<LocKey> keys;
		private readonly DataGridView grid;

		public LocDataEditorForm(ParatextLocalizer localizer, List<LocKey> keys)
		{
			this.localizer = localizer;
			// Keys repeated by path are kept once, the first one winning, so each path has one
			// grid row and Save's row index i matches keys[i].
			this.keys = keys.GroupBy(k => k.Path).Select(g => g.First()).ToList();
			Text = "Localization: " + localizer.LanguageIdToFullName(localizer.LanguageId);
			Width = 800;
			Height = 500;
			StartPosition = FormStartPosition.CenterParent;

			grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
			};
			grid.Columns.Add("key", "Key");
			grid.Columns.Add("english", "English");
			grid.Columns.Add("translation", "Translation");
			grid.Columns[0].ReadOnly = true;
			grid.Columns[1].ReadOnly = true;
			foreach (var key in this.keys)
				grid.Rows.Add(key.Path, key.DefaultValue, localizer.LocLanguage?[key.Path] ?? "");

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var ok = new Button { Text = "OK" };
			ok.Click += (sender, e) =>
			{
				// Commits a cell still being edited so that Save reads its value.
				grid.EndEdit();
				Save();
				// Setting DialogResult closes the modal form; Cancel closes it without saving.
				DialogResult = DialogResult.OK;
			};
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(grid);
			Controls.Add(buttons);
		}

		/// <summary>Writes the edited texts into the language file (keeping its format) and reloads the language.</summary>
		private void Save()
		{
			var language = localizer.LocLanguage;
			if (language == null)
				return;
			for (int i = 0; i < keys.Count; i++)
			{
				// A cell left empty reads as an empty string.
				string translation = grid.Rows[i].Cells[2].Value as string ?? "";
				// An empty translation is written only if the key already had text, which clears
				// that text; empty rows for keys never translated add nothing.
				if (translation.Length > 0 || language[keys[i].Path] != null)
					language[keys[i].Path] = translation;
			}
			string languageId = localizer.LanguageId;
			string xliffPath = Path.Combine(localizer.LocDataPath, languageId + ".xlf");
			if (File.Exists(xliffPath))
			{
				var allKeys = XLiffFileUtils.ReadXLiffAsLocKeys(xliffPath);
				// The shown keys are added to those read from the file, so the saved file also
				// covers them.
				allKeys.AddRange(keys);
				XLiffFileUtils.SaveXLiffFile(xliffPath, language, allKeys, Application.ProductName, Application.ProductVersion);
			}
			else
				language.Save(Path.Combine(localizer.LocDataPath, languageId + ".xml"));
			localizer.LanguageId = languageId;
		}
	}
}
