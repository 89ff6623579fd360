using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Paratext.Data.ProjectFileAccess
{
	/// <summary>How a project file changed.</summary>
	public enum FileChangeType
	{
		/// <summary>The contents of an existing file changed.</summary>
		Modify,
		/// <summary>A file was added or deleted.</summary>
		AddAndDelete
	}

	/// <summary>Called whenever a project file is written, added or deleted.</summary>
	public delegate void FileChangedHandler(ScrText scrText, string relFilePath, FileChangeType changeType);

	/// <summary>
	/// Access to the files of one project, by paths relative to the project folder.
	/// </summary>
	public class ProjectFileManager
	{
		/// <summary>Raised after any project file is written, added or deleted.</summary>
		public static event FileChangedHandler FileChanged;

		protected readonly ScrText scrText;
		private readonly string projectDirectory;

		/// <param name="scrText">the project</param>
		/// <param name="projectDirectory">the project folder; null for a project without files</param>
		public ProjectFileManager(ScrText scrText, string projectDirectory)
		{
			this.scrText = scrText;
			this.projectDirectory = projectDirectory;
		}

		public string ProjectDirectory
		{
			get { return projectDirectory; }
		}

		/// <summary>What the Digital Bible Library says of the project (a resource), read from its DBL metadata.</summary>
		public DBLResourceSettings DBLResourceSettings => new DBLResourceSettings(this);

		/// <summary>True when files of the project may be written (the folder can be written to).</summary>
		public virtual bool IsWritable
		{
			get
			{
				if (projectDirectory == null || !Directory.Exists(projectDirectory))
					return false;
				return (new DirectoryInfo(projectDirectory).Attributes & FileAttributes.ReadOnly) == 0;
			}
		}

		protected string FullPath(string relFilePath)
		{
			if (projectDirectory == null)
				throw new InvalidOperationException("Project has no folder");
			return Path.Combine(projectDirectory, relFilePath);
		}

		protected void OnFileChanged(string relFilePath, FileChangeType changeType)
		{
			FileChanged?.Invoke(scrText, relFilePath, changeType);
		}

		public virtual bool Exists(string relFilePath)
		{
			return projectDirectory != null && File.Exists(FullPath(relFilePath));
		}

		public virtual void Delete(string relFilePath)
		{
			string path = FullPath(relFilePath);
			if (!File.Exists(path))
				return;
			File.Delete(path);
			OnFileChanged(relFilePath, FileChangeType.AddAndDelete);
		}

		public virtual void DeleteDirectory(string relDirPath)
		{
			string path = FullPath(relDirPath);
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}

		public virtual void MoveFile(string relFilePath, string newRelPath)
		{
			File.Move(FullPath(relFilePath), FullPath(newRelPath));
			OnFileChanged(relFilePath, FileChangeType.AddAndDelete);
			OnFileChanged(newRelPath, FileChangeType.AddAndDelete);
		}

		/// <summary>Copies a file from outside the project into it.</summary>
		public virtual void CopyFile(string absSourceFilePath, string dstRelPath)
		{
			bool existed = Exists(dstRelPath);
			CreateParentFolder(dstRelPath);
			File.Copy(absSourceFilePath, FullPath(dstRelPath), true);
			OnFileChanged(dstRelPath, existed ? FileChangeType.Modify : FileChangeType.AddAndDelete);
		}

		/// <summary>Relative paths of the files matching the pattern in a folder of the project (the project folder when null).</summary>
		public virtual IEnumerable<string> ProjectFiles(string searchPattern, string relDirPath = null)
		{
			string dir = relDirPath == null ? projectDirectory : FullPath(relDirPath);
			if (dir == null || !Directory.Exists(dir))
				return Enumerable.Empty<string>();
			return Directory.GetFiles(dir, searchPattern).Select(f => relDirPath == null ? Path.GetFileName(f) : Path.Combine(relDirPath, Path.GetFileName(f)));
		}

		/// <summary>Relative paths of the folders matching the pattern in a folder of the project.</summary>
		public virtual IEnumerable<string> ProjectDirectories(string searchPattern, string relDirPath = null)
		{
			string dir = relDirPath == null ? projectDirectory : FullPath(relDirPath);
			if (dir == null || !Directory.Exists(dir))
				return Enumerable.Empty<string>();
			return Directory.GetDirectories(dir, searchPattern).Select(d => relDirPath == null ? Path.GetFileName(d) : Path.Combine(relDirPath, Path.GetFileName(d)));
		}

		/// <summary>
		/// Writes a file through a temporary file: writeFile writes the temporary file, validateFile (if given) checks it,
		/// then the old file is kept as a .bak and the new one takes its place.
		/// </summary>
		public virtual void WriteFileCreatingBackup(string relFilePath, Action<string> writeFile, Action<string> validateFile = null)
		{
			string path = FullPath(relFilePath);
			CreateParentFolder(relFilePath);
			string tempPath = path + ".tmp";
			writeFile(tempPath);
			validateFile?.Invoke(tempPath);
			bool existed = File.Exists(path);
			if (existed)
				File.Replace(tempPath, path, path + ".bak");
			else
				File.Move(tempPath, path);
			OnFileChanged(relFilePath, existed ? FileChangeType.Modify : FileChangeType.AddAndDelete);
		}

		public virtual TextReader OpenFileForRead(string relFilePath, Encoding encoding = null)
		{
			return new StreamReader(FullPath(relFilePath), encoding ?? Encoding.UTF8, true);
		}

		public virtual BinaryReader OpenFileForByteRead(string relFilePath)
		{
			return new BinaryReader(File.OpenRead(FullPath(relFilePath)));
		}

		public virtual XmlTextReader OpenFileForXmlRead(string relFilePath)
		{
			return new XmlTextReader(FullPath(relFilePath));
		}

		public virtual TextWriter OpenFileForWrite(string relFilePath, Encoding encoding = null)
		{
			bool existed = Exists(relFilePath);
			CreateParentFolder(relFilePath);
			var writer = new StreamWriter(FullPath(relFilePath), false, encoding ?? new UTF8Encoding(false));
			OnFileChanged(relFilePath, existed ? FileChangeType.Modify : FileChangeType.AddAndDelete);
			return writer;
		}

		public virtual BinaryWriter OpenFileForByteWrite(string relFilePath)
		{
			bool existed = Exists(relFilePath);
			CreateParentFolder(relFilePath);
			var writer = new BinaryWriter(File.Create(FullPath(relFilePath)));
			OnFileChanged(relFilePath, existed ? FileChangeType.Modify : FileChangeType.AddAndDelete);
			return writer;
		}

		public virtual void SetXml<T>(T obj, string relFilePath)
		{
			using (TextWriter writer = OpenFileForWrite(relFilePath))
				new XmlSerializer(typeof(T)).Serialize(writer, obj);
		}

		public virtual T GetXml<T>(string relFilePath)
		{
			if (!Exists(relFilePath))
				return default(T);
			using (TextReader reader = OpenFileForRead(relFilePath))
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}

		public virtual DateTime GetLastWriteTime(string relFilePath)
		{
			return File.GetLastWriteTime(FullPath(relFilePath));
		}

		public virtual void CreateDirIfNotExist(string relDirPath)
		{
			Directory.CreateDirectory(FullPath(relDirPath));
		}

		/// <summary>
		/// Makes sure a figure (picture) named in the text can be read and gives its full path: the project's
		/// "figures" folder is searched; null when the figure is not there.
		/// </summary>
		public virtual string MakeSureFigureIsAccessible(string fileName)
		{
			string relPath = Path.Combine("figures", Path.GetFileName(fileName));
			return Exists(relPath) ? FullPath(relPath) : null;
		}

		public string ReadAllText(string relFilePath)
		{
			using (TextReader reader = OpenFileForRead(relFilePath))
				return reader.ReadToEnd();
		}

		public string[] ReadAllLines(string relFilePath)
		{
			var lines = new List<string>();
			using (TextReader reader = OpenFileForRead(relFilePath))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
					lines.Add(line);
			}
			return lines.ToArray();
		}

		public byte[] ReadAllBytes(string relFilePath)
		{
			return File.ReadAllBytes(FullPath(relFilePath));
		}

		public void WriteAllText(string relFilePath, string text)
		{
			using (TextWriter writer = OpenFileForWrite(relFilePath))
				writer.Write(text);
		}

		public void WriteAllBytes(string relFilePath, byte[] contents)
		{
			using (BinaryWriter writer = OpenFileForByteWrite(relFilePath))
				writer.Write(contents);
		}

		private void CreateParentFolder(string relFilePath)
		{
			string folder = Path.GetDirectoryName(FullPath(relFilePath));
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
		}
	}
}
