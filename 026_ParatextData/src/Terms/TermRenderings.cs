using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PtxUtils.UndoRedo;

namespace Paratext.Data.Terms
{
	/// <summary>
	/// The renderings of biblical terms in a project, kept in its TermRenderings.xml.
	/// </summary>
	public class TermRenderings
	{
		public const string FileName = "TermRenderings.xml";

		private static readonly Dictionary<ScrText, TermRenderings> loaded = new Dictionary<ScrText, TermRenderings>();
		private readonly Dictionary<string, TermRendering> renderings = new Dictionary<string, TermRendering>();

		private TermRenderings(ScrText scrText)
		{
			ScrText = scrText;
			Read();
		}

		/// <summary>Reads the renderings of the project again when they were loaded and have no unsaved changes (its files
		/// changed underneath).</summary>
		internal static void Reread(ScrText scrText)
		{
			lock (loaded)
				if (loaded.TryGetValue(scrText, out TermRenderings result) && !result.IsModified)
					result.Read();
		}

		private void Read()
		{
			if (!ScrText.FileManager.Exists(FileName))
			{
				SetTermRenderings(new TermRenderingsList());
				return;
			}
			using (TextReader reader = ScrText.FileManager.OpenFileForRead(FileName))
				SetTermRenderings(TermRenderingsList.Deserialize(reader));
		}

		public ScrText ScrText { get; }

		public WriteScope WriteScope => WriteScope.ProjectFile(ScrText, FileName);

		public UndoRedoStack UndoStack { get; } = new UndoRedoStack();

		/// <summary>True when renderings were changed under an update lock since they were loaded or saved.</summary>
		public bool IsModified { get; internal set; }

		/// <summary>
		/// Takes the lock for changing renderings (one updater at a time); when markModified is
		/// false the changes count only once the lock's MarkDataModified is called.
		/// </summary>
		public PersistedFileLock UpdateLock(bool markModified = true)
		{
			return new PersistedFileLock(this, markModified);
		}

		public IEnumerable<TermRendering> Renderings => renderings.Values;

		public bool SomeRenderingsPresent => renderings.Values.Any(r => r.HasRenderingsDefined);

		public static TermRenderings GetTermRenderings(ScrText scrText)
		{
			lock (loaded)
			{
				if (!loaded.TryGetValue(scrText, out TermRenderings result))
					loaded[scrText] = result = new TermRenderings(scrText);
				return result;
			}
		}

		/// <summary>The rendering of the term; an empty one is added for a term with none yet.</summary>
		public TermRendering GetRendering(string termId)
		{
			lock (renderings)
			{
				if (!renderings.TryGetValue(termId, out TermRendering rendering))
				{
					rendering = new TermRendering { Id = termId };
					renderings[termId] = rendering;
				}
				return rendering;
			}
		}

		/// <summary>Whether the term has rendering entries</summary>
		public bool HasRendering(string termId)
		{
			lock (renderings)
				return renderings.TryGetValue(termId, out TermRendering rendering) && rendering.HasRenderingsDefined;
		}

		/// <summary>Whether there is anything recorded for the term (entries, notes, denials...)</summary>
		public bool HasEntry(string termId)
		{
			lock (renderings)
				return renderings.ContainsKey(termId);
		}

		public void SetTermRenderings(TermRenderingsList list)
		{
			lock (renderings)
			{
				renderings.Clear();
				foreach (TermRendering rendering in list.Renderings)
					renderings[rendering.Id] = rendering;
			}
		}

		public void Save()
		{
			var list = new TermRenderingsList();
			lock (renderings)
			{
				// entries that hold nothing are not written
				list.Renderings.AddRange(renderings.Values.Where(r => r.HasRenderingsDefined || r.Guess || r.Denials.Count > 0 ||
					r.Changes.Count > 0 || !string.IsNullOrEmpty(r.Notes) || !string.IsNullOrEmpty(r.Glossary)).OrderBy(r => r.Id, StringComparer.Ordinal));
			}
			using (WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope, "Renderings", null, false))
			{
				ScrText.FileManager.WriteFileCreatingBackup(FileName, path =>
				{
					using (var writer = new StreamWriter(path))
						list.Serialize(writer);
				});
				IsModified = false;
				writeLock?.NotifyChange(); // none when the caller holds a lock over the file (it notifies on release)
			}
		}

		/// <summary>Drops the changes since the last save, reading the file again.</summary>
		public void CancelChanges()
		{
			lock (loaded)
				loaded.Remove(ScrText);
		}
	}

	/// <summary>The lock held while renderings are changed, see TermRenderings.UpdateLock</summary>
	public sealed class PersistedFileLock : IDisposable
	{
		private readonly TermRenderings owner;
		private bool disposed;

		internal PersistedFileLock(TermRenderings owner, bool markModified)
		{
			this.owner = owner;
			System.Threading.Monitor.Enter(owner);
			if (markModified)
				MarkDataModified();
		}

		public void MarkDataModified()
		{
			owner.IsModified = true;
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			System.Threading.Monitor.Exit(owner);
		}
	}

	/// <summary>The content of a TermRenderings.xml file</summary>
	[XmlRoot("TermRenderingsList")]
	public partial class TermRenderingsList
	{
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(TermRenderingsList));

		[XmlElement("TermRendering")]
		public List<TermRendering> Renderings { get; set; } = new List<TermRendering>();

		public static TermRenderingsList Deserialize(TextReader reader)
		{
			return (TermRenderingsList)serializer.Deserialize(reader);
		}

		public static TermRenderingsList Deserialize(byte[] xml)
		{
			using (var stream = new MemoryStream(xml))
				return (TermRenderingsList)serializer.Deserialize(stream);
		}

		/// <summary>Adds the renderings; one of a term already here replaces it only when asked.</summary>
		public void AddRange(IEnumerable<TermRendering> renderings, bool replaceExisting)
		{
			foreach (TermRendering rendering in renderings)
			{
				int index = Renderings.FindIndex(r => r.Id == rendering.Id);
				if (index < 0)
					Renderings.Add(rendering);
				else if (replaceExisting)
					Renderings[index] = rendering;
			}
		}

		public void Serialize(TextWriter writer)
		{
			serializer.Serialize(writer, this);
		}
	}
}
