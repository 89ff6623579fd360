namespace Paratext.EditMenu
{
	/// <summary>The page the find dialog opens on (its tab index)</summary>
	public enum FindType
	{
		/// <summary>The basic find page</summary>
		Normal = 0
	}
}
