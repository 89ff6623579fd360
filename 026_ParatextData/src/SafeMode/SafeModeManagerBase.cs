using System.IO;

namespace Paratext.Data.SafeMode
{
	/// <summary>
	/// The per-user file of the simplified user interface (which menu items are hidden): where it lies and how its
	/// name tells the user.
	/// </summary>
	public abstract class SafeModeManagerBase : PersistedParatextFile
	{
		// SafeMode is activated on a per-user basis, because we are sharing the PT7_Settings directory and
		// a switch to scripture only mode would hose other users trying to use full Paratext.
		protected const string safeModeUserFilePrefix = "SimplifiedUi_";

		protected SafeModeManagerBase(string relativePath) : base(relativePath)
		{
		}

		/// <summary>Name of the user's file, e.g. "SimplifiedUi_Bob.xml"</summary>
		public static string GetFileNameForUser(string userName)
		{
			// ReSharper disable once StringLiteralTypo
			return safeModeUserFilePrefix + userName + ".xml";
		}

		/// <summary>The user a file (path) is of, by its name with the given prefix; null when the name lacks the prefix</summary>
		public static string GetUserNameFromFile(string filePath, string prefix)
		{
			string name = Path.GetFileNameWithoutExtension(filePath);
			return name.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase) ? name.Substring(prefix.Length) : null;
		}
	}
}
