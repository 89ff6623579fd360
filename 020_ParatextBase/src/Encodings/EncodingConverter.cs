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
	}
}
