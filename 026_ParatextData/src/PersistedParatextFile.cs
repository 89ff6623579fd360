using System;
using System.Collections.Generic;
using System.IO;

namespace Paratext.Data
{
	/// <summary>
	/// A file kept under the settings directory (ScrTextCollection.SettingsDirectory), shared by all projects. One
	/// instance is kept per relative path (see FromCache); subclasses read and write the file. Changes are made under
	/// UpdateLock and written when the outermost lock ends.
	/// </summary>
	public abstract class PersistedParatextFile
	{
		private static readonly Dictionary<string, PersistedParatextFile> cache =
			new Dictionary<string, PersistedParatextFile>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Full path of the file (null when there is no settings directory).</summary>
		protected readonly string fileFullPath;

		/// <summary>Scope of the file's changes; null when the file can't be written (no settings directory).</summary>
		protected readonly WriteScope writeScope;

		private readonly object sync = new object();
		private int updateDepth;
		private bool modified;

		protected PersistedParatextFile(string relativePath)
		{
			string settingsDir = ScrTextCollection.SettingsDirectory;
			if (settingsDir == null)
				return;
			fileFullPath = Path.Combine(settingsDir, relativePath);
			// settings files are shared by all projects
			writeScope = WriteScope.AllProjects();
		}

		/// <summary>The one instance for the relative path, made by create the first time it is asked for.</summary>
		protected static T FromCache<T>(string relativePath, Func<string, T> create) where T : PersistedParatextFile
		{
			lock (cache)
			{
				if (!cache.TryGetValue(relativePath, out PersistedParatextFile file))
					cache[relativePath] = file = create(relativePath);
				return (T)file;
			}
		}

		/// <summary>The object saved (XML-serialized) in the file; null when the file is missing or can't be read.</summary>
		public static T ReadXmlFile<T>(string fullPath) where T : class
		{
			try
			{
				return PtxUtils.Memento.GetXml<T>(fullPath);
			}
			catch (Exception e) when (e is InvalidOperationException || e is IOException)
			{
				System.Diagnostics.Trace.TraceWarning("Could not read " + fullPath + ": " + e.Message);
				return null;
			}
		}

		protected abstract void ReadFromDisk();

		protected abstract void WriteToDisk();

		/// <summary>Reads the file again.</summary>
		public void Reload()
		{
			lock (sync)
				ReadFromDisk();
		}

		/// <summary>
		/// Starts a change (one updater at a time); when markModified is set, the file is written when the outermost
		/// of nested locks is disposed.
		/// </summary>
		public IDisposable UpdateLock(bool markModified = true)
		{
			return new Update(this, markModified);
		}

		private sealed class Update : IDisposable
		{
			private readonly PersistedParatextFile owner;
			private bool disposed;

			public Update(PersistedParatextFile owner, bool markModified)
			{
				this.owner = owner;
				System.Threading.Monitor.Enter(owner.sync);
				owner.updateDepth++;
				owner.modified |= markModified;
			}

			public void Dispose()
			{
				if (disposed)
					return;
				disposed = true;
				try
				{
					if (--owner.updateDepth == 0 && owner.modified)
					{
						owner.modified = false;
						owner.WriteToDisk();
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(owner.sync);
				}
			}
		}
	}
}
