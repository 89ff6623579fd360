using Paratext.Data;

namespace Paratext.Base.Encodings
{
	/// <summary>
	/// An encoding converter of the system's converter repository, as a transliteration project names it. No
	/// converter repository is installed here, so no converter and no converter file is found.
	/// </summary>
	public class EncodingConverter
	{
		/// <summary>Whether the converter repository is installed</summary>
		public static bool IsInstalled => false;

		/// <summary>Name of the converter</summary>
		public string SelectedConverter { get; set; }

		/// <summary>The file the converter works from (its map or table); null when the converter isn't found</summary>
		public string ConverterFile => null;

		/// <summary>
		/// Remakes the biblical term renderings of a transliterated project from those of its base project, passed
		/// through the project's converter. With no converter repository installed the project's converter is not
		/// found, so its renderings stay as they are.
		/// </summary>
		public void RefreshRenderings(ScrText baseScrText, ScrText scrText)
		{
			SelectedConverter = scrText.Settings.EncodingConverter;
			// No converter repository is installed (IsInstalled): the converter isn't found, nothing is converted.
		}
	}
}
