namespace Paratext.Data
{
	/// <summary>A resource text: a read-only project installed in the resources folder.</summary>
	public class ResourceScrText : ScrText
	{
	}
}
