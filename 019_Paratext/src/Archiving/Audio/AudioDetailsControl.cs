using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Archiving;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Archiving.Audio
{
	/// <summary>
	/// The details step of publishing a project's audio recordings as a DBL audio entry: the folder of the chapter
	/// recordings (BOOK_CCC.mp3; their books are the entry's books) and, to update an existing audio entry, its DBL id.
	/// The entry's metadata is linked to the project's text entry when the project has one and the user is logged in.
	/// </summary>
	public class AudioDetailsControl : UserControl, DetailStep
	{
		private readonly ScrText scrText;
		private readonly DBLUser user;
		private readonly AudioProjectWorkspaceManager workspace;
		private readonly TextBox uiAudioFolder = new TextBox { Name = "uiAudioFolder", Dock = DockStyle.Fill };
		private readonly TextBox uiExistingEntry = new TextBox { Name = "uiExistingEntry", Dock = DockStyle.Fill };

		public AudioDetailsControl(ScrText scrText, DBLUser user)
		{
			this.scrText = scrText;
			this.user = user;
			workspace = new AudioProjectWorkspaceManager(scrText.Directory);
			// the folder of the recordings last published
			string lastFile = workspace.GetBundleFiles().FirstOrDefault();
			uiAudioFolder.Text = lastFile == null ? "" : Path.GetDirectoryName(lastFile);

			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2, Padding = new Padding(8) };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.Controls.Add(new Label { Text = Localizer.Str("AudioDetailsControl_1", "Folder of the chapter recordings (BOOK_001.mp3):"), AutoSize = true }, 0, 0);
			layout.Controls.Add(uiAudioFolder, 1, 0);
			var browse = new Button { Text = "...", AutoSize = true };
			browse.Click += (s, e) =>
			{
				using (var dialog = new FolderBrowserDialog { SelectedPath = uiAudioFolder.Text })
					if (dialog.ShowDialog(this) == DialogResult.OK)
						uiAudioFolder.Text = dialog.SelectedPath;
			};
			layout.Controls.Add(browse, 2, 0);
			layout.Controls.Add(new Label { Text = Localizer.Str("AudioDetailsControl_2", "DBL id of the audio entry to update (blank for a new entry):"), AutoSize = true }, 0, 1);
			layout.Controls.Add(uiExistingEntry, 1, 1);
			Controls.Add(layout);
		}

		/// <summary>Creator function for the wizard's details step</summary>
		public static Control CreateDetailsControl(ScrText scrText, DBLUser user) => new AudioDetailsControl(scrText, user);

		/// <summary>
		/// Stages the recordings of the folder and makes the entry's metadata (the one the project's workspace keeps
		/// from an earlier try, if any)
		/// </summary>
		public DetailStepResult GetResults()
		{
			string folder = uiAudioFolder.Text.Trim();
			if (!Directory.Exists(folder))
				throw new InvalidOperationException(Localizer.Str("Missing audio folder"));
			var books = new BookSet(AudioBundleCreator.GetAllAudioFilesWithBookChapterCodesInDirectory(folder)
				.Select(f => Path.GetFileName(f).Substring(0, 3)).Distinct());
			if (books.Count == 0)
				throw new InvalidOperationException(Localizer.Str("AudioDetailsControl_3", "The folder has no chapter recordings (BOOK_001.mp3)."));
			HexId existingEntry = uiExistingEntry.Text.Trim().Length > 0 ? HexId.FromStrSafe(uiExistingEntry.Text.Trim()) : null;
			if (uiExistingEntry.Text.Trim().Length > 0 && existingEntry == null)
				throw new InvalidOperationException(Localizer.Str("AudioDetailsControl_4", "Not a DBL id."));

			var bundle = new AudioBundleCreator(folder, books, scrText);
			workspace.SaveBundleFiles(bundle.StageManifestResourceFiles());
			return new DetailStepResult
			{
				BundleCreator = bundle,
				Metadata = new DBLDetailsServices().GetResultsMetadata(user != null ? scrText.Settings.DBLId : null, existingEntry,
					workspace.GetMetadata(), user, bundle, bundle.BooksToIncludeInSource),
				UpdatingExistingEntry = existingEntry != null,
				projectWorkspace = workspace
			};
		}
	}
}
