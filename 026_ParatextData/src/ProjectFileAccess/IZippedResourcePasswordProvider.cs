namespace Paratext.Data.ProjectFileAccess
{
	/// <summary>Gives the password a zipped resource file (.p8z) is opened with (null for a file without one).</summary>
	public interface IZippedResourcePasswordProvider
	{
		string GetPassword();
	}
}
