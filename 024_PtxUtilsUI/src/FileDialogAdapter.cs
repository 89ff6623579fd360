/*
 * Wraps the file, folder, open and save dialog adapters so that constructing any of them first
 * sets the static CommonDialogAdapter.WindowType hint, which is shared state rather than a
 * per-instance setting.
 */
namespace PtxUtils.UI
{
	public class FileDialogAdapter : DialogAdapters.FileDialogAdapter
	{
		public FileDialogAdapter()
		{
			ParatextDialogTweaks();
		}

		internal static void ParatextDialogTweaks()
		{
			// Uses the Dialog hint when Platform.IsCinnamonDesktop is true and Utility otherwise,
			// recomputed on every construction.
			DialogAdapters.CommonDialogAdapter.WindowType = (
				Platform.IsCinnamonDesktop
				? DialogAdapters.CommonDialogAdapter.WindowTypeHintAdaptor.Dialog : DialogAdapters.CommonDialogAdapter.WindowTypeHintAdaptor.Utility);
		}
	}

	public class FolderBrowserDialogAdapter : DialogAdapters.FolderBrowserDialogAdapter
	{
		public FolderBrowserDialogAdapter()
		{
			FileDialogAdapter.ParatextDialogTweaks();
		}
	}

	public class OpenFileDialogAdapter : DialogAdapters.OpenFileDialogAdapter
	{
		public OpenFileDialogAdapter()
		{
			FileDialogAdapter.ParatextDialogTweaks();
		}
	}

	public class SaveFileDialogAdapter : DialogAdapters.SaveFileDialogAdapter
	{
		public SaveFileDialogAdapter()
		{
			FileDialogAdapter.ParatextDialogTweaks();
		}
	}
}
