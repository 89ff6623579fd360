using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace Paratext.Data
{
	/// <summary>Finds the files of an installed font in the system's and the user's font folders.</summary>
	public class FontFileFinder
	{
		public static FontFileFinder Default { get; } = new FontFileFinder();

		private static IEnumerable<string> FontFolders => new[]
		{
			Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
			"/usr/share/fonts",
			"/usr/local/share/fonts",
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "fonts")
		}.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)).Distinct();

		/// <summary>The font files (TrueType, OpenType) whose family is the font (none when it is not installed)</summary>
		public IEnumerable<string> GetFilesForFont(string fontName)
		{
			foreach (string file in FontFolders.SelectMany(f => Directory.EnumerateFiles(f, "*.*", SearchOption.AllDirectories))
				.Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".otf", StringComparison.OrdinalIgnoreCase)))
			{
				if (FamilyName(file) == fontName)
					yield return file;
			}
		}

		private static string FamilyName(string file)
		{
			try
			{
				using (var fonts = new PrivateFontCollection())
				{
					fonts.AddFontFile(file);
					return fonts.Families.FirstOrDefault()?.Name;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
