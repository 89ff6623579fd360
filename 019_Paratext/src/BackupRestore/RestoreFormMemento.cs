using System.Linq;

namespace Paratext.BackupRestore
{
	/// <summary>
	/// Saves the RestoreForm's important state from one instance to the next.
	/// </summary>
	public class RestoreFormMemento
	{
		/// <summary>
		/// Null until a RestoreForm stores its backup folder here.
		/// </summary>
		public string BackupFolder;
		public bool HideSameFiles;
	}
}
