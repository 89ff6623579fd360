namespace Paratext.SubsystemInterfaces
{
	/// <summary>How the text bundle window makes the bundle's metadata</summary>
	public enum TextBundleMode
	{
		/// <summary>The metadata of an existing bundle is kept, with its manifest and publications made anew from the project</summary>
		MergeExisting
	}
}
