using System;
using System.IO;
using System.Xml.Serialization;

namespace Paratext.Data
{
	/// <summary>
	/// A file kept in a project's folder: one instance per project and relative path (see FromCache); subclasses
	/// read and write it as XML. Changes are made under UpdateLock, as for settings files.
	/// </summary>
	public abstract class PersistedProjectFile : PersistedParatextFile
	{
		protected readonly ScrText scrText;
		protected readonly string relPath;

		protected PersistedProjectFile(ScrText scrText, string relPath) : base(relPath)
		{
			this.scrText = scrText;
			this.relPath = relPath;
		}

		/// <summary>The one instance for the project's relative path, made by create the first time it is asked for.</summary>
		protected static T FromCache<T>(ScrText scrText, string relPath, Func<string, T> create) where T : PersistedProjectFile
		{
			return FromCache(Path.Combine(scrText.Directory, relPath), key => create(relPath));
		}

		/// <summary>Writes the file now.</summary>
		public void Save()
		{
			using (UpdateLock(true)) { }
		}

		/// <summary>The file's contents, or null when it does not exist.</summary>
		protected T ReadFile<T>() where T : class
		{
			if (!scrText.FileManager.Exists(relPath))
				return null;
			using (TextReader reader = scrText.FileManager.OpenFileForRead(relPath))
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}

		protected void SaveFile<T>(T contents)
		{
			scrText.FileManager.CreateDirIfNotExist(Path.GetDirectoryName(relPath));
			using (TextWriter writer = scrText.FileManager.OpenFileForWrite(relPath))
				new XmlSerializer(typeof(T)).Serialize(writer, contents);
		}
	}
}
