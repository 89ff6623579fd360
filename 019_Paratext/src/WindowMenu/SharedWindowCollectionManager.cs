using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PtxUtils;
using NetMemento = PtxUtils.Memento;
using Paratext.Data;

namespace Paratext.WindowMenu
{
	/// <summary>
	/// Saves shared layouts that are stored in the associated Paratext project
	/// </summary>
	public static class SharedWindowCollectionManager
	{
		public const string directoryName = "SharedLayouts";

		/// <summary>
		/// Each key is also its value. SortedDictionary finds keys with CompareTo, which ignores
		/// case and Memento. This is why a probe built with a null memento can find or remove a
		/// stored entry.
		/// </summary>
		private static readonly SortedDictionary<SharedWindowCollection, SharedWindowCollection>	collections;				// Sorted list of shared layouts
		private static readonly List<HiddenSharedLayout>											hiddenSharedLayouts;		// List of hidden shared layouts

		/// <summary>
		/// Initializes static members of the <see cref="SharedWindowCollectionManager"/> class.
		/// </summary>
		static SharedWindowCollectionManager()
		{
			// This runs once, on first use of the class. Projects are scanned at that point, and
			// after that only through ChangeListener.
			collections	= new SortedDictionary<SharedWindowCollection, SharedWindowCollection>();

			// Tell the app that there is a global listener for the ChangeListener event
			WriteLockManager.Default.AddChangeListener(ChangeListener, false, WriteScope.AllProjects());

			// Copy each shared window collection from the specified scrText into the list of shared layouts
			foreach (ScrText scrText in ScrTextCollection.ScrTexts(IncludeProjects.EditableNonResource))
				UpdateCollectionForProject(scrText);

			// Get the hidden shared window collections
			hiddenSharedLayouts = NetMemento.Get<List<HiddenSharedLayout>>(typeof(HiddenSharedLayout));
		}


		/// <summary>
		/// Gets the shared collections.
		/// </summary>
		/// <value>The shared collections.</value>
		public static IEnumerable<SharedWindowCollection> ActiveSharedCollections
		{
			get { return collections.Values.Where(sc => !IsHiddenSharedLayout(sc)); }
		}


		/// <summary>
		/// Gets the hidden shared collections.
		/// </summary>
		/// <value>The hidden shared collections.</value>
		public static IEnumerable<SharedWindowCollection> HiddenSharedCollections
		{
			get { return collections.Values.Where(sc => IsHiddenSharedLayout(sc)); }
		}


		/// <summary>
		/// Indicates whether the collection is in the specified Paratext project.
		/// </summary>
		/// <param name="scrText">The ScrText.</param>
		/// <param name="collectionName">The name of the collection.</param>
		/// <returns>
		/// 	<c>true</c> if the specified name collection name is shared in the ScrText; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsCollectionInProject(ScrText scrText, string collectionName)
		{
			SharedWindowCollection	searchCollection	= new SharedWindowCollection(collectionName, scrText, null);

			return collections.ContainsKey(searchCollection);
		}


		/// <summary>
		/// Indicates whether the specified collection is shared in any of the known projects.
		/// </summary>
		/// <param name="collectionName">Name of the collection.</param>
		/// <returns>
		/// 	<c>true</c> if the specified collection name is shared in any project; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSharedWithAnyProject(string collectionName)
		{
			return ScrTextCollection.ScrTexts(IncludeProjects.EditableNonResource).Any(scrText => IsCollectionInProject(scrText, collectionName));
		}


		/// <summary>
		/// A list of all of the projects with which the indicated collection name is shared.
		/// </summary>
		/// <param name="collectionName">Name of the collection.</param>
		/// <returns>An enumerable list of projects with which the collection is shared</returns>
		public static IEnumerable<ScrText> SharedWithProjects(string collectionName)
		{
			return ScrTextCollection.ScrTexts(IncludeProjects.EditableNonResource).Where(scrText => IsCollectionInProject(scrText, collectionName));
		}


