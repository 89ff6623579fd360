using Paratext.Data.ProjectFileAccess;

namespace Paratext.Base.ProjectFileAccess
{
	/// <summary>
	/// The password the program's zipped resource files (.p8z) are opened with. The program keeps that password
	/// hidden and it is nowhere in this tree; none is made up here, so resource files without a password open
	/// and password-locked ones do not.
	/// </summary>
	public class ParatextZippedResourcePasswordProvider : IZippedResourcePasswordProvider
	{
		public string GetPassword()
		{
			return null;
		}
	}
}
