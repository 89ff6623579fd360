// Stand-in for the DialogAdapters library (not available as a package), which gives file and folder dialogs
// that suit the desktop they run on. Written from the program's callers: each adapter is a component the
// designer can place, with the properties of the matching Windows Forms dialog, which it shows.
using System;
using System.Windows.Forms;

namespace DialogAdapters
{
	/// <summary>Base of the dialog adapters.</summary>
	public abstract class CommonDialogAdapter : Control
	{
		/// <summary>Window type hint the desktop gets for the dialogs.</summary>
		public enum WindowTypeHintAdaptor
		{
			Dialog,
			Utility,
		}

		/// <summary>Window type hint used for all dialogs.</summary>
		public static WindowTypeHintAdaptor WindowType { get; set; } = WindowTypeHintAdaptor.Dialog;

		protected CommonDialogAdapter()
		{
			Visible = false;
		}

		protected abstract CommonDialog Dialog { get; }

		public DialogResult ShowDialog()
		{
			return Dialog.ShowDialog();
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			return Dialog.ShowDialog(owner);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Dialog.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>Base of the open and save file dialogs.</summary>
	public abstract class FileDialogAdapter : CommonDialogAdapter
	{
		private readonly FileDialog dialog;

		protected FileDialogAdapter()
			: this(new OpenFileDialog())
		{
		}

		protected FileDialogAdapter(FileDialog dialog)
		{
			this.dialog = dialog;
		}

		protected override CommonDialog Dialog => dialog;

		public bool AddExtension { get => dialog.AddExtension; set => dialog.AddExtension = value; }
		public virtual bool CheckFileExists { get => dialog.CheckFileExists; set => dialog.CheckFileExists = value; }
		public bool CheckPathExists { get => dialog.CheckPathExists; set => dialog.CheckPathExists = value; }
		public string DefaultExt { get => dialog.DefaultExt; set => dialog.DefaultExt = value; }
		public bool DereferenceLinks { get => dialog.DereferenceLinks; set => dialog.DereferenceLinks = value; }
		public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
		public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
		public int FilterIndex { get => dialog.FilterIndex; set => dialog.FilterIndex = value; }
		public string InitialDirectory { get => dialog.InitialDirectory; set => dialog.InitialDirectory = value; }
		public bool RestoreDirectory { get => dialog.RestoreDirectory; set => dialog.RestoreDirectory = value; }
		public bool ShowHelp { get => dialog.ShowHelp; set => dialog.ShowHelp = value; }
		public bool SupportMultiDottedExtensions { get => dialog.SupportMultiDottedExtensions; set => dialog.SupportMultiDottedExtensions = value; }
		public string Title { get => dialog.Title; set => dialog.Title = value; }
		public bool ValidateNames { get => dialog.ValidateNames; set => dialog.ValidateNames = value; }

		// Options of one kind of dialog that the designer also sets on the other; kept so both accept them.
		public virtual bool OverwritePrompt { get; set; }
		public virtual bool ReadOnlyChecked { get; set; }
		public virtual bool ShowReadOnly { get; set; }
	}

	public class OpenFileDialogAdapter : FileDialogAdapter
	{
		private readonly OpenFileDialog openDialog;

		public OpenFileDialogAdapter()
			: this(new OpenFileDialog())
		{
		}

		private OpenFileDialogAdapter(OpenFileDialog dialog)
			: base(dialog)
		{
			openDialog = dialog;
		}

		public override bool ReadOnlyChecked { get => openDialog.ReadOnlyChecked; set => openDialog.ReadOnlyChecked = value; }
		public override bool ShowReadOnly { get => openDialog.ShowReadOnly; set => openDialog.ShowReadOnly = value; }
		public bool Multiselect { get => openDialog.Multiselect; set => openDialog.Multiselect = value; }
	}

	public class SaveFileDialogAdapter : FileDialogAdapter
	{
		private readonly SaveFileDialog saveDialog;

		public SaveFileDialogAdapter()
			: this(new SaveFileDialog())
		{
		}

		private SaveFileDialogAdapter(SaveFileDialog dialog)
			: base(dialog)
		{
			saveDialog = dialog;
		}

		public override bool OverwritePrompt { get => saveDialog.OverwritePrompt; set => saveDialog.OverwritePrompt = value; }
	}

	public class FolderBrowserDialogAdapter : CommonDialogAdapter
	{
		private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

		protected override CommonDialog Dialog => dialog;

		public string Description { get => dialog.Description; set => dialog.Description = value; }
		public Environment.SpecialFolder RootFolder { get => dialog.RootFolder; set => dialog.RootFolder = value; }
		public string SelectedPath { get => dialog.SelectedPath; set => dialog.SelectedPath = value; }
		public bool ShowNewFolderButton { get => dialog.ShowNewFolderButton; set => dialog.ShowNewFolderButton = value; }
	}
}
