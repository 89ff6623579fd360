using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NetLoc;

namespace Paratext.Data.ProjectComments
{
	/// <summary>A tag a note can carry: a number, a name and the icon the note shows.</summary>
	public class CommentTag
	{
		public const int ToDoTagId = 1;
		public const int ConflictTagId = -1;
		public const int BiblicalTermTagId = -2;
		public const int SpellingTagId = -3;

		public CommentTag(int id, string name, string icon, bool creatorResolve = false)
		{
			Id = id;
			Name = name;
			Icon = icon;
			CreatorResolve = creatorResolve;
		}

		public int Id { get; }
		public string Name { get; set; }
		/// <summary>Name of the icon (see TagIconManager).</summary>
		public string Icon { get; set; }
		/// <summary>Only the note's creator may resolve notes with this tag.</summary>
		public bool CreatorResolve { get; set; }
		/// <summary>Id of the tag for use in CSS class names.</summary>
		public string CssId => "tag" + Id.ToString().Replace('-', 'n');

		public static CommentTag ConflictTag { get; } = new CommentTag(ConflictTagId, Localizer.Str("Conflict"), "conflict1");
		public static CommentTag BiblicalTermTag { get; } = new CommentTag(BiblicalTermTagId, Localizer.Str("Biblical Term"), "biblicalterm1");
		public static CommentTag SpellingTag { get; } = new CommentTag(SpellingTagId, Localizer.Str("Spelling"), "spelling1");

		/// <summary>The tag every project starts with.</summary>
		public static CommentTag CreateToDoTag()
		{
			return new CommentTag(ToDoTagId, Localizer.Str("To do"), "todo");
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>Tags are the same when their id and name are (a tag read back from a saved filter is a copy).</summary>
		public override bool Equals(object obj)
		{
			return obj is CommentTag other && other.Id == Id && other.Name == Name;
		}

		public override int GetHashCode()
		{
			return Id;
		}
	}

	/// <summary>
	/// The tags of a project's notes, kept in its "CommentTags.xml" (a Tags element of Tag elements with Id, Name and
	/// Icon attributes). A project without the file has the To Do tag alone.
	/// </summary>
	public class CommentTags
	{
		public const string FileName = "CommentTags.xml";

		private static readonly Dictionary<string, CommentTags> tagsOfProjects = new Dictionary<string, CommentTags>();
		private readonly ScrText scrText;
		private readonly List<CommentTag> tags = new List<CommentTag>();

		private CommentTags(ScrText scrText)
		{
			this.scrText = scrText;
			if (scrText.Directory != null && scrText.FileManager.Exists(FileName))
			{
				XDocument doc = XDocument.Parse(scrText.FileManager.ReadAllText(FileName));
				foreach (XElement elem in doc.Root.Elements("Tag"))
					tags.Add(new CommentTag((int)elem.Attribute("Id"), (string)elem.Attribute("Name"), (string)elem.Attribute("Icon"),
						(bool?)elem.Attribute("CreatorResolve") ?? false));
			}
			if (!tags.Any(t => t.Id == CommentTag.ToDoTagId))
				tags.Insert(0, CommentTag.CreateToDoTag());
		}

		public static CommentTags Get(ScrText scrText)
		{
			lock (tagsOfProjects)
			{
				string key = scrText.Directory ?? scrText.Name;
				CommentTags result;
				if (!tagsOfProjects.TryGetValue(key, out result))
					tagsOfProjects[key] = result = new CommentTags(scrText);
				return result;
			}
		}

		/// <summary>The tag of the id (the built-in ones included); the To Do tag for an unknown id.</summary>
		public CommentTag Get(int id)
		{
			switch (id)
			{
				case CommentTag.ConflictTagId: return CommentTag.ConflictTag;
				case CommentTag.BiblicalTermTagId: return CommentTag.BiblicalTermTag;
				case CommentTag.SpellingTagId: return CommentTag.SpellingTag;
			}
			return tags.FirstOrDefault(t => t.Id == id) ?? tags.First(t => t.Id == CommentTag.ToDoTagId);
		}

		/// <summary>The project's tags, with the conflict, biblical term and spelling tags when asked for.</summary>
		public IEnumerable<CommentTag> GetAllTags(bool includeConflict = false, bool includeBiblicalTerm = false,
			bool includeSpelling = false)
		{
			var all = new List<CommentTag>(tags);
			if (includeConflict)
				all.Add(CommentTag.ConflictTag);
			if (includeBiblicalTerm)
				all.Add(CommentTag.BiblicalTermTag);
			if (includeSpelling)
				all.Add(CommentTag.SpellingTag);
			return all;
		}

		/// <summary>Adds a tag with the next free id.</summary>
		public CommentTag AddTag(string name, string icon)
		{
			var tag = new CommentTag(tags.Max(t => t.Id) + 1, name, icon);
			tags.Add(tag);
			return tag;
		}

		/// <summary>Replaces the tag of the same id, or adds the tag.</summary>
		public void AddOrUpdate(CommentTag tag)
		{
			int index = tags.FindIndex(t => t.Id == tag.Id);
			if (index >= 0)
				tags[index] = tag;
			else
				tags.Add(tag);
		}

		public void Remove(int id)
		{
			tags.RemoveAll(t => t.Id == id);
		}

		public void Save()
		{
			var root = new XElement("Tags", tags.Select(t => new XElement("Tag", new XAttribute("Id", t.Id),
				new XAttribute("Name", t.Name ?? ""), new XAttribute("Icon", t.Icon ?? ""), new XAttribute("CreatorResolve", t.CreatorResolve))));
			using (WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(scrText, FileName), "Tags", null, false))
			{
				scrText.FileManager.WriteAllText(FileName, new XDocument(root).ToString());
				writeLock.NotifyChange();
			}
		}
	}
}
