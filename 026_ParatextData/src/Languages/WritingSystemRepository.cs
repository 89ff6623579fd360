using System;
using System.Collections.Generic;
using System.IO;
using SIL.WritingSystems;

namespace Paratext.Data.Languages
{
	/// <summary>
	/// The writing systems known on this computer: one language file ("TAG.ldml") each in a folder (by default the
	/// "WritingSystems" folder of the program's app data). Set changes the repository in memory; Save writes it.
	/// </summary>
	public static class WritingSystemRepository
	{
		private static readonly Dictionary<string, WritingSystemDefinition> writingSystems =
			new Dictionary<string, WritingSystemDefinition>(StringComparer.OrdinalIgnoreCase);
		private static string folder;

		/// <summary>Reads the writing systems of the folder (the default folder when null).</summary>
		public static void Initialize(string repositoryFolder = null)
		{
			folder = repositoryFolder ?? Path.Combine(ParatextInfo.AppDataFolder, "WritingSystems");
			Directory.CreateDirectory(folder);
			lock (writingSystems)
			{
				writingSystems.Clear();
				foreach (string path in Directory.GetFiles(folder, "*.ldml"))
				{
					WritingSystemDefinition writingSystem = WritingSystemDefinition.Load(path);
					writingSystems[writingSystem.Id] = writingSystem;
				}
			}
		}

		public static bool TryGet(string id, out WritingSystemDefinition writingSystem)
		{
			lock (writingSystems)
			{
				if (folder == null)
					Initialize();
				return writingSystems.TryGetValue(id ?? "", out writingSystem);
			}
		}

		public static void Set(WritingSystemDefinition writingSystem)
		{
			lock (writingSystems)
				writingSystems[writingSystem.Id] = writingSystem;
		}

		/// <summary>Writes every writing system to its language file.</summary>
		public static void Save()
		{
			lock (writingSystems)
			{
				if (folder == null)
					Initialize();
				foreach (WritingSystemDefinition writingSystem in writingSystems.Values)
					writingSystem.Save(Path.Combine(folder, writingSystem.Id + ".ldml"));
			}
		}
	}
}
