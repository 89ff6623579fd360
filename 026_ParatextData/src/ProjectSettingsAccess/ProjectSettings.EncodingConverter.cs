namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>Name of the encoding converter a transliteration project is made with (empty for other projects)</summary>
		public string EncodingConverter
		{
			get { return GetSetting("EncodingConverter"); }
			set { SetSetting("EncodingConverter", value); }
		}
	}
}
