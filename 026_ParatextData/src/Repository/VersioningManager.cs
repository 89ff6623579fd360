using System.Collections.Generic;
using System.IO;

namespace Paratext.Data.Repository
{
	/// <summary>The histories of the projects: one VersionedText per project, its repository made on first use.</summary>
	public static class VersioningManager
	{
		private static readonly Dictionary<string, VersionedText> texts = new Dictionary<string, VersionedText>();

		/// <summary>Forgets the histories read so far (at start).</summary>
		public static void Initialize()
		{
			lock (texts)
				texts.Clear();
		}

		/// <summary>The history of the project; makes the project folder a repository (with a first commit) when it is
		/// not one yet.</summary>
		public static VersionedText Get(ScrText scrText)
		{
			lock (texts)
			{
				VersionedText text;
				if (texts.TryGetValue(scrText.Directory, out text) && text.ScrText == scrText)
					return text;
				EnsureHasGuid(scrText);
				text = new VersionedText(scrText);
				if (!Hg.Default.IsRepository(scrText.Directory))
				{
					Hg.Default.Init(scrText.Directory);
					text.Commit(NetLoc.Localizer.Str("Project history started"), true);
				}
				texts[scrText.Directory] = text;
				return text;
			}
		}

		/// <summary>True when the project has a history (its folder is a repository).</summary>
		public static bool IsTextVersioned(ScrText scrText)
		{
			return scrText.Directory != null && !scrText.IsResourceProject && Hg.Default.IsRepository(scrText.Directory);
		}

		/// <summary>Gives the project an id (in its settings) if it has none, so its repository can be told apart.</summary>
		public static void EnsureHasGuid(ScrText scrText)
		{
			if (scrText.Settings.Guid == null)
			{
				scrText.Settings.Guid = HexId.CreateNew();
				scrText.Save();
			}
		}

		public static void RemoveVersionedText(ScrText scrText)
		{
			lock (texts)
				texts.Remove(scrText.Directory);
		}
	}
}
