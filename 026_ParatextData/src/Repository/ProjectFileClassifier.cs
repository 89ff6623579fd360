using System;
using System.IO;
using System.Text;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository.Mergers;

namespace Paratext.Data.Repository
{
	/// <summary>Kinds of files in a project folder.</summary>
	public enum ProjectFileType
	{
		Other,
		Book,
		SFM,
		Text,
		ProjectSettings,
		Notes,
		Style,
		StyleFile,
		Figure,
		FontFile,
		MapFile,
		ListOfChapterVerses,
		BiblicalTerms,
		Biblical_Terms_List,
		UserStats,
		ChangeList
	}

	/// <summary>Version of a project file (files of higher versions replace those of lower ones).</summary>
	public class FileVersion : IComparable<FileVersion>
	{
		public FileVersion(int number)
		{
			Number = number;
		}

		public int Number { get; }

		public int CompareTo(FileVersion other)
		{
			return Number.CompareTo(other.Number);
		}
	}

	public static class ProjectFileTypeExtensions
	{
		/// <summary>Name of the kind of file as shown to the user.</summary>
		public static string ToLocalizedString(this ProjectFileType type)
		{
			return NetLoc.Localizer.Str("ProjectFileType_" + type, type.ToString());
		}
	}

	/// <summary>
	/// A file of a project (path relative to the project folder), what kind it is, and (for merges) its contents and the
	/// merger that joins two changed copies of it.
	/// </summary>
	public class ProjectFileClassifier
	{
		private ProjectFileClassifier(string filePath, ScrText scrText, ProjectSettings settings)
		{
			FilePath = filePath.Replace('\\', '/');
			ScrText = scrText;
			Settings = settings;
			FileType = Classify(FilePath, settings);
			if (FileType == ProjectFileType.Book)
				BookNum = settings.GetBookNumberFromFilename(Path.GetFileName(FilePath));
		}

		/// <param name="relFilePath">path relative to the project folder</param>
		/// <param name="readData">true to read the file's contents from the project folder</param>
		public static ProjectFileClassifier Get(string relFilePath, ScrText scrText, bool readData = true)
		{
			var file = new ProjectFileClassifier(relFilePath, scrText, scrText.Settings);
			if (readData && scrText.FileManager.Exists(relFilePath))
				file.Data = scrText.FileManager.ReadAllBytes(relFilePath);
			return file;
		}

		/// <summary>The file of the project whose settings are given (for a project not yet opened).</summary>
		public static ProjectFileClassifier Get(string relFilePath, ProjectSettings settings, bool classifyOnly)
		{
			return new ProjectFileClassifier(relFilePath, null, settings);
		}

		/// <summary>The file of a book (bookNum 0 for another file) of a project given later (Settings).</summary>
		public static ProjectFileClassifier Get(string relFilePath, int bookNum, bool readData)
		{
			var file = new ProjectFileClassifier(relFilePath, null, null);
			if (bookNum > 0)
			{
				file.FileType = ProjectFileType.Book;
				file.BookNum = bookNum;
			}
			return file;
		}

		public string FilePath { get; }
		public ScrText ScrText { get; }
		/// <summary>Settings of the project the file is of (its folder, how it names its book files).</summary>
		public ProjectSettings Settings { get; set; }
		public ProjectFileType FileType { get; private set; }
		/// <summary>Number of the book of a book file (0 for other files).</summary>
		public int BookNum { get; private set; }
		/// <summary>When the file was last written.</summary>
		public DateTime ModificationDateTime { get; set; }

		/// <summary>Order of the file in lists: the settings file, the books in canon order, then by kind.</summary>
		public int Rank => FileType == ProjectFileType.ProjectSettings ? 0 : FileType == ProjectFileType.Book ? BookNum : 1000 + (int)FileType;

		/// <summary>True for files whose differences can be shown as text.</summary>
		public bool CanViewDifferences => FileType != ProjectFileType.Other && FileType != ProjectFileType.Figure &&
			FileType != ProjectFileType.FontFile && FileType != ProjectFileType.MapFile && FileType != ProjectFileType.UserStats;

		/// <summary>Version of the file where it has one: the data version a settings file needs; else null.</summary>
		public FileVersion FileVersion
		{
			get
			{
				if (FileType != ProjectFileType.ProjectSettings || Data == null)
					return null;
				int version;
				string value = System.Xml.Linq.XDocument.Parse(Text).Root?.Element(Setting.MinParatextDataVersion.ToString())?.Value;
				return int.TryParse(value, out version) ? new FileVersion(version) : null;
			}
		}

		/// <summary>Path of the file in the folder of the project of Settings (a book file named as that project names it).</summary>
		private string ProjectFilePath => BookNum > 0 && Settings != null ? Settings.BookFileName(BookNum) : FilePath;

