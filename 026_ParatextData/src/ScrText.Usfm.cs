using System.IO;

namespace Paratext.Data
{
	/// <summary>
	/// The style sheet of a project: the one its settings name (from the project folder, else the standard one beside the
	/// program), with the project's "custom.sty" laid over it.
	/// </summary>
	public partial class ScrText
	{
		private const string customStylesheetFileName = "custom.sty";
		private ScrStylesheet defaultStylesheet;

		public ScrStylesheet DefaultStylesheet
		{
			get
			{
				if (defaultStylesheet == null)
				{
					string fileName = Settings.DefaultStylesheetFileName;
					string path = Directory != null && File.Exists(Path.Combine(Directory, fileName))
						? Path.Combine(Directory, fileName)
						: Path.Combine(ParatextInfo.BaseFolder, fileName);
					string customPath = Directory == null ? null : Path.Combine(Directory, customStylesheetFileName);
					defaultStylesheet = customPath != null && File.Exists(customPath)
						? new ScrStylesheet(path, customPath)
						: new ScrStylesheet(path);
				}
				return defaultStylesheet;
			}
		}

		/// <summary>The style sheet of a book (every book of a project uses the project's style sheet).</summary>
		public ScrStylesheet ScrStylesheet(int bookNum)
		{
			return DefaultStylesheet;
		}

		/// <summary>Which characters of the project's language form words.</summary>
		public CharacterCategorizer CharacterCategorizer
		{
			get { return Language.CharacterCategorizer; }
		}

		/// <summary>Reads the style sheet again (after it or the settings changed).</summary>
		public void ReloadStylesheet()
		{
			defaultStylesheet = null;
		}
	}
}
