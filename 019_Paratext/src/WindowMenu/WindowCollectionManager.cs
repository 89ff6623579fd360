using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PtxUtils;

namespace Paratext.WindowMenu
{
	/// <summary>
	/// The user's saved layouts ("My saved layouts"), one file per layout in the given folder (the projects
	/// folder's _WindowCollections): *.ptwc2, named by a hash of the layout name, which is kept inside the
	/// memento. Layouts saved in the older form (IsLegacy) are listed apart as the older saved layouts.
	/// Changes to saved layouts are written by Save; a legacy layout is deleted at once.
	/// </summary>
	public class WindowCollectionManager
	{
		private const string fileExtension = ".ptwc2";
		private readonly string folder;
		private readonly Dictionary<string, WindowCollectionMemento> layouts = new Dictionary<string, WindowCollectionMemento>();
		private readonly HashSet<string> deletedLayouts = new HashSet<string>();

		public WindowCollectionManager(string folder)
		{
			this.folder = folder;
			Load();
		}

		/// <summary>Reads the saved layouts (again) from the folder</summary>
		public void Load()
		{
			layouts.Clear();
			deletedLayouts.Clear();
			if (!Directory.Exists(folder))
				return;
			foreach (string file in Directory.GetFiles(folder, "*" + fileExtension))
			{
				WindowCollectionMemento memento = Memento.GetXml<WindowCollectionMemento>(file);
				if (!string.IsNullOrEmpty(memento?.LayoutName))
					layouts[memento.LayoutName] = memento;
			}
		}

		/// <summary>The saved layouts by name</summary>
		public List<KeyValuePair<string, WindowCollectionMemento>> WindowCollections =>
			layouts.Where(kvp => !kvp.Value.IsLegacy).ToList();

		/// <summary>The layouts saved in the older form, by name</summary>
		public List<KeyValuePair<string, WindowCollectionMemento>> LegacyWindowCollections =>
			layouts.Where(kvp => kvp.Value.IsLegacy).ToList();

		public bool Exists(string name)
		{
			return layouts.ContainsKey(name);
		}

		/// <summary>Saves the layout under the name, replacing one of that name</summary>
		public void Set(string name, WindowCollectionMemento memento)
		{
			memento.LayoutName = name;
			layouts[name] = memento;
			deletedLayouts.Remove(name);
		}

		/// <summary>
		/// Saves a copy of the layout under a name not used yet ("name (2)", "name (3)", ...).
		/// </summary>
		/// <returns>the name of the copy</returns>
		public string CopyLayout(string name, WindowCollectionMemento memento)
		{
			string newName = name;
			for (int i = 2; Exists(newName); i++)
				newName = $"{name} ({i})";
			Set(newName, memento.Clone());
			return newName;
		}

		public void Delete(string name, bool legacy)
		{
			layouts.Remove(name);
			if (legacy)
				DeleteFile(name);
			else
				deletedLayouts.Add(name);
		}

		/// <summary>Writes the saved layouts to the folder and removes the files of deleted ones</summary>
		public void Save()
		{
			foreach (string name in deletedLayouts)
				DeleteFile(name);
			deletedLayouts.Clear();
			foreach (var layout in layouts)
				layout.Value.SetXml(FilePath(layout.Key));
		}

		private void DeleteFile(string name)
		{
			string path = FilePath(name);
			if (File.Exists(path))
				File.Delete(path);
		}

		private string FilePath(string name)
		{
			return Path.Combine(folder, StringUtils.FindHashHex(name, 0) + fileExtension);
		}
	}
}
