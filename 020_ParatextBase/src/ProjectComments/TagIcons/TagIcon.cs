using System.IO;
using Paratext.Data.ProjectComments.TagIcons;

namespace Paratext.Base.ProjectComments.TagIcons
{
	/// <summary>The note icons the windows show (their image files are kept by <see cref="TagIconManager"/>)</summary>
	public static class TagIcon
	{
		/// <summary>Makes the icon folder, where TagIconManager keeps the icon files the windows ask for</summary>
		public static void Initialize()
		{
			Directory.CreateDirectory(TagIconManager.IconFolder);
		}
	}
}