		/// <summary>
		/// This function is called by the ShareLayoutWithProjects form when the user makes changes. These changes
		/// are passed to this manager, which updates the appropriate ScrText.
		/// </summary>
		/// <param name="scrText">The project to be added/removed.</param>
		/// <param name="collectionName">Name of the collection.</param>
		/// <param name="collection">The collection.</param>
		/// <param name="isChecked">if set to <c>true</c> [is checked].</param>
		public static void UpdateCollectionInProject(ScrText scrText, string collectionName, WindowCollectionMemento collection, bool isChecked)
		{
			// The file name is a hash of the layout name, so any name gives a usable file name.
			// The same name always maps to the same file, which lets a save overwrite it and a
			// removal find it. The extension must match the "*.ptwc2" pattern that
			// UpdateCollectionForProject scans for.
			string filename	= Path.Combine(directoryName, StringUtils.FindHashHex(collectionName) + ".ptwc2");
			
			if (isChecked)
			{
				// This changes the caller's memento. The name is stored inside the file because
				// the hashed file name cannot give it back.
				collection.LayoutName	= collectionName;

				scrText.FileManager.CreateDirIfNotExist(directoryName);
				scrText.FileManager.SetXml(collection, filename);

				SharedWindowCollection	sharedWindowCollection	= new SharedWindowCollection(collectionName, scrText, collection);
				// Assigning through the indexer replaces an entry with an equal key, where Add
				// would throw.
				collections[sharedWindowCollection]				= sharedWindowCollection;
			}
			else
			{
				if (scrText.FileManager.Exists(filename))
					scrText.FileManager.Delete(filename);

				// Remove returns false rather than throwing when no entry matches.
				collections.Remove(new SharedWindowCollection(collectionName, scrText, null));
			}
		}


		/// <summary>
		/// Hides the shared layout.
		/// </summary>
		/// <param name="sharedLayout">The shared layout.</param>
		public static void HideSharedLayout(SharedWindowCollection sharedLayout)
		{
			// Keeps the same project and name from being listed twice in the persisted list.
			if (IsHiddenSharedLayout(sharedLayout))
				return;		// The window is already hidden

			hiddenSharedLayouts.Add(new HiddenSharedLayout(sharedLayout.ScrTextGuid, sharedLayout.Name));

			// Save the updated list
			NetMemento.Set(typeof(HiddenSharedLayout), hiddenSharedLayouts);
		}


		/// <summary>
		/// Unhides the shared layout.
		/// </summary>
		/// <param name="sharedLayout">The shared layout.</param>
		public static void UnhideSharedLayout(SharedWindowCollection sharedLayout)
		{
			// RemoveAll clears every matching entry, and the list is saved even when nothing
			// matched.
			hiddenSharedLayouts.RemoveAll(hl => hl.ProjectId == sharedLayout.ScrTextGuid && hl.LayoutName == sharedLayout.Name);

			// Save the updated list
			NetMemento.Set(typeof(HiddenSharedLayout), hiddenSharedLayouts);
		}


		/// <summary>
		/// Determines whether the shared layout is hidden.
		/// </summary>
		/// <param name="sharedLayout">The shared layout.</param>
		/// <returns>
		/// 	<c>true</c> if [is hidden shared layout] [the specified shared layout]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsHiddenSharedLayout(SharedWindowCollection sharedLayout)
		{
			// Matching here uses the project Guid and the exact, case-sensitive name, while the
			// collections dictionary ignores case.
			return hiddenSharedLayouts.Find(hl => hl.ProjectId == sharedLayout.ScrTextGuid && hl.LayoutName == sharedLayout.Name) != null;
		}


		/// <summary>
		/// This function is called by the global ChangeListener to update its list of shared layouts
		/// </summary>
		/// <param name="writeLock">The write lock.</param>
		/// <param name="writeScope">The write scope.</param>
		private static void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			// Only writes that cover a whole project trigger a rescan. Narrower writes are
			// ignored.
			if (!writeScope.ContainsEntireProject())
				return;

			// A scope that names no single project gives nothing to rescan.
			if (writeScope.Project != null)
				UpdateCollectionForProject(writeScope.Project);
		}


