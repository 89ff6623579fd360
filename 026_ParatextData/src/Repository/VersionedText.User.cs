namespace Paratext.Data.Repository
{
	/// <summary>Commits are made under the name of the user the project is opened for.</summary>
	public partial class VersionedText
	{
		partial void GetUserName(ref string name)
		{
			name = ScrText.User.Name;
		}
	}
}