		/// <summary>Reads the file (contents and time written) from the folder of the project of Settings, if it is there.</summary>
		public void Read()
		{
			string folder = Settings?.ScrText?.Directory;
			if (folder == null || !File.Exists(Path.Combine(folder, ProjectFilePath)))
				return;
			Data = File.ReadAllBytes(Path.Combine(folder, ProjectFilePath));
			ModificationDateTime = File.GetLastWriteTime(Path.Combine(folder, ProjectFilePath));
		}

		/// <summary>Writes the contents (Data) as the file in the folder of the project of Settings.</summary>
		public void Write()
		{
			Settings.ScrText.FileManager.WriteAllBytes(ProjectFilePath, Data ?? new byte[0]);
			ModificationDateTime = File.GetLastWriteTime(Path.Combine(Settings.ScrText.Directory, ProjectFilePath));
		}

		/// <summary>Writes the contents of the source file as this file of the project of Settings (under the source's
		/// path when keepOriginalFilePath); a project not yet on disk is saved first.</summary>
		public void CopyFile(ProjectFileClassifier source, bool keepOriginalFilePath)
		{
			ScrText project = Settings.ScrText;
			if (project.Directory == null)
				project.Save();
			project.FileManager.WriteAllBytes(keepOriginalFilePath ? source.FilePath : ProjectFilePath, source.Data);
			Data = source.Data;
		}

		/// <summary>Name of the file as shown to the user.</summary>
		public string FileTitle => BookNum > 0 ? SIL.Scripture.Canon.BookNumberToId(BookNum) : Path.GetFileName(FilePath);

		/// <summary>False for files that are not part of the project (the repository's own, backups, temporary files).</summary>
		public bool IsProjectFile => !FilePath.StartsWith(".hg", StringComparison.Ordinal) && !FilePath.EndsWith("~", StringComparison.Ordinal) &&
			!FilePath.EndsWith(".bak", StringComparison.OrdinalIgnoreCase) && !FilePath.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase);

		/// <summary>True for files of an older project format (left behind by an upgrade).</summary>
		public bool IsLegacyFile => FilePath.EndsWith(".ssf", StringComparison.OrdinalIgnoreCase) ||
			Path.GetFileName(FilePath).StartsWith("Comments_", StringComparison.OrdinalIgnoreCase);

		/// <summary>True for files whose contents are not text (pictures, fonts, compiled encoding maps, archives).</summary>
		public bool IsBinaryFile => FileType == ProjectFileType.Figure || FileType == ProjectFileType.FontFile ||
			Array.IndexOf(new[] { ".tec", ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".zip", ".pdf", ".dll", ".exe" },
				Path.GetExtension(FilePath).ToLowerInvariant()) >= 0;

		/// <summary>Contents of the file.</summary>
		public byte[] Data { get; set; }

		/// <summary>Contents of the file as text (UTF-8).</summary>
		public string Text
		{
			get { return Data == null ? "" : new UTF8Encoding(false).GetString(Data); }
			set { Data = new UTF8Encoding(false).GetBytes(value ?? ""); }
		}

		/// <summary>The merger of two changed copies of the file.</summary>
		public IProjectFileMerger GetMerger()
		{
			return FileType == ProjectFileType.Notes ? (IProjectFileMerger)new NotesFileMerger() : new TextFileMerger();
		}

		private static ProjectFileType Classify(string path, ProjectSettings settings)
		{
			string name = Path.GetFileName(path);
			string ext = Path.GetExtension(name).ToLowerInvariant();
			if (path.StartsWith("figures/", StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.Figure;
			if (name.Equals(ProjectSettings.SettingsFileName, StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.ProjectSettings;
			if (settings != null && !path.Contains("/") && settings.GetBookNumberFromFilename(name) > 0)
				return ProjectFileType.Book;
			if (name.StartsWith("Notes_", StringComparison.OrdinalIgnoreCase) && ext == ".xml")
				return ProjectFileType.Notes;
			if (name.Equals("custom.sty", StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.Style;
			if (name.Equals("ProjectBiblicalTerms.xml", StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.Biblical_Terms_List;
			if (name.StartsWith("BiblicalTerms", StringComparison.OrdinalIgnoreCase) || name.Equals("TermRenderings.xml", StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.BiblicalTerms;
			if (name.StartsWith("UserStats", StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.UserStats;
			if (name.Equals("ChangeList.xml", StringComparison.OrdinalIgnoreCase))
				return ProjectFileType.ChangeList;
			switch (ext)
			{
				case ".sty": return ProjectFileType.StyleFile;
				case ".sfm": case ".usfm": return ProjectFileType.SFM;
				case ".txt": return ProjectFileType.Text;
				case ".ttf": case ".otf": case ".woff": return ProjectFileType.FontFile;
				case ".map": case ".tec": return ProjectFileType.MapFile;
				case ".vrs": return ProjectFileType.ListOfChapterVerses;
				default: return ProjectFileType.Other;
			}
		}

		public override string ToString()
		{
			return FilePath;
		}
	}
}
