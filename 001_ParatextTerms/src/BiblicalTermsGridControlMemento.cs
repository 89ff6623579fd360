using PtxUtils;

namespace Paratext.Terms
{
	/// <summary>
	/// Saved zoom factors of the biblical terms grid columns (see ZoomFactors); additional gloss factors are
	/// keyed by language id and stored as invariant-culture text.
	/// </summary>
	public class BiblicalTermsGridControlMemento
	{
		public float LemmaFactor = 1.0f;
		public float CategoryFactor = 1.0f;
		public float GlossFactor = 1.0f;
		public float RenderingFactor = 1.0f;
		public SerializableDictionary<string, string> AdditionalGlossFactors = new SerializableDictionary<string, string>();
	}
}