		/// <summary>
		/// Updates the collection for the specified ScrText
		/// </summary>
		/// <param name="scrText">The ScrText</param>
		private static void UpdateCollectionForProject(ScrText scrText)
		{
			foreach (string filename in scrText.FileManager.ProjectFiles("*.ptwc2", directoryName))
			{
				try
				{
				using (TextReader reader = scrText.FileManager.OpenFileForRead(filename, null))
				{
					// The "using" closes the reader even if GetXml throws. Such an exception is
					// caught below, and the file is skipped.
					WindowCollectionMemento	collection		= NetMemento.GetXml<WindowCollectionMemento>(reader, filename);
					string					collectionName	= collection.LayoutName;

					// A file saved without a layout name is listed under its file name without the
					// extension, which is the hash.
					if (collectionName == "")
						collectionName	= Path.GetFileNameWithoutExtension(filename) ?? "";

					SharedWindowCollection	sharedWindowCollection	= new SharedWindowCollection(collectionName, scrText, collection);
					collections[sharedWindowCollection]				= sharedWindowCollection;
				}
				}
				catch (Exception)
				{
					// A shared layout file that cannot be read is not listed.
				}
			}
		}
	}


	/// <summary>
	/// This class contains the memento and scripture text name for a shared layout
	/// </summary>
	public sealed class SharedWindowCollection: IComparable<SharedWindowCollection>
	{
		/// <summary>
		/// The Guid of the scripture text that is associated with the window memento
		/// </summary>
		public readonly HexId					ScrTextGuid;

		/// <summary>
		/// The name of the window collection
		/// </summary>
		public readonly string					Name;

		/// <summary>
		/// The name of the scripture text that is associated with the window memento
		/// </summary>
		public readonly string					ScrTextName;

		/// <summary>
		/// The window memento
		/// </summary>
		public readonly WindowCollectionMemento	Memento;


		/// <summary>
		/// Initializes a new instance of the <see cref="SharedWindowCollection"/> class.
		/// </summary>
		/// <param name="name">The name of the window collection.</param>
		/// <param name="scrText">The scripture text.</param>
		/// <param name="memento">The shared layout.</param>
		public SharedWindowCollection(string name, ScrText scrText, WindowCollectionMemento memento)
		{
			Name			= name;
			ScrTextGuid		= scrText.Guid;
			ScrTextName		= scrText.Name;
			Memento			= memento;
		}


		#region IComparable implementation
		/// <summary>
		/// Compares two SharedWindowCollections by collection name, then project name, then project id, ignoring case.
		/// </summary>
		/// <param name="other">Another collection to compare against.</param>
		/// <returns>A negative number if this sorts before other, 0 if both are equal, and a positive number if this sorts after other.</returns>
		public int CompareTo (SharedWindowCollection other)
		{
			
			// The order is layout name, then project name, then project Guid, all ignoring case.
			// For example, "Drafting" in two projects that are both named "ABC" stays two entries
			// because their Guids differ.
			int compare = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
			if (compare != 0)
				return compare;
			
			compare = string.Compare(ScrTextName, other.ScrTextName, StringComparison.OrdinalIgnoreCase);
			if (compare != 0)
				return compare;

			return string.Compare(ScrTextGuid.ToString(), other.ScrTextGuid.ToString(), StringComparison.OrdinalIgnoreCase);
			
		}

		#region Object overrides
		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <returns>
		/// true if the current object is equal to the <paramref name="obj"/> parameter; otherwise, false.
		/// </returns>
		/// <param name="obj">An object to compare with this object.</param>
		public override bool Equals(object obj)
		{
			// Equals compares Name case-sensitively and ignores ScrTextName. SortedDictionary
			// lookups use CompareTo, not this method.
			if (obj is SharedWindowCollection other)
				return other.Name == Name && other.ScrTextGuid == ScrTextGuid;

			return false;
		}


		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Seems like xor should be sufficient to spread out the hash.
			return Name.GetHashCode() ^ ScrTextGuid.GetHashCode();
		}


		/// <summary>Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return $"({ScrTextGuid}): {Name}";
		}

		#endregion
		#endregion

		/// <summary>
		/// Gets the name of the collection to display.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName { get { return ScrTextName + ": " + Name; } }
	}


	/// <summary>
	/// This class contains the project id and layout name of a hidden shared layout
	/// </summary>
	[Serializable()]
	public sealed class HiddenSharedLayout
	{
		private HiddenSharedLayout()
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="HiddenSharedLayout"/> class.
		/// </summary>
		/// <param name="projectId">The Guid of the scripture text that is associated with the window memento.</param>
		/// <param name="layoutName">The name of the window collection.</param>
		public HiddenSharedLayout(HexId projectId, string layoutName)
		{
			ProjectId	= projectId;
			LayoutName	= layoutName;
		}


		/// <summary>
		/// Gets or sets the project id.
		/// </summary>
		/// <value>The project id.</value>
		public HexId ProjectId { get; set; }


		/// <summary>
		/// Gets or sets the name of the layout.
		/// </summary>
		/// <value>The name of the layout.</value>
		public string LayoutName { get; set; }
	}
}
