using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PtxUtils;

namespace Paratext.Data.ProjectComments.TagIcons
{
	/// <summary>How a note's icon is drawn.</summary>
	public enum TagIconType
	{
		Default,
		Grayed,
		Hollow,
		Resolved,
		Locked,
		Hidden
	}

	/// <summary>An icon a note tag can show, in each of its kinds.</summary>
	public interface ITagIcon
	{
		string Name { get; }
		/// <summary>Path of the image file of the kind of icon.</summary>
		string IconFile(TagIconType type);
		Image GetIcon(TagIconType type);
		Image ColorIcon { get; }
		Image GrayedIcon { get; }
		Image HollowIcon { get; }
		Image ResolvedIcon { get; }
	}

	/// <summary>
	/// The note icons: image files "&lt;name&gt;.png", "&lt;name&gt;_grayed.png" ... in the "TagIcons" folder beside the
	/// program. A missing file is made as a blank image there, so every icon name has its files.
	/// </summary>
	public static class TagIconManager
	{
		private static readonly Dictionary<string, TagIcon> icons = new Dictionary<string, TagIcon>(StringComparer.OrdinalIgnoreCase);
		private static string folder;

		/// <summary>The folder holding the icon files.</summary>
		public static string IconFolder
		{
			get { return folder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TagIcons"); }
			set { folder = value; }
		}

		/// <summary>Reads the icon files present in the icon folder.</summary>
		public static void Initialize()
		{
			lock (icons)
			{
				icons.Clear();
				if (!Directory.Exists(IconFolder))
					return;
				foreach (string file in Directory.GetFiles(IconFolder, "*.png"))
				{
					string name = Path.GetFileNameWithoutExtension(file);
					if (name.IndexOf('_') < 0)
						icons[name] = new TagIcon(name);
				}
			}
		}

		public static ITagIcon GetIcon(string name, ScrText scrText)
		{
			return GetIcon(name, scrText?.Settings.TranslationInfo.Type ?? ProjectType.Standard);
		}

		/// <summary>The icon of the name (the to do icon for an empty name).</summary>
		public static ITagIcon GetIcon(string name, Enum<ProjectType> projectType)
		{
			if (string.IsNullOrEmpty(name))
				name = CommentTag.CreateToDoTag().Icon;
			lock (icons)
			{
				TagIcon icon;
				if (!icons.TryGetValue(name, out icon))
					icons[name] = icon = new TagIcon(name);
				return icon;
			}
		}

		private class TagIcon : ITagIcon
		{
			private readonly Dictionary<TagIconType, Image> images = new Dictionary<TagIconType, Image>();

			public TagIcon(string name)
			{
				Name = name;
			}

			public string Name { get; }

			public string IconFile(TagIconType type)
			{
				string file = Path.Combine(IconFolder, type == TagIconType.Default ? Name + ".png" :
					Name + "_" + type.ToString().ToLowerInvariant() + ".png");
				if (!File.Exists(file))
				{
					Directory.CreateDirectory(IconFolder);
					using (var blank = new Bitmap(16, 16))
						blank.Save(file, ImageFormat.Png);
				}
				return file;
			}

			public Image GetIcon(TagIconType type)
			{
				lock (images)
				{
					Image image;
					if (!images.TryGetValue(type, out image))
					{
						using (var stream = new MemoryStream(File.ReadAllBytes(IconFile(type))))
							images[type] = image = new Bitmap(stream);
					}
					return image;
				}
			}

			public Image ColorIcon => GetIcon(TagIconType.Default);
			public Image GrayedIcon => GetIcon(TagIconType.Grayed);
			public Image HollowIcon => GetIcon(TagIconType.Hollow);
			public Image ResolvedIcon => GetIcon(TagIconType.Resolved);
		}
	}
}
