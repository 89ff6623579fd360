namespace Paratext.Data.Terms
{
	/// <summary>
	/// Matches the renderings of a term in text (see TermRenderingMatcher).
	/// </summary>
	public interface IRenderingMatcher
	{
	}
}
